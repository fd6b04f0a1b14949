/*
 * Turns each IRewardsApi call into an HTTP request through Refit's request builder. Every method
 * packs its request DTO and cancellation token into an argument array. It then asks requestBuilder
 * for the call delegate of the interface method with that name and those parameter types, runs the
 * delegate against Client and awaits the typed response DTO. The rewards summary, transaction
 * history, loyalty-account confirmation request, confirmation, linking and verification contact
 * are all implemented explicitly on the interface, and verification contact also has a public
 * method. Every method reads the class's requestBuilder and Client and none of them changes
 * either.
 */
namespace Refit.Implementation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Refit;
    using System.Threading;
    using BraraRen.ApiClientRefitInternalGenerated;
    static partial class Generated
    {
        partial class BraraRenApiClientIRewardsApi : global::BraraRen.ApiClient.IRewardsApi
        {
            static readonly Type[] ______typeParameters = new Type[] {typeof(global::BraraRen.DTO.Rewards.GetRewardsSummaryRequestDTO), typeof(global::System.Threading.CancellationToken) };
            static readonly Type[] ______typeParameters0 = new Type[] {typeof(global::BraraRen.DTO.Rewards.GetRewardsTransactionHistoryRequestDTO), typeof(global::System.Threading.CancellationToken) };
            static readonly Type[] ______typeParameters1 = new Type[] {typeof(global::BraraRen.DTO.Rewards.RequestLoyaltyAccountConfirmationRequestDTO), typeof(global::System.Threading.CancellationToken) };
            static readonly Type[] ______typeParameters2 = new Type[] {typeof(global::BraraRen.DTO.Rewards.ConfirmLoyaltyAccountRequestDTO), typeof(global::System.Threading.CancellationToken) };
            static readonly Type[] ______typeParameters3 = new Type[] {typeof(global::BraraRen.DTO.Rewards.LinkLoyaltyAccountRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Parameter types of GetRewardsVerificationContact, read by the public method below.
            /// Being static readonly, the array is built once when the class is initialised and
            /// shared by every call and instance.
            /// </summary>
            static readonly Type[] ______typeParameters4 = new Type[] {typeof(global::BraraRen.DTO.Rewards.GetRewardsVerificationContactRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Reached only when the caller holds the concrete class type. A call through an
            /// IRewardsApi reference goes to the explicit GetRewardsVerificationContact at the end
            /// of the class instead, and both paths send the same request.
            /// </summary>
            public async Task<global::BraraRen.DTO.Rewards.GetRewardsVerificationContactResponseDTO> GetRewardsVerificationContact(global::BraraRen.DTO.Rewards.GetRewardsVerificationContactRequestDTO request, CancellationToken canceller)
            {
                // The order must follow the interface method's parameters, request then token,
                // because the delegate takes its arguments by position. A null request is still
                // packed and forwarded, so how it is handled is up to the request builder.
                var ______arguments = new object[] { request, canceller };
                
                // The lookup uses the name plus the type list, which keeps same-named overloads
                // apart. The name is a plain string that the compiler does not check against the
                // interface, so renaming the interface method without changing this string makes
                // the lookup fail at call time.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetRewardsVerificationContact", ______typeParameters4 );
                try
                {
                    // The delegate returns object, so this cast only succeeds when the interface
                    // declares this response DTO as the method's result; otherwise it throws
                    // InvalidCastException. ConfigureAwait(false) lets the continuation run
                    // without returning to the caller's synchronization context.
                    return await ((Task<global::BraraRen.DTO.Rewards.GetRewardsVerificationContactResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    // Failures from running the delegate, from the cast or from the awaited
                    // request, including cancellation through canceller, are thrown on to the
                    // caller as the same exception object. A failure of the lookup above happens
                    // before the try and passes straight out.
                    throw ex;
                }
            }
            /// <summary>
            /// Must hold GetRewardsSummary's parameter types in declaration order, request DTO then
            /// CancellationToken, or the lookup below finds no matching interface method.
            /// </summary>
            static readonly Type[] ______typeParameters5 = new Type[] {typeof(global::BraraRen.DTO.Rewards.GetRewardsSummaryRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// An explicit implementation, so it can only be called through an IRewardsApi
            /// reference. It follows the same pack, look up, invoke and await steps as every method
            /// here.
            /// </summary>
            async Task<global::BraraRen.DTO.Rewards.GetRewardsSummaryResponseDTO> global::BraraRen.ApiClient.IRewardsApi.GetRewardsSummary(global::BraraRen.DTO.Rewards.GetRewardsSummaryRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetRewardsSummary", ______typeParameters5 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Rewards.GetRewardsSummaryResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters6 = new Type[] {typeof(global::BraraRen.DTO.Rewards.GetRewardsTransactionHistoryRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Same steps as GetRewardsSummary, differing only in the looked-up name, the type
            /// array typeParameters6 and the response DTO cast.
            /// </summary>
            async Task<global::BraraRen.DTO.Rewards.GetRewardsTransactionHistoryResponseDTO> global::BraraRen.ApiClient.IRewardsApi.GetRewardsTransactionHistory(global::BraraRen.DTO.Rewards.GetRewardsTransactionHistoryRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetRewardsTransactionHistory", ______typeParameters6 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Rewards.GetRewardsTransactionHistoryResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters7 = new Type[] {typeof(global::BraraRen.DTO.Rewards.RequestLoyaltyAccountConfirmationRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Pairs with typeParameters7 declared just above; any change to this method's
            /// parameter list has to be mirrored in that array.
            /// </summary>
            async Task<global::BraraRen.DTO.Rewards.RequestLoyaltyAccountConfirmationResponseDTO> global::BraraRen.ApiClient.IRewardsApi.RequestLoyaltyAccountConfirmation(global::BraraRen.DTO.Rewards.RequestLoyaltyAccountConfirmationRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RequestLoyaltyAccountConfirmation", ______typeParameters7 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Rewards.RequestLoyaltyAccountConfirmationResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters8 = new Type[] {typeof(global::BraraRen.DTO.Rewards.ConfirmLoyaltyAccountRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Pairs with typeParameters8; the awaited task yields ConfirmLoyaltyAccountResponseDTO
            /// or throws to the caller.
            /// </summary>
            async Task<global::BraraRen.DTO.Rewards.ConfirmLoyaltyAccountResponseDTO> global::BraraRen.ApiClient.IRewardsApi.ConfirmLoyaltyAccount(global::BraraRen.DTO.Rewards.ConfirmLoyaltyAccountRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ConfirmLoyaltyAccount", ______typeParameters8 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Rewards.ConfirmLoyaltyAccountResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters9 = new Type[] {typeof(global::BraraRen.DTO.Rewards.LinkLoyaltyAccountRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Pairs with typeParameters9; the canceller passed here travels inside the argument
            /// array, not as a separate call parameter.
            /// </summary>
            async Task<global::BraraRen.DTO.Rewards.LinkLoyaltyAccountResponseDTO> global::BraraRen.ApiClient.IRewardsApi.LinkLoyaltyAccount(global::BraraRen.DTO.Rewards.LinkLoyaltyAccountRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LinkLoyaltyAccount", ______typeParameters9 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Rewards.LinkLoyaltyAccountResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters10 = new Type[] {typeof(global::BraraRen.DTO.Rewards.GetRewardsVerificationContactRequestDTO), typeof(global::System.Threading.CancellationToken) };
            /// <summary>
            /// Explicit counterpart of the public GetRewardsVerificationContact. typeParameters10
            /// holds the same two types as typeParameters4, so both paths resolve the same
            /// interface method.
            /// </summary>
            async Task<global::BraraRen.DTO.Rewards.GetRewardsVerificationContactResponseDTO> global::BraraRen.ApiClient.IRewardsApi.GetRewardsVerificationContact(global::BraraRen.DTO.Rewards.GetRewardsVerificationContactRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetRewardsVerificationContact", ______typeParameters10 );
                try
                {
                    return await ((Task<global::BraraRen.DTO.Rewards.GetRewardsVerificationContactResponseDTO>)
                    ______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
