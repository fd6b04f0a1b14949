/*
 * Implements passkey sign-in and registration on Android through the AndroidX Credential Manager.
 * Assert and Create each record the action and inputs, build a WebAuthn JSON request, and start an
 * asynchronous Credential Manager call with this object as the callback. They return a task that
 * OnResult or OnError completes. A null outcome means the feature is unavailable or the call
 * failed, while a user cancellation gives a NegativeResult outcome. When an assertion finds no
 * stored credential, OnError turns it into a registration with the same inputs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using Android.Runtime;

using AndroidX.Core.Content;
using AndroidX.Credentials;
using AndroidX.Credentials.Exceptions;

using BraraRen.DTO.Auth;
using BraraRen.Mobile.Core.Services.Core.Authentication.Passkeys;

using Xamarin.Essentials;

using CancellationSignal = Android.OS.CancellationSignal;


namespace BraraRen.Mobile.Android.Services.Passkeys;

// https://developer.android.com/identity/sign-in/quickstarts/create-passkeys
public class Passkeys : Java.Lang.Object, IPasskeys, ICredentialManagerCallback
	{
	ICredentialManager _cm;
	/// <summary>
	/// Shared by Assert and Create, so a fallback registration completes the very task that an
	/// Assert call returned.
	/// </summary>
	readonly TaskCompletionSource<GetCredentialOutcome> _tcs = new();
	/// <summary>
	/// Tells OnError which exception type to cast the error to.
	/// </summary>
	PublicKeyCredentialAction _action;
	(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO> credentials, CancellationToken canceller)? _values;

	/// <summary>
	/// Evaluated once at construction: true on Android API level 28 or later.
	/// </summary>
	public bool IsAvailable { get; } = (int)global::Android.OS.Build.VERSION.SdkInt >= 28;

	public Task<GetCredentialOutcome> Assert(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO> credentials, CancellationToken canceller)
		{
		if (!IsAvailable)
			return Task.FromResult<GetCredentialOutcome>(null);

		_action = PublicKeyCredentialAction.Assert;
		_values = (user, origin, challenge, credentials, canceller);

		var signal = new CancellationSignal();
		// Cancelling the token cancels the Android signal passed to Credential Manager.
		canceller.Register(s => (s as CancellationSignal)?.Cancel(), signal);
		var ctx = Platform.CurrentActivity;

		// Created lazily from the activity that is current at the first call, and reused
		// afterwards.
		_cm ??= CredentialManager.Create(ctx);

		// The challenge is sent as unpadded Base64URL: bytes 0xFB 0xFF give "+/8=" in Base64 and
		// "-_8" here.
		var mRequestInfo = new Dictionary<string, object>
			{
				{ "allowCredentials", credentials ?? [] },
				{ "challenge", Convert.ToBase64String(challenge).Replace('/', '_').Replace('+', '-').TrimEnd('=') },
				{ "rpId",  origin },
				{ "userVerification", "required" },
 			};

		var sRequestInfo = System.Text.Json.JsonSerializer.Serialize(mRequestInfo);
		// The callback runs on the activity's main-thread executor.
		_cm.GetCredentialAsync(
			ctx,
			new
				(
					[
						new GetPublicKeyCredentialOption(sRequestInfo)
					],
					null,
					false,
					null!,
					true
			),
			signal,
			ContextCompat.GetMainExecutor(ctx),
			this
		);

		return _tcs.Task;
		}

	public Task<GetCredentialOutcome> Create(
		PublicKeyCredentialUserDTO user,
		string origin,
		byte[] challenge,
		IEnumerable<PublicKeyCredentialDescriptorDTO> credentials,
		CancellationToken canceller
		)
		{
		if (!IsAvailable)
			return Task.FromResult<GetCredentialOutcome>(null);

		_action = PublicKeyCredentialAction.Store;
		_values = (user, origin, challenge, credentials, canceller);

		var signal = new CancellationSignal();
		canceller.Register(s => (s as CancellationSignal)?.Cancel(), signal);
		var ctx = Platform.CurrentActivity;

		_cm ??= CredentialManager.Create(ctx);

		var mRequestInfo = new Dictionary<string, object>
			{
				{ "challenge", Convert.ToBase64String(challenge).Replace('/', '_').Replace('+', '-').TrimEnd('=') },
				{ "excludeCredentials", credentials ?? [] },
				{ "pubKeyCredParams", new[] { new{ type="public-key", alg=-7 }}},
				{ "rp", new { id=origin, name="brararen" }},
				{ "user", user}
 			};
		var sRequestInfo = System.Text.Json.JsonSerializer.Serialize(mRequestInfo);

		_cm.CreateCredentialAsync(
			ctx,
			new CreatePublicKeyCredentialRequest(sRequestInfo, null, true, null),
			signal,
			ContextCompat.GetMainExecutor(ctx),
			this
		);
		return _tcs.Task;
		}

	public void OnError(int errorCode, string errorMessage)
		{
		// This overload reports any failure as a null outcome.
		_tcs.SetResult(null);
		}

	public void OnError(Java.Lang.Object error)
		{
		switch (_action)
			{
			case PublicKeyCredentialAction.Assert:
				var gcError = error.JavaCast<GetCredentialException>();
				switch (gcError.Type)
					{
					// Cancelled or interrupted, in either its get or create form, is reported as a
					// negative result rather than null.
					case var _ when gcError.Type == "android.credentials.CreateCredentialException.TYPE_USER_CANCELED" || gcError.Type == "android.credentials.CreateCredentialException.TYPE_INTERRUPTED" || gcError.Type == "android.credentials.GetCredentialException.TYPE_USER_CANCELED" || gcError.Type == "android.credentials.GetCredentialException.TYPE_INTERRUPTED":
						_tcs.SetResult(new() { Kind = GetCredentialOutcomeKind.NegativeResult });
						break;
					case var _ when gcError.Type == "android.credentials.GetCredentialException.TYPE_NO_CREDENTIAL":
						{
						// No matching passkey, so one is registered with the stored inputs; Create
						// switches _action to Store and returns the same task, so the Assert
						// caller receives the registration outcome.
						if (_values is (var user, var origin, var challenge, var credentials, var canceller))
							Create(user, origin, challenge, credentials, canceller);
						else
							_tcs.SetResult(null);
						break;
						}
					default:
						_tcs.SetResult(null);
						break;
					}

				break;
			case PublicKeyCredentialAction.Store:
				var cError = error.JavaCast<CreateCredentialException>();
				switch (cError.Type)
					{
					case var _ when cError.Type == "android.credentials.CreateCredentialException.TYPE_USER_CANCELED" || cError.Type == "android.credentials.CreateCredentialException.TYPE_INTERRUPTED" || cError.Type == "android.credentials.GetCredentialException.TYPE_USER_CANCELED" || cError.Type == "android.credentials.GetCredentialException.TYPE_INTERRUPTED":
						_tcs.SetResult(new() { Kind = GetCredentialOutcomeKind.NegativeResult });
						break;
					default:
						_tcs.SetResult(null);
						break;
					}

				break;
			default:
				_tcs.SetResult(null);
				break;
			}

		}

	public void OnResult(Java.Lang.Object result)
		{
		switch (result)
			{
			case CreatePublicKeyCredentialResponse credentialResult:
				// RawResponse keeps the JSON from Credential Manager and Response holds it
				// deserialised; assertions below use the same shape.
				_tcs.SetResult(new() { Kind = GetCredentialOutcomeKind.RegisteredPublicCredential, RawResponse = credentialResult.RegistrationResponseJson, Response = System.Text.Json.JsonSerializer.Deserialize<GetPublicKeyCredentialResponseDTO>(credentialResult.RegistrationResponseJson) });
				break;
			case GetCredentialResponse credentialResult when credentialResult.Credential is PublicKeyCredential pk:
				// assert succeeded
				_tcs.SetResult(new() { Kind = GetCredentialOutcomeKind.AssertedCredential, RawResponse = pk.AuthenticationResponseJson, Response = System.Text.Json.JsonSerializer.Deserialize<GetPublicKeyCredentialResponseDTO>(pk.AuthenticationResponseJson) });
				break;
			// Any other response, such as a credential that is not a passkey, completes with null.
			default:
				_tcs.SetResult(null);
				break;
			}
		}
	}
