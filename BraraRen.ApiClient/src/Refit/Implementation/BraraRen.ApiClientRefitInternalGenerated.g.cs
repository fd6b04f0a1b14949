namespace Refit.Implementation {
    using global::System;
    using global::System.Net.Http;
    
    #pragma warning disable warnings
    internal static partial class Generated {
        
        private partial class BraraRenApiClientIAuthApi : global::BraraRen.ApiClient.IAuthApi, global::BraraRen.ApiClient.Base.IApi {
            
            readonly static global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::BraraRen.DTO.Auth.RotateKeyRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::BraraRen.DTO.Auth.GetPasskeysRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::BraraRen.DTO.Auth.VerifyPasskeyRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::BraraRen.DTO.Auth.RotateKeyRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(global::BraraRen.DTO.Auth.GetPasskeysRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::BraraRen.DTO.Auth.VerifyPasskeyRequestDTO), typeof(global::System.Threading.CancellationToken) };

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.GetPasskeysResponseDTO> GetPasskeys(global::BraraRen.DTO.Auth.GetPasskeysRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetPasskeys", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.GetPasskeysResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.VerifyPasskeysResponseDTO> VerfiyPasskey(global::BraraRen.DTO.Auth.VerifyPasskeyRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("VerfiyPasskey", ______typeParameters1);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.VerifyPasskeysResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.RotateKeyResponseDTO> global::BraraRen.ApiClient.IAuthApi.RotateKey(global::BraraRen.DTO.Auth.RotateKeyRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };

                var ______func = requestBuilder.BuildRestResultFuncForMethod("RotateKey", ______typeParameters2);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.RotateKeyResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.GetPasskeysResponseDTO> global::BraraRen.ApiClient.IAuthApi.GetPasskeys(global::BraraRen.DTO.Auth.GetPasskeysRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };

                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetPasskeys", ______typeParameters3);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.GetPasskeysResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }

            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.VerifyPasskeysResponseDTO> global::BraraRen.ApiClient.IAuthApi.VerfiyPasskey(global::BraraRen.DTO.Auth.VerifyPasskeyRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };

                var ______func = requestBuilder.BuildRestResultFuncForMethod("VerfiyPasskey", ______typeParameters4);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Auth.VerifyPasskeysResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::BraraRen.ApiClientRefitInternalGenerated.PreserveAttribute()]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class IBookingsApi : global::IBookingsApi, global::BraraRen.ApiClient.Base.IAuthenticatedApi, global::BraraRen.ApiClient.Base.IApi {
            
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            readonly static global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::BraraRen.DTO.Bookings.GetBookingsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::BraraRen.DTO.Bookings.GetBookingsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public IBookingsApi(HttpClient client, IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Bookings.GetBookingsResponseDTO> GetBookings(global::BraraRen.DTO.Bookings.GetBookingsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetBookings", ______typeParameters);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Bookings.GetBookingsResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Bookings.GetBookingsResponseDTO> global::IBookingsApi.GetBookings(global::BraraRen.DTO.Bookings.GetBookingsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetBookings", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Bookings.GetBookingsResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::BraraRen.ApiClientRefitInternalGenerated.PreserveAttribute()]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BraraRenApiClientICustomerConsentSettingsApi : global::BraraRen.ApiClient.ICustomerConsentSettingsApi, global::BraraRen.ApiClient.Base.IAuthenticatedApi, global::BraraRen.ApiClient.Base.IApi {
            
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            readonly static global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::CustomerApi.Shared.DTO.GetCustomerConsentSettingsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::CustomerApi.Shared.DTO.SetCustomerConsentSettingsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::CustomerApi.Shared.DTO.GetCustomerConsentSettingsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::CustomerApi.Shared.DTO.SetCustomerConsentSettingsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public BraraRenApiClientICustomerConsentSettingsApi(HttpClient client, IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO> GetCustomerConsentSettings(global::CustomerApi.Shared.DTO.GetCustomerConsentSettingsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerConsentSettings", ______typeParameters);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO> SetCustomerConsentSettings(global::CustomerApi.Shared.DTO.SetCustomerConsentSettingsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerConsentSettings", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO> global::BraraRen.ApiClient.ICustomerConsentSettingsApi.GetCustomerConsentSettings(global::CustomerApi.Shared.DTO.GetCustomerConsentSettingsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerConsentSettings", ______typeParameters1);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO> global::BraraRen.ApiClient.ICustomerConsentSettingsApi.SetCustomerConsentSettings(global::CustomerApi.Shared.DTO.SetCustomerConsentSettingsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerConsentSettings", ______typeParameters2);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::CustomerApi.Shared.DTO.CustomerConsentSettingsDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::BraraRen.ApiClientRefitInternalGenerated.PreserveAttribute()]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BraraRenApiClientIDebugApi : global::BraraRen.ApiClient.IDebugApi {
            
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            readonly static global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::BraraRen.DTO.Debug.GenerateTestUserRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::BraraRen.DTO.Debug.GenerateTestUserRequestDTO), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public BraraRenApiClientIDebugApi(HttpClient client, IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Debug.GenerateTestUserResponseDTO> GenerateTestUser(global::BraraRen.DTO.Debug.GenerateTestUserRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GenerateTestUser", ______typeParameters);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Debug.GenerateTestUserResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Debug.GenerateTestUserResponseDTO> global::BraraRen.ApiClient.IDebugApi.GenerateTestUser(global::BraraRen.DTO.Debug.GenerateTestUserRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GenerateTestUser", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Debug.GenerateTestUserResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::BraraRen.ApiClientRefitInternalGenerated.PreserveAttribute()]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BraraRenApiClientIDynamicValueApi : global::BraraRen.ApiClient.IDynamicValueApi, global::BraraRen.ApiClient.Base.IAuthenticatedApi, global::BraraRen.ApiClient.Base.IApi {
            
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            readonly static global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::BraraRen.DTO.DynamicValue.GetDynamicValuesRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::BraraRen.DTO.DynamicValue.GetDynamicValuesRequestDTO), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public BraraRenApiClientIDynamicValueApi(HttpClient client, IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.DynamicValue.GetDynamicValuesResponseDTO> GetDynamicValues(global::BraraRen.DTO.DynamicValue.GetDynamicValuesRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDynamicValues", ______typeParameters);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.DynamicValue.GetDynamicValuesResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.DynamicValue.GetDynamicValuesResponseDTO> global::BraraRen.ApiClient.IDynamicValueApi.GetDynamicValues(global::BraraRen.DTO.DynamicValue.GetDynamicValuesRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDynamicValues", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.DynamicValue.GetDynamicValuesResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::BraraRen.ApiClientRefitInternalGenerated.PreserveAttribute()]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BraraRenApiClientIFeatureApi : global::BraraRen.ApiClient.IFeatureApi, global::BraraRen.ApiClient.Base.IAuthenticatedApi, global::BraraRen.ApiClient.Base.IApi {
            
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            readonly static global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::BraraRen.DTO.Feature.GetFeatureFlagsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            readonly static global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::BraraRen.DTO.Feature.GetFeatureFlagsRequestDTO), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public BraraRenApiClientIFeatureApi(HttpClient client, IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Feature.GetFeatureFlagsResponseDTO> GetFeatureFlags(global::BraraRen.DTO.Feature.GetFeatureFlagsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFeatureFlags", ______typeParameters);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Feature.GetFeatureFlagsResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::BraraRen.DTO.Feature.GetFeatureFlagsResponseDTO> global::BraraRen.ApiClient.IFeatureApi.GetFeatureFlags(global::BraraRen.DTO.Feature.GetFeatureFlagsRequestDTO request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFeatureFlags", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.Feature.GetFeatureFlagsResponseDTO>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::BraraRen.ApiClientRefitInternalGenerated.PreserveAttribute()]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private partial class BraraRenApiClientIHealthProgramApi : global::BraraRen.ApiClient.IHealthProgramApi, global::BraraRen.ApiClient.Base.IAuthenticatedApi, global::BraraRen.ApiClient.Base.IApi {
            
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            
            /// <inheritdoc />
            public BraraRenApiClientIHealthProgramApi(HttpClient client, IRequestBuilder requestBuilder) {
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.SetCustomerInvitationResponseResponse> SetCustomerInvitationResponse(global::BraraRen.DTO.HealthProgram.HealthProgram.SetCustomerInvitationResponseRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCustomerInvitationResponse", ______typeParameters);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.SetCustomerInvitationResponseResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramInvitationResponse> GetCustomerHealthProgramInvitation(global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramInvitationRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerHealthProgramInvitation", ______typeParameters0);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramInvitationResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse> GetCustomerHealthProgramsSummary(global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerHealthProgramsSummary", ______typeParameters1);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramSummaryResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse> GetCustomerHealthProgramDashboard(global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerHealthProgramDashboard", ______typeParameters2);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetCustomerHealthProgramDashboardResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.Measurement.GetCustomerMeasurementsResponse> GetCustomerMeasurements(global::BraraRen.DTO.HealthProgram.Measurement.GetCustomerMeasurementsRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCustomerMeasurements", ______typeParameters3);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.Measurement.GetCustomerMeasurementsResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.Measurement.GetEarliestAndLatestCustomerMeasurementsResponse> GetEarliestAndLatestCustomerMeasurements(global::BraraRen.DTO.HealthProgram.Measurement.GetEarliestAndLatestCustomerMeasurementsRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetEarliestAndLatestCustomerMeasurements", ______typeParameters4);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.Measurement.GetEarliestAndLatestCustomerMeasurementsResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.Measurement.AddCustomerMeasurementsResponse> AddMeasurements(global::BraraRen.DTO.HealthProgram.Measurement.AddCustomerMeasurementsRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("AddMeasurements", ______typeParameters5);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.Measurement.AddCustomerMeasurementsResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse> GetUserProgramContent(global::BraraRen.DTO.HealthProgram.HealthProgram.GetUserProgramContentRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUserProgramContent", ______typeParameters6);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.GetUserProgramContentResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.RecordContentCompletionResponse> RecordContentCompletion(global::BraraRen.DTO.HealthProgram.HealthProgram.RecordContentCompletionRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RecordContentCompletion", ______typeParameters7);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.RecordContentCompletionResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
            
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.SetCustomerHealthProgramTimeTravelResponse> SetTimeTravel(global::BraraRen.DTO.HealthProgram.HealthProgram.SetCustomerHealthProgramTimeTravelRequest request, global::System.Threading.CancellationToken canceller)
            {
                var ______arguments = new object[] { request, canceller };
                
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetTimeTravel", ______typeParameters8);
                try
                {
                    return await ((global::System.Threading.Tasks.Task<global::BraraRen.DTO.HealthProgram.HealthProgram.SetCustomerHealthProgramTimeTravelResponse>)______func(Client, ______arguments)).ConfigureAwait(false);
                }
                catch(global::System.Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
#pragma warning restore warnings
