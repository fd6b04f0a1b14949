using System.Collections.Generic;

namespace BraraRen.DTO.Payment;

/// <summary>
/// Response to retrieve all saved payment methods associated to this customers account
/// </summary>
public record GetPaymentMethodsResponseDTO
{
    /// <summary>
    ///  Payment Methods
    /// </summary>
    public List<CustomerPaymentMethodDTO> PaymentMethods { get; set; }

    /// <summary>
    /// Starts empty so a customer with no saved cards gets [] rather than null.
    /// </summary>
    public GetPaymentMethodsResponseDTO()
    {
        PaymentMethods = new List<CustomerPaymentMethodDTO>();
    }
}
