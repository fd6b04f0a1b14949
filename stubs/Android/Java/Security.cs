// Stand-in for java.security as backed by Android's "AndroidKeyStore" provider: EC key pairs made by
// KeyPairGenerator are kept in the key store under their alias (files under the device's data folder,
// so a second start finds them), KeyStore reads them back, and Signature signs with them
// (SHA256withECDSA, DER-encoded, as Android returns it). The keys are .NET ECDsa keys.
using System;
using System.IO;
using System.Security.Cryptography;
using Android.Security.Keystore;
using Java.Security.Spec;
using Xamarin.Essentials.Implementation;

namespace Java.Security
{
    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException(string message) : base(message)
        {
        }
    }

    public interface IKey : Android.Runtime.IJavaObject
    {
        string Algorithm { get; }
        string Format { get; }
        byte[] GetEncoded();
    }

    public interface IPublicKey : IKey
    {
    }

    public interface IPrivateKey : IKey
    {
    }

    public interface IProtectionParameter
    {
    }

    /// <summary>An EC key of the key store: the public half encodes as X.509 SubjectPublicKeyInfo.</summary>
    internal sealed class EcKey : Java.Lang.Object, IPublicKey, IPrivateKey
    {
        public EcKey(ECDsa ecdsa, bool isPrivate)
        {
            Ecdsa = ecdsa;
            IsPrivate = isPrivate;
        }

        public ECDsa Ecdsa { get; }
        public bool IsPrivate { get; }
        public string Algorithm => "EC";
        public string Format => IsPrivate ? null : "X.509";

        /// <summary>Key store private keys never leave the store: they have no encoding.</summary>
        public byte[] GetEncoded() => IsPrivate ? null : Ecdsa.ExportSubjectPublicKeyInfo();
    }

    public sealed class KeyPair : Java.Lang.Object
    {
        public KeyPair(IPublicKey publicKey, IPrivateKey privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public IPublicKey Public { get; }
        public IPrivateKey Private { get; }
    }

    public sealed class KeyPairGenerator : Java.Lang.Object
    {
        private KeyGenParameterSpec _spec;

        private KeyPairGenerator()
        {
        }

        public static KeyPairGenerator GetInstance(string algorithm, string provider)
        {
            KeyStore.CheckProvider(provider);
            // Only EC pairs are made here; Android's key store also makes RSA key pairs, which
            // this stub rejects.
            if (algorithm != KeyProperties.KeyAlgorithmEc)
                throw new GeneralSecurityException($"{algorithm} KeyPairGenerator not available");
            return new KeyPairGenerator();
        }

        public void Initialize(IAlgorithmParameterSpec spec) =>
            _spec = spec as KeyGenParameterSpec ?? throw new GeneralSecurityException("Unsupported params: " + spec?.GetType().Name);

        /// <summary>Makes the key pair and stores it under the spec's alias, replacing any key there.</summary>
        public KeyPair GenerateKeyPair()
        {
            if (_spec == null) throw new InvalidOperationException("Not initialized");
            var curve = (_spec.AlgorithmParameterSpec as ECGenParameterSpec)?.Name ?? "secp256r1";
            var ecdsa = ECDsa.Create(curve switch
            {
                "secp256r1" or "prime256v1" or "P-256" => ECCurve.NamedCurves.nistP256,
                "secp384r1" or "P-384" => ECCurve.NamedCurves.nistP384,
                "secp521r1" or "P-521" => ECCurve.NamedCurves.nistP521,
                _ => throw new GeneralSecurityException("Unsupported curve: " + curve),
            });
            // Only the spec's alias and curve are used: its purposes, digests and
            // user-authentication settings are neither kept nor enforced, whereas Android's key
            // store refuses any use the key was not authorized for.
            KeyStore.Save(_spec.KeystoreAlias, ecdsa);
            return new KeyPair(new EcKey(ecdsa, false), new EcKey(ecdsa, true));
        }
    }

    public sealed class KeyStore : Java.Lang.Object
    {
        internal const string AndroidKeyStore = "AndroidKeyStore";

        private bool _loaded;

        private KeyStore()
        {
        }

        public interface IEntry
        {
        }

        public interface ILoadStoreParameter
        {
        }

        public sealed class PrivateKeyEntry : Java.Lang.Object, IEntry
        {
            internal PrivateKeyEntry(IPrivateKey privateKey, Cert.Certificate certificate)
            {
                PrivateKey = privateKey;
                Certificate = certificate;
            }

            public IPrivateKey PrivateKey { get; }
            public Cert.Certificate Certificate { get; }
        }

        public static KeyStore GetInstance(string type)
        {
            CheckProvider(type);
            return new KeyStore();
        }

        public void Load(ILoadStoreParameter param) => _loaded = true;

        /// <summary>The entry under the alias, or null when the store holds none.</summary>
        public IEntry GetEntry(string alias, IProtectionParameter protParam)
        {
            var ecdsa = Read(alias);
            return ecdsa == null ? null : new PrivateKeyEntry(new EcKey(ecdsa, true), new Cert.Certificate(new EcKey(ecdsa, false)));
        }

        public Cert.Certificate GetCertificate(string alias)
        {
            var ecdsa = Read(alias);
            return ecdsa == null ? null : new Cert.Certificate(new EcKey(ecdsa, false));
        }

        private ECDsa Read(string alias)
        {
            if (!_loaded) throw new GeneralSecurityException("Uninitialized keystore");
            var file = FileOf(alias);
            if (!File.Exists(file)) return null;
            var ecdsa = ECDsa.Create();
            ecdsa.ImportPkcs8PrivateKey(File.ReadAllBytes(file), out _);
            return ecdsa;
        }

        internal static void Save(string alias, ECDsa ecdsa) => File.WriteAllBytes(FileOf(alias), ecdsa.ExportPkcs8PrivateKey());

        internal static void CheckProvider(string provider)
        {
            if (provider != AndroidKeyStore) throw new GeneralSecurityException($"{provider} not found");
        }

        private static string FileOf(string alias)
        {
            var folder = Path.Combine(DeviceHost.DataFolder, "keystore");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Uri.EscapeDataString(alias) + ".p8");
        }
    }

    public sealed class Signature : Java.Lang.Object
    {
        private readonly MemoryStream _data = new();
        private EcKey _key;

        private Signature()
        {
        }

        /// <summary>
        /// Only SHA256withECDSA is offered here; Android also offers other signature algorithms,
        /// which this stub rejects.
        /// </summary>
        public static Signature GetInstance(string algorithm) => algorithm == "SHA256withECDSA"
            ? new Signature()
            : throw new GeneralSecurityException($"{algorithm} Signature not available");

        public void InitSign(IPrivateKey privateKey)
        {
            _key = privateKey as EcKey ?? throw new GeneralSecurityException("Unsupported key");
            _data.SetLength(0);
        }

        public void Update(byte[] data) => _data.Write(data, 0, data.Length);

        public byte[] Sign()
        {
            if (_key == null) throw new GeneralSecurityException("object not initialized for signing");
            var signature = _key.Ecdsa.SignData(_data.ToArray(), HashAlgorithmName.SHA256, DSASignatureFormat.Rfc3279DerSequence);
            _data.SetLength(0);
            return signature;
        }
    }
}

namespace Java.Security.Cert
{
    /// <summary>
    /// This certificate only carries the public key, whereas Android's key store returns an encoded
    /// X.509 certificate for the key.
    /// </summary>
    public class Certificate : Java.Lang.Object
    {
        internal Certificate(IPublicKey publicKey) => PublicKey = publicKey;

        public IPublicKey PublicKey { get; }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec
    {
    }

    public class ECGenParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        public ECGenParameterSpec(string stdName) => Name = stdName;

        public string Name { get; }
    }
}
