using System;

using Serilog;

namespace BraraRen.Mobile.Core.Services
{
    /// <summary>
    /// A service - holds static information, smile makes calls etc
    /// </summary>
    public abstract class ServiceBase
    {
        /** Default ctor */
        protected ServiceBase()
        { }
    }

    /// <summary>
    /// A service - holds static information, smile makes calls etc
    /// </summary>
    /// <typeparam name="TService">Self-reference type</typeparam>
    public abstract class ServiceBase<TService> : ServiceBase
    {
        /// <summary>
        /// Backing variable for the Logger function and property
        /// </summary>
        private readonly Lazy<ILogger> _loggerFactory;

        /// <summary>
        /// Backing variable storing a logging instance for this Service instance
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Provides a safe and easily-impletemented logger for Services, that will only be
        /// instantiated as required.
        /// </summary>
        protected ILogger Logger
        {
            get
            {
                // Caches the contextual logger so ForContext runs once per service instance.
                if (_logger != null) return _logger;

                // Tags log events with TService as the source context, which is why subclasses
                // pass their own type.
                _logger = _loggerFactory.Value.ForContext<TService>();
                return _logger;
            }
        }

        /// <summary>
        /// Ctor that assumes you've resolved the _loggerFactory externally; usually this means
        /// a dependency was passed through the constructor.
        /// </summary>
        /// <param name="loggerFactory">Lazy-resolved logger (see
        /// <see cref="Logger"/>)</param>
        protected ServiceBase(Lazy<ILogger> loggerFactory)
        {
            // Must be assigned before the Logger call below, which forces the lazy value during
            // construction; a null argument fails here.
            _loggerFactory = loggerFactory;
            Logger.Debug("ctor");
        }
    }
}
