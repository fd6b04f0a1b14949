using CustomerApi.Shared.DTO;
using BraraRen.DTO.Address;
using BraraRen.DTO.Dashboard;
using BraraRen.DTO.NewFeatures;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Shared;
using RemoveDependantRequestDTO = BraraRen.DTO.User.RemoveDependantRequestDTO;
using RedeemTokenRequestDTO = BraraRen.DTO.User.RedeemTokenRequestDTO;
using BraraRen.Mobile.Core.Services.User.Operations;

namespace BraraRen.Mobile.Core.Services.User
{
	/// <summary>
	///   This service wraps up all the user actions we have.
	/// </summary>
	public interface IUserService
	{
		/// <summary>
		/// Gets the cached user profile.
		/// </summary>
		/// <returns>The cached user profile.</returns>
		Task<UserProfileDTO> GetCachedUserProfile();

		/// <summary>
		/// Gets the user profile.
		/// </summary>
		/// <returns>The user profile.</returns>
		Task<UserProfileDTO> FetchUserProfile(bool userInitiated = false, CancellationToken canceller = default);

		/// <summary>
		/// Sets the user's primary store.
		/// </summary>
		/// <returns>The primary store.</returns>
		/// <param name="request">StoreId must be an integer value as a string (eg, "55"). null clears the record.</param>
		Task<SetPrimaryStoreResponseDTO> SetPrimaryStore(SetPrimaryStoreRequestDTO request, CancellationToken canceller = default);

		/// <summary>
		/// Requires a canceller, unlike the profile and primary store calls.
		/// </summary>
		Task<UpdateAddressResponseDTO> UpdateAddress(UpdateAddressRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Gets the cached payment methods.
		/// </summary>
		/// <returns>The cached payment methods.</returns>
		Task<GetPaymentMethodsResponseDTO> GetCachedPaymentMethods();

		/// <summary>
		/// Gets the payment methods.
		/// </summary>
		/// <returns>The payment methods.</returns>
		Task<GetPaymentMethodsResponseDTO> FetchPaymentMethods(GetPaymentMethodsRequestDTO request, CancellationToken canceller = default);

		/// <summary>
		/// Update any number of customer billing records. Strategies:
		///
		/// default - This is set by the caller when creating this DTO. No action will be taken
		/// to manage the default payment method for the customer. The new payment method that is saved
		/// will not become the default, however, if it is the only payment method on the account
		/// then it will be set as the default automatically. On WA customers, there is
		/// no Trilogy default payment method to account for, so the first method is saved
		/// as the default automatically for those customers.
		///
		/// saveOnly - This is the default. Will save the new customer billing to the Trilogy
		/// system, while keeping all existing payment methods. The customer
		/// has the option to set the new method to default afterwards.
		///
		/// saveAndMakeDefault - Will set the new customer billing as the default, and any
		/// other existing payment methods to not be the default, while saving
		/// the new method into the Trilogy system.
		/// </summary>
		Task<UpdatePaymentMethodResponseDTO> UpdatePaymentMethod(UpdatePaymentMethodRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Updates the account.
		/// </summary>
		/// <returns>The account.</returns>
		/// <param name="request">Request.</param>
		Task<UpdateAccountResponseDTO> UpdateAccount(UpdateAccountRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Get user dashboard uses the current login cookies.
		/// May return an existing user object, else a blank one.
		/// </summary>
		/// <returns>The dashboard.</returns>
		Task<GetAppDashboardResponse> FetchDashboard(GetDashboardRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Gets the cached dashboard.
		/// </summary>
		/// <returns>The cached dashboard.</returns>
		Task<GetAppDashboardResponse> GetCachedDashboard();

		/// <summary>
		/// Removes the dependant.
		/// </summary>
		/// <returns>The dependant.</returns>
		/// <param name="request">Dependant request.</param>
		Task<RemoveDependantResponseDTO> RemoveDependant(RemoveDependantRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Updates the dependant.
		/// </summary>
		/// <returns>The dependant.</returns>
		/// <param name="request">Dependant.</param>
		Task<UpdateDependantResponseDTO> UpdateDependant(UpdateDependantRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Redeems the token.
		/// </summary>
		/// <returns>The token.</returns>
		/// <param name="request">Request.</param>
		/// <param name="canceller">Canceller.</param>
		Task<RedeemTokenResponseDTO> RedeemToken(RedeemTokenRequestDTO request, CancellationToken canceller);

		/// <summary>
		/// Gets the feedback request.
		/// </summary>
		/// <returns>The feedback request.</returns>
		Task<GetFeedbackRequestResponseDTO> GetFeedbackRequest(GetFeedbackRequestRequestDTO request, CancellationToken canceller = default);
		/// <summary>
		/// Sends the user's answer to the request obtained from GetFeedbackRequest.
		/// </summary>
		Task<SetFeedbackResponseDTO> SetFeedback(SetFeedbackRequestDTO request, CancellationToken canceller = default);

		/// <summary>
		/// Updates the generic preference.
		/// </summary>
		/// <returns>The generic preference.</returns>
		Task<UpdateGenericsPreferenceResponseDTO> UpdateGenericPreference(UpdateGenericsPreferenceRequestDTO request, CancellationToken canceller = default);

		/// <summary>
		/// The bool reports whether the change request went through.
		/// </summary>
		Task<bool> RequestChangeUsername(CancellationToken canceller);
		Task<bool> RequestChangePassword(CancellationToken canceller);

		/// <summary>
		/// Cancellation is optional for registering device details.
		/// </summary>
		Task<SubmitDeviceDetailsResponse> SubmitDeviceDetails(
			SubmitDeviceDetailsRequest request,
			CancellationToken canceller = default
		);

		/// <summary>
		/// Undoes SubmitDeviceDetails for a device.
		/// </summary>
		Task<UnregisterDeviceDetailsDetailsResponse> UnregisterDeviceDetails(
			UnregisterDeviceDetailsDetailsRequest request,
			CancellationToken canceller = default
		);

		/// <summary>
		/// Takes no canceller and returns only the customers that have an NDSS number.
		/// </summary>
		Task<List<CustomerStubDTO>> GetCustomersWithNdssNumbers();

		/// <summary>
		/// SetSeenFeatureSet returns the updated feature sets, so the caller does not need to fetch
		/// them again.
		/// </summary>
		Task<GetNewFeatureSetsResponseDTO> FetchNewFeatureSets(CancellationToken canceller = default);
		Task<GetNewFeatureSetsResponseDTO> GetCachedNewFeatureSets();
		Task<GetNewFeatureSetsResponseDTO> SetSeenFeatureSet(SetSeenFeatureSetRequestDTO request, CancellationToken canceller);
	}
}
