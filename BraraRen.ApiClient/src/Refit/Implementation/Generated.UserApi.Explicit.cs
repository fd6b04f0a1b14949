/*
 * Implements the IUserApi client, and every method follows one pattern. It packs the request and
 * token into an object array, asks requestBuilder for a function found by the interface method's
 * name and a parameter-type array, calls that function with this.Client, and casts the object it
 * returns to the interface's task type. The type arrays are static, built once and shared by all
 * instances. Seven operations have both a public method and an explicit IUserApi implementation.
 * Calls through the interface reach the explicit one, and calls on the class type reach the public
 * one.
 */
namespace Refit.Implementation {
    using System;
    using System.Collections.Concurrent;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Refit;

    #pragma warning disable
    static partial class Generated
    {
        partial class BraraRenApiClientIUserApi : global::BraraRen.ApiClient.IUserApi
        {
            /// <summary>
            /// Parameter types of GetUserProfile in declaration order, request DTO then
            /// CancellationToken. BuildRestResultFuncForMethod takes a method name together with
            /// such an array, so the array must list the interface parameters exactly, position by
            /// position.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::BraraRen.DTO.User.GetUserProfileRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Element 0 is the exact request type and element 1 the token type; a base or derived
            /// DTO type in slot 0 is not the same Type and would not equal the signature.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.UpdateDeviceDetailsRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Holds the same layout as the arrays around it; only the DTO in slot 0 differs, while
            /// the CancellationToken in slot 1 is common to every array in this class.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.UnregisterDeviceRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.RegisterPushTokenRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.UnregisterPushTokenRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Like every array here, it is created once in the static initializer and then reused
            /// on each call, not allocated per request.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.SetPrimaryStoreRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// This address DTO type lives under the BraraRen.DTO.Address
            /// namespace. It must name the same type as the UpdateAddress parameter, or the method
            /// lookup will not match.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(global::BraraRen.DTO.Address.UpdateAddressRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::BraraRen.DTO.Payment.GetPaymentMethodsRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(global::BraraRen.DTO.Payment.UpdatePaymentMethodRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.UpdateAccountRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.GetDashboardRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Read by the public RemoveDependant below; ______typeParameters28 lists the same two
            /// types for the explicit RemoveDependant.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.RemoveDependantRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// The dependant update request comes from the CustomerApi.Shared.DTO namespace while
            /// its response is in BraraRen.DTO.User. Both must keep matching the interface
            /// signature exactly.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters11 = new global::System.Type[] { typeof(global::CustomerApi.Shared.DTO.UpdateDependantRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Read by the public RedeemToken; the explicit RedeemToken reads
            /// ______typeParameters30, which holds the same two types.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters12 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.RedeemTokenRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters13 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.UpdateGenericsPreferenceRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters14 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.GetFeedbackRequestRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters15 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.SetFeedbackRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Last of the first set. The numbered ______typeParametersN here holds the same types
            /// as ______typeParameters(N+18), and the unnumbered one matches
            /// ______typeParameters17. For example, 10 and 28 both hold RemoveDependantRequestDTO
            /// and CancellationToken.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters16 = new global::System.Type[] { typeof(global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// The second set starts here, and these arrays are read by the explicit IUserApi
            /// implementations. This one serves the explicit GetUserProfile.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters17 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.GetUserProfileRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters18 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.UpdateDeviceDetailsRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Used with the name "UnregisterDeviceDetails", although the DTO is
            /// UnregisterDeviceRequestDTO; the lookup uses the method name string, not the DTO
            /// name.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters19 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.UnregisterDeviceRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters20 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.RegisterPushTokenRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters21 = new global::System.Type[] { typeof(global::BraraRen.DTO.Device.UnregisterPushTokenRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters22 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.SetPrimaryStoreRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters23 = new global::System.Type[] { typeof(global::BraraRen.DTO.Address.UpdateAddressRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters24 = new global::System.Type[] { typeof(global::BraraRen.DTO.Payment.GetPaymentMethodsRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters25 = new global::System.Type[] { typeof(global::BraraRen.DTO.Payment.UpdatePaymentMethodRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters26 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.UpdateAccountRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters27 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.GetDashboardRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Read by the explicit RemoveDependant; changing RemoveDependantRequestDTO means
            /// editing this array and ______typeParameters10 alike.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters28 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.RemoveDependantRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters29 = new global::System.Type[] { typeof(global::CustomerApi.Shared.DTO.UpdateDependantRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters30 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.RedeemTokenRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters31 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.UpdateGenericsPreferenceRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters32 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.GetFeedbackRequestRequestDTO),typeof(global::System.Threading.CancellationToken)};
            private static readonly global::System.Type[] ______typeParameters33 = new global::System.Type[] { typeof(global::BraraRen.DTO.User.SetFeedbackRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Final array, used by the explicit GetNotificationHistory; the public
            /// GetNotificationHistory reads ______typeParameters16 instead.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters34 = new global::System.Type[] { typeof(global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryRequestDTO),typeof(global::System.Threading.CancellationToken)};
            /// <summary>
            /// Public form, reached through a variable of the class type. A call through IUserApi
            /// goes to the explicit RemoveDependant further down, because an explicit
            /// implementation takes precedence when the interface is mapped.
            /// </summary>
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.RemoveDependantResponseDTO> RemoveDependant(global::BraraRen.DTO.User.RemoveDependantRequestDTO request, CancellationToken canceller)
            {
                // The order must follow ______typeParameters10: request at index 0, canceller at
                // index 1. The built function receives values by position, not by name.
                var ______arguments = new object[] { request, canceller };
                // The function is looked up again on every call. The name is a plain string, so
                // the compiler does not check it against the interface member name.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RemoveDependant", ______typeParameters10);
                try
                {
                    // The built function returns object. The cast to a Task of
                    // RemoveDependantResponseDTO must match the interface return type, or it
                    // throws InvalidCastException at run time. ConfigureAwait(false) lets the
                    // continuation run without coming back to the caller's synchronization
                    // context.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.RemoveDependantResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Public twin of the explicit UpdateDependant. Both resolve the interface member
            /// "UpdateDependant" with identical parameter types, so both end up with the same
            /// request description.
            /// </summary>
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateDependantResponseDTO> UpdateDependant(global::CustomerApi.Shared.DTO.UpdateDependantRequestDTO request, CancellationToken canceller)
            {
                // canceller travels inside the arguments array. Refit uses a CancellationToken
                // parameter to cancel the HTTP call, not as data to send.
                var ______arguments = new object[] { request, canceller };
                // Uses ______typeParameters11. With ______typeParameters10 instead, the lookup
                // would look for an UpdateDependant that takes RemoveDependantRequestDTO, and no
                // interface member has that signature.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDependant", ______typeParameters11);
                try
                {
                    // this.Client is the first argument of the built function. It is the HTTP
                    // client that sends the request, and its base address comes before the
                    // interface route.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateDependantResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Public form of RedeemToken. Its response type comes from CustomerApi.Shared.DTO,
            /// while the request comes from BraraRen.DTO.User.
            /// </summary>
            public async global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.RedeemTokenResponseDTO> RedeemToken(global::BraraRen.DTO.User.RedeemTokenRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // The name "RedeemToken" with RedeemTokenRequestDTO and CancellationToken selects
                // the same interface member as the explicit form does with ______typeParameters30.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RedeemToken", ______typeParameters12);
                try
                {
                    // The cast must name exactly this response type. A class with the same simple
                    // name in another namespace is a different type, and the cast would fail at
                    // run time.
                    return await ((global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.RedeemTokenResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Public UpdateGenericsPreference. Its canceller has no default value, so callers on
            /// the class type must pass a token, such as CancellationToken.None.
            /// </summary>
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateGenericsPreferenceResponseDTO> UpdateGenericsPreference(global::BraraRen.DTO.User.UpdateGenericsPreferenceRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // Pairs the literal "UpdateGenericsPreference" with ______typeParameters13.
                // Renaming the interface method without changing this string leaves the lookup
                // pointing at a name that no longer exists.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateGenericsPreference", ______typeParameters13);
                try
                {
                    // The awaited result is the deserialized UpdateGenericsPreferenceResponseDTO
                    // that comes back to the caller; this method does no other processing.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateGenericsPreferenceResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.GetFeedbackRequestResponseDTO> GetFeedbackRequest(global::BraraRen.DTO.User.GetFeedbackRequestRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // Uses ______typeParameters14, whose slot 0 is GetFeedbackRequestRequestDTO, the
                // parameter type of GetFeedbackRequest.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFeedbackRequest", ______typeParameters14);
                try
                {
                    // The task type in the cast has to agree with GetFeedbackRequestResponseDTO as
                    // declared on IUserApi, since the built function creates its task from that
                    // declaration.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.GetFeedbackRequestResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Public SetFeedback. Like the other public twins, it duplicates the explicit
            /// SetFeedback body except for the type array it reads.
            /// </summary>
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.SetFeedbackResponseDTO> SetFeedback(global::BraraRen.DTO.User.SetFeedbackRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters15 here and ______typeParameters33 in the explicit form hold
                // the same types, so either array finds the same member.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetFeedback", ______typeParameters15);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.SetFeedbackResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Public GetNotificationHistory. Its DTOs come from BraraRen.DTO.NotificationHistory,
            /// not BraraRen.DTO.User.
            /// </summary>
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryResponseDTO> GetNotificationHistory(global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // The name and ______typeParameters16 must describe the same interface method. A
                // mismatch only shows up at run time, when the lookup is made.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetNotificationHistory", ______typeParameters16);
                try
                {
                    // ConfigureAwait(false) keeps the continuation off the caller's
                    // synchronization context, so a caller that blocks on this task from such a
                    // context does not wait on itself.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit implementation: it can only be called through an IUserApi-typed reference,
            /// not through a variable of the class type.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.GetUserProfileResponseDTO> global::BraraRen.ApiClient.IUserApi.GetUserProfile(global::BraraRen.DTO.User.GetUserProfileRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // The explicit form reads the second-set array ______typeParameters17, which lists
                // the same types as the unnumbered ______typeParameters.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUserProfile", ______typeParameters17);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.GetUserProfileResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit UpdateDeviceDetails. Its request and response DTOs both come from
            /// BraraRen.DTO.Device.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.UpdateDeviceDetailsResponseDTO> global::BraraRen.ApiClient.IUserApi.UpdateDeviceDetails(global::BraraRen.DTO.Device.UpdateDeviceDetailsRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters18 pairs with the name "UpdateDeviceDetails"; its slot 0
                // holds UpdateDeviceDetailsRequestDTO.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDeviceDetails", ______typeParameters18);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.UpdateDeviceDetailsResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// The interface member is UnregisterDeviceDetails, but its request and response DTOs
            /// are named UnregisterDeviceRequestDTO and UnregisterDeviceResponseDTO.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.UnregisterDeviceResponseDTO> global::BraraRen.ApiClient.IUserApi.UnregisterDeviceDetails(global::BraraRen.DTO.Device.UnregisterDeviceRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // The string must be "UnregisterDeviceDetails", the interface member name. A name
                // taken from the DTO, such as "UnregisterDevice", would not match.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UnregisterDeviceDetails", ______typeParameters19);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.UnregisterDeviceResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit RegisterPushToken. Each call passes its own request object; nothing is kept
            /// between calls in this method.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.RegisterPushTokenResponseDTO> global::BraraRen.ApiClient.IUserApi.RegisterPushToken(global::BraraRen.DTO.Device.RegisterPushTokenRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters20 gives RegisterPushTokenRequestDTO in slot 0, which
                // matches the request argument placed at index 0 of ______arguments.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RegisterPushToken", ______typeParameters20);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.RegisterPushTokenResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit UnregisterPushToken, the counterpart of RegisterPushToken. It follows the
            /// same pattern with its own DTO pair.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.UnregisterPushTokenResponseDTO> global::BraraRen.ApiClient.IUserApi.UnregisterPushToken(global::BraraRen.DTO.Device.UnregisterPushTokenRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // The name "UnregisterPushToken" with ______typeParameters21 selects the interface
                // member taking UnregisterPushTokenRequestDTO.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UnregisterPushToken", ______typeParameters21);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Device.UnregisterPushTokenResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit SetPrimaryStore. Its request and response DTOs come from BraraRen.DTO.User.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.SetPrimaryStoreResponseDTO> global::BraraRen.ApiClient.IUserApi.SetPrimaryStore(global::BraraRen.DTO.User.SetPrimaryStoreRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetPrimaryStore", ______typeParameters22);
                try
                {
                    // The cast target SetPrimaryStoreResponseDTO must stay in step with the
                    // IUserApi declaration of SetPrimaryStore.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.SetPrimaryStoreResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit implementation. Both the request and the response types come from the
            /// BraraRen.DTO.Address namespace.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Address.UpdateAddressResponseDTO> global::BraraRen.ApiClient.IUserApi.UpdateAddress(global::BraraRen.DTO.Address.UpdateAddressRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters23 must name BraraRen.DTO.Address.UpdateAddressRequestDTO,
                // the same type as the parameter above, or the lookup fails.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAddress", ______typeParameters23);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Address.UpdateAddressResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit GetPaymentMethods. Its DTOs come from BraraRen.DTO.Payment, as do those of
            /// UpdatePaymentMethod below.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Payment.GetPaymentMethodsResponseDTO> global::BraraRen.ApiClient.IUserApi.GetPaymentMethods(global::BraraRen.DTO.Payment.GetPaymentMethodsRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters24 holds GetPaymentMethodsRequestDTO and CancellationToken,
                // in the same order as this method's parameters.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetPaymentMethods", ______typeParameters24);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Payment.GetPaymentMethodsResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit UpdatePaymentMethod. It shares the Payment namespace with GetPaymentMethods
            /// but uses its own request and response types.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Payment.UpdatePaymentMethodResponseDTO> global::BraraRen.ApiClient.IUserApi.UpdatePaymentMethod(global::BraraRen.DTO.Payment.UpdatePaymentMethodRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdatePaymentMethod", ______typeParameters25);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Payment.UpdatePaymentMethodResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit UpdateAccount. Its request type is
            /// BraraRen.DTO.User.UpdateAccountRequestDTO, which ______typeParameters26 lists in
            /// slot 0.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateAccountResponseDTO> global::BraraRen.ApiClient.IUserApi.UpdateAccount(global::BraraRen.DTO.User.UpdateAccountRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateAccount", ______typeParameters26);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateAccountResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// The response is GetAppDashboardResponse from the Dashboard namespace, without the
            /// DTO suffix. Its request type still comes from BraraRen.DTO.User.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Dashboard.GetAppDashboardResponse> global::BraraRen.ApiClient.IUserApi.GetDashboard(global::BraraRen.DTO.User.GetDashboardRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters27 lists GetDashboardRequestDTO, so the lookup matches even
                // though the response type follows a different naming pattern.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDashboard", ______typeParameters27);
                try
                {
                    // The cast names the Dashboard response type exactly as IUserApi declares it;
                    // a type from the User namespace would fail this cast.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Dashboard.GetAppDashboardResponse>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit RemoveDependant. Interface callers land here, not on the public method,
            /// though both send the same request.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.RemoveDependantResponseDTO> global::BraraRen.ApiClient.IUserApi.RemoveDependant(global::BraraRen.DTO.User.RemoveDependantRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters28 holds the same types as ______typeParameters10, the array
                // the public form uses.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RemoveDependant", ______typeParameters28);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.RemoveDependantResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit UpdateDependant. Its parameter types are identical to the public form's, so
            /// both resolve the same interface member.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateDependantResponseDTO> global::BraraRen.ApiClient.IUserApi.UpdateDependant(global::CustomerApi.Shared.DTO.UpdateDependantRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDependant", ______typeParameters29);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateDependantResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit RedeemToken. Its return type is the CustomerApi.Shared.DTO response, as in
            /// the public form.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.RedeemTokenResponseDTO> global::BraraRen.ApiClient.IUserApi.RedeemToken(global::BraraRen.DTO.User.RedeemTokenRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // ______typeParameters30 and ______typeParameters12 hold the same two types, so
                // both forms find the same member.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RedeemToken", ______typeParameters30);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.RedeemTokenResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit UpdateGenericsPreference. It uses ______typeParameters31, the second-set
            /// copy of ______typeParameters13.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateGenericsPreferenceResponseDTO> global::BraraRen.ApiClient.IUserApi.UpdateGenericsPreference(global::BraraRen.DTO.User.UpdateGenericsPreferenceRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateGenericsPreference", ______typeParameters31);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.UpdateGenericsPreferenceResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit GetFeedbackRequest. It is reached through IUserApi, while class-typed
            /// callers reach the public form.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.GetFeedbackRequestResponseDTO> global::BraraRen.ApiClient.IUserApi.GetFeedbackRequest(global::BraraRen.DTO.User.GetFeedbackRequestRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFeedbackRequest", ______typeParameters32);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.GetFeedbackRequestResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit SetFeedback. Its request DTO is SetFeedbackRequestDTO, matching slot 0 of
            /// ______typeParameters33.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.SetFeedbackResponseDTO> global::BraraRen.ApiClient.IUserApi.SetFeedback(global::BraraRen.DTO.User.SetFeedbackRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetFeedback", ______typeParameters33);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.User.SetFeedbackResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



            /// <summary>
            /// Explicit GetNotificationHistory, the last method. It mirrors the public
            /// GetNotificationHistory and reads ______typeParameters34.
            /// </summary>
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryResponseDTO> global::BraraRen.ApiClient.IUserApi.GetNotificationHistory(global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryRequestDTO request, CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                // The name and array both describe
                // GetNotificationHistory(GetNotificationHistoryRequestDTO, CancellationToken), so
                // the lookup finds that interface member.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetNotificationHistory", ______typeParameters34);
                try
                {
                    // The result of the built function is awaited and then returned; canceller
                    // reaches the HTTP call through ______arguments, not through this await.
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.NotificationHistory.GetNotificationHistoryResponseDTO>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }



        }
    }
}
#pragma warning restore
