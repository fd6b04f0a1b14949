#pragma warning disable
namespace Refit.Implementation
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using BraraRen.Mobile.CoreRefitInternalGenerated;
    using BraraRen.Mobile.Core.Api.Interfaces;

    [ObfuscationAttribute(Exclude=true)]
    static partial class Generated
    {
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [ObfuscationAttribute(Exclude=true)]
        class BraraRenMobileCoreApiInterfacesISecurePingApi : BraraRen.Mobile.Core.Api.Interfaces.ISecurePingApi
        {
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            public BraraRenMobileCoreApiInterfacesISecurePingApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }


            public async Task<BraraRen.Mobile.Core.Api.Interfaces.PingEndpointResponseDTO> SecurePing(System.Threading.CancellationToken canceller)
            {
                var ________arguments = new object[] { canceller };
                var ________func = requestBuilder.BuildRestResultFuncForMethod("SecurePing", ______typeParameters);
                try
                {
                    return await ((Task<BraraRen.Mobile.Core.Api.Interfaces.PingEndpointResponseDTO>)________func(Client, ________arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters = new Type[] { typeof(System.Threading.CancellationToken) };

            async Task<BraraRen.Mobile.Core.Api.Interfaces.PingEndpointResponseDTO> global::BraraRen.Mobile.Core.Api.Interfaces.ISecurePingApi.SecurePing(System.Threading.CancellationToken canceller)
            {
                var ________arguments = new object[] { canceller };
                var ________func = requestBuilder.BuildRestResultFuncForMethod("SecurePing", ______typeParameters0);
                try
                {
                    return await ((Task<BraraRen.Mobile.Core.Api.Interfaces.PingEndpointResponseDTO>)________func(Client, ________arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(System.Threading.CancellationToken) };

        }
    }
}
#pragma warning restore
