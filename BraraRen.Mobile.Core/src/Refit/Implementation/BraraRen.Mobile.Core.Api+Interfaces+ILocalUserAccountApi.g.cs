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

    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [Preserve]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    [ObfuscationAttribute(Exclude=true)]
    static partial class Generated
    {
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [Preserve]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [ObfuscationAttribute(Exclude=true)]
        class BraraRenMobileCoreApiInterfacesILocalUserAccountApi : BraraRen.Mobile.Core.Api.Interfaces.ILocalUserAccountApi
        {
            public System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            public BraraRenMobileCoreApiInterfacesILocalUserAccountApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }


            public async Task<HttpResponseMessage> RequestChangePassword(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction action)
            {
                var ________arguments = new object[] { action };
                var ________func = requestBuilder.BuildRestResultFuncForMethod("RequestChangePassword", ______typeParameters);
                try
                {
                    return await ((Task<HttpResponseMessage>)________func(Client, ________arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters = new Type[] { typeof(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction) };

            public async Task<HttpResponseMessage> RequestChangeUsername(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction action)
            {
                var ________arguments = new object[] { action };
                var ________func = requestBuilder.BuildRestResultFuncForMethod("RequestChangeUsername", ______typeParameters0);
                try
                {
                    return await ((Task<HttpResponseMessage>)________func(Client, ________arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction) };

            async Task<HttpResponseMessage> global::BraraRen.Mobile.Core.Api.Interfaces.ILocalUserAccountApi.RequestChangePassword(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction action)
            {
                var ________arguments = new object[] { action };
                var ________func = requestBuilder.BuildRestResultFuncForMethod("RequestChangePassword", ______typeParameters1);
                try
                {
                    return await ((Task<HttpResponseMessage>)________func(Client, ________arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters1 = new Type[] { typeof(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction) };

            async Task<HttpResponseMessage> global::BraraRen.Mobile.Core.Api.Interfaces.ILocalUserAccountApi.RequestChangeUsername(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction action)
            {
                var ________arguments = new object[] { action };
                var ________func = requestBuilder.BuildRestResultFuncForMethod("RequestChangeUsername", ______typeParameters2);
                try
                {
                    return await ((Task<HttpResponseMessage>)________func(Client, ________arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
            static readonly Type[] ______typeParameters2 = new Type[] { typeof(BraraRen.Mobile.Core.Api.Interfaces.RequestUserAccountAction) };

        }
    }
}
#pragma warning restore
