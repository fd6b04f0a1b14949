/*
 * Passes passkey creation and assertion through to a new Passkeys object per call, which does the
 * platform work. Exceptions thrown while starting a call are logged, sent to Sentry and turned
 * into a completed task with a null outcome. The try block returns the task without awaiting it,
 * so faults inside that task reach the caller unchanged. Callers must therefore handle both a null
 * result and a faulted task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;
using Android.Security.Keystore;
using Org.Json;
using System.Security.Cryptography;
using JetBrains.Annotations;
using Sentry;
using BraraRen.Mobile.Core.Services.APIClientFactory;
using Microsoft.Extensions.Configuration;

namespace BraraRen.Mobile.Android.Services.Passkeys
{

	public class PasskeysManager : Core.Services.ServiceBase<PasskeysManager>, Core.Services.Core.Authentication.Passkeys.IPasskeysManager
	{
		/// <summary>
		/// Availability is asked of a fresh Passkeys instance on every read; nothing is cached.
		/// </summary>
		public bool IsAvailable => new Passkeys().IsAvailable;

		public PasskeysManager([NotNull] Lazy<Serilog.ILogger> loggerFactory) : base(loggerFactory)
		{
		}

		public Task<Core.Services.Core.Authentication.Passkeys.GetCredentialOutcome> Assert(BraraRen.DTO.Auth.PublicKeyCredentialUserDTO user, string origin, byte[] challenge, System.Collections.Generic.IEnumerable<BraraRen.DTO.Auth.PublicKeyCredentialDescriptorDTO> credentials, System.Threading.CancellationToken canceller)
		{
			try
			{
				// Only synchronous failures are caught here, because the task is returned without
				// being awaited.
				return new Passkeys().Assert(user, origin, challenge, credentials, canceller);
			}
			catch(Exception ex)
			{
				Logger.Error(ex, "Failed to assert passkey");
				SentrySdk.CaptureException(ex);
				return Task.FromResult<Core.Services.Core.Authentication.Passkeys.GetCredentialOutcome>(null);
			}
		}

		public Task<Core.Services.Core.Authentication.Passkeys.GetCredentialOutcome> Create(BraraRen.DTO.Auth.PublicKeyCredentialUserDTO user, string origin, byte[] challenge, System.Collections.Generic.IEnumerable<BraraRen.DTO.Auth.PublicKeyCredentialDescriptorDTO> credentials, System.Threading.CancellationToken canceller)
		{
            try
            {
				return new Passkeys().Create(user, origin, challenge, credentials, canceller);
			}
			catch (Exception ex)
            {
				Logger.Error(ex, "Failed to create passkey");
				SentrySdk.CaptureException(ex);
				return Task.FromResult<Core.Services.Core.Authentication.Passkeys.GetCredentialOutcome>(null);
			}
		}
	}
}
