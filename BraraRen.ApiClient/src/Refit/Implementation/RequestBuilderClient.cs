// The frame of the clients written here for interfaces that the checked-in clients lack: each call
// hands its arguments to the request builder Refit makes for the interface.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Refit.Implementation
{
    static partial class Generated
    {
        private abstract class RequestBuilderClient
        {
            readonly IRequestBuilder requestBuilder;

            public HttpClient Client { get; }

            protected RequestBuilderClient(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            protected Task<TResponse> Send<TRequest, TResponse>(string method, TRequest request, CancellationToken canceller) =>
                (Task<TResponse>)requestBuilder.BuildRestResultFuncForMethod(method, new[] { typeof(TRequest), typeof(CancellationToken) })(Client, new object[] { request, canceller });
        }
    }
}
