/*
 * Base class for MediatR request handlers. It passes the lazily resolved logger to ServiceBase and
 * leaves each subclass to implement Handle for its request and response types.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using BraraRen.Mobile.Core.Services;
using Serilog;

namespace BraraRen.Mobile.Core.Handlers.Abstractions
{
    public abstract class HandlerBase<T, TRequest, TResponse> : ServiceBase<T>, IRequestHandler<TRequest, TResponse> where TRequest : IRequest<TResponse>
    {
        public abstract Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken);
        public HandlerBase(Lazy<ILogger> loggerFactory)
            : base(loggerFactory)
        {
        }
    }
}
