/*
 * Creates, reads and removes a session identifier kept in secure storage under one fixed key.
 * SetSessionId writes a fresh GUID even when an id already exists, only logging a warning in that
 * case, so the stored id is the newest one created.
 */
using BraraRen.Mobile.Core.Extensions;
using Serilog;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Services.Core.SessionId
{
    public class SessionIdProvider : ServiceBase<SessionIdProvider>, ISessionIdProvider
    {
        private const string SessionIdKey = "session-id";
        private readonly Lazy<ISecureStorage> _secureStorageFactory;

        protected ISecureStorage SecureStorage => _secureStorageFactory.Value;

        public SessionIdProvider(Lazy<ILogger> loggerFactory,
                                 Lazy<ISecureStorage> secureStorageFactory) : base(loggerFactory)
        {
            _secureStorageFactory = secureStorageFactory;
        }
        
        public async Task<string> SetSessionId()
        {
            // The existing value is only reported, not reused; the write below replaces it.
            var existing = GetSessionId();
            if (existing != null)
            {
                Logger.Warning("Call to {Method} but existing session id {ExistingSessionId} was found",
                    nameof(SetSessionId),
                    existing);
            }
            
            var sessionId = Guid.NewGuid().ToString();
            await SecureStorage.Set(key: SessionIdKey, sessionId);
            return sessionId;
        }

        public string? GetSessionId()
        {
            // Reads synchronously through an extension method, so callers get the id without
            // awaiting.
            return SecureStorage.GetOrDefaultSync<string?>(key: SessionIdKey);
        }

        public Task ClearSessionId()
        {
            // Remove runs synchronously, so the entry is already gone when the completed task is
            // returned.
            SecureStorage.Remove(key: SessionIdKey);
            return Task.CompletedTask;
        }
    }
}
