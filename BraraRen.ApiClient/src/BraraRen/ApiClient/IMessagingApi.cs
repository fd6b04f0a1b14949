/*
 * Declares a Refit client whose single POST endpoint fetches the base data for a customer email
 * from a request DTO.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Messaging.AccountHold;
using BraraRen.DTO.Messaging.CustomerMessage;
using BraraRen.DTO.Messaging.MPR;
using BraraRen.DTO.Messaging.TwilioVerification;
using BraraRen.DTO.Messaging.Voucher;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// Unlike the other client interfaces beside it, this one does not extend IAuthenticatedApi.
    /// </summary>
    public interface IMessagingApi
    {
       
        /// <summary>
        /// The Email DTO namespace is not imported, so its types are qualified here.
        /// </summary>
        [Post("/GetCustomerEmailBaseData")]
        Task<DTO.Messaging.Email.GetCustomerEmailBaseDataResponseDTO> GetCustomerEmailBaseData(
            [Body] DTO.Messaging.Email.GetCustomerEmailBaseDataRequestDTO request, CancellationToken canceller);
    }
}
