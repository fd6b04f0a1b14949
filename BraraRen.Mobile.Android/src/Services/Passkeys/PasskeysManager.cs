/*
 * Core-facing passkey service. Each call builds a new Passkeys and returns its task directly. A
 * synchronous exception during setup is logged, reported to Sentry and becomes a null outcome. A
 * fault raised later inside the returned task goes to the awaiting caller instead.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Serilog;
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.Core.Authentication.Passkeys;
using BraraRen.DTO.Auth;
using Sentry;

namespace BraraRen.Mobile.Android.Services.Passkeys
{
	public class PasskeysManager : ServiceBase<PasskeysManager>, IPasskeysManager
	{
		/// <summary>
		/// Each read creates a new Passkeys, so the availability check is repeated rather than
		/// stored.
		/// </summary>
		public bool IsAvailable => new Passkeys().IsAvailable;

		public PasskeysManager([NotNull] Lazy<ILogger> loggerFactory) : base(loggerFactory)
		{
		}

		public Task<GetCredentialOutcome> Assert(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO> credentials, CancellationToken canceller)
		{
			try
			{
				// The catch below sees only exceptions thrown before the task is returned.
				return new Passkeys().Assert(user, origin, challenge, credentials, canceller);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to assert passkey");
				SentrySdk.CaptureException(ex);
				return Task.FromResult<GetCredentialOutcome>(null);
			}
		}

		public Task<GetCredentialOutcome> Create(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO> credentials, CancellationToken canceller)
		{
			try
			{
				return new Passkeys().Create(user, origin, challenge, credentials, canceller);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to create passkey");
				SentrySdk.CaptureException(ex);
				return Task.FromResult<GetCredentialOutcome>(null);
			}
		}
	}
}
