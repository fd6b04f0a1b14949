/*
 * Manages one EC P-256 signing key in AndroidKeyStore under the fixed alias "brararen". Generate
 * creates the pair and returns the encoded public key. GetPublicKey reads that key back from the
 * stored certificate, and Sign makes SHA256withECDSA signatures with the private key. All three
 * log failures, report them to Sentry and return null instead of throwing. GetPublicKey and Sign
 * also return null when no private-key entry exists, so Generate must have run first.
 */
using System;
using Android.Security.Keystore;
using Java.Security;
using Java.Security.Spec;
using JetBrains.Annotations;
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.Core.KeyManager;
using Sentry;

namespace BraraRen.Mobile.Android.Services.KeyManager
{
	public class KeyManager : ServiceBase<KeyManager>, IKeyManager
	{
		public KeyManager([NotNull] Lazy<Serilog.ILogger> loggerFactory) : base(loggerFactory)
		{
		}

		/// <summary>
		/// Creates the EC P-256 signing key under the alias "brararen" and returns only the public
		/// half. The private key stays in AndroidKeyStore.
		/// </summary>
		public byte[] Generate()
		{
			try
			{
				var kpg = KeyPairGenerator.GetInstance(KeyProperties.KeyAlgorithmEc, "AndroidKeyStore");
				kpg.Initialize(new KeyGenParameterSpec.Builder("brararen", KeyStorePurpose.Sign)
					.SetAlgorithmParameterSpec(new ECGenParameterSpec("secp256r1"))
					.SetDigests(KeyProperties.DigestSha256)
					.Build());
				var kp = kpg.GenerateKeyPair();

				return kp.Public.GetEncoded();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to generate key pair");
				SentrySdk.CaptureException(ex);
				return null;
			}
		}

		public byte[] GetPublicKey()
		{
			try
			{
				var keyStore = Java.Security.KeyStore.GetInstance("AndroidKeyStore");
				// AndroidKeyStore must be loaded before use and takes no input stream, hence
				// Load(null).
				keyStore.Load(null);
				var entry = keyStore.GetEntry("brararen", null);
				if (entry is not Java.Security.KeyStore.PrivateKeyEntry)
				{
					return null;
				}

				// The keystore creates a certificate along with the pair. GetEncoded returns its
				// public key in X.509 SubjectPublicKeyInfo form, the same form Generate returns.
				var publicKey = keyStore.GetCertificate("brararen").PublicKey;
				return publicKey.GetEncoded();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to get public key");
				SentrySdk.CaptureException(ex);
				return null;
			}
		}

		public byte[] Sign(byte[] buffer)
		{
			try
			{
				var keyStore = Java.Security.KeyStore.GetInstance("AndroidKeyStore");
				keyStore.Load(null);
				var entry = keyStore.GetEntry("brararen", null);
				if (entry is not Java.Security.KeyStore.PrivateKeyEntry privateKeyEntry)
				{
					return null;
				}

				// The signature hashes the buffer with SHA-256 itself, matching the digest allowed
				// at generation. The output is a DER-encoded ECDSA signature.
				var signInstance = Signature.GetInstance("SHA256withECDSA");
				signInstance.InitSign(privateKeyEntry.PrivateKey);

				signInstance.Update(buffer);
				return signInstance.Sign();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to get sign data");
				SentrySdk.CaptureException(ex);
				return null;
			}
		}
	}
}
