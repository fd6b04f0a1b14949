/*
 * Supplies a 32-byte key that is kept in secure storage and created lazily, the first time Key or
 * KeyAsString is read. If storage holds no key, 32 random bytes come from the cryptographic RNG,
 * are saved under KeyMaterialKey, and are returned. Later reads and later instances reuse the
 * stored bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using BraraRen.Mobile.Core.Extensions;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Services.Core.EncryptionProvider;

public class MobileEncryptionProvider : ServiceBase<MobileEncryptionProvider>, IMobileEncryptionProvider
{
    public const string KeyMaterialKey = "KeyMaterialKey";

    private readonly Lazy<ISecureStorage> _secureStorageFactory;
    protected ISecureStorage SecureStorage => _secureStorageFactory.Value;

    /// <summary>
    /// Assigned in the constructor through SetEncryptionKeyFactory; default! only satisfies
    /// nullable analysis until then.
    /// </summary>
    private Lazy<byte[]> _keyFactory = default!;
    protected byte[] Key => _keyFactory.Value;
    public MobileEncryptionProvider(
        Lazy<ILogger> loggerFactory,
        Lazy<ISecureStorage> secureStorageFactory
    ) : base(loggerFactory)
    {
        _secureStorageFactory = secureStorageFactory;

        SetEncryptionKeyFactory();
    }

    private void SetEncryptionKeyFactory()
    {
        _keyFactory = new Lazy<byte[]>(() =>
        {
            var key = SecureStorage.GetOrDefaultSync<byte[]?>(KeyMaterialKey);

            if (key == null)
            {
                key = new byte[32];

                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(key);

                }

                SecureStorage.SetSync(KeyMaterialKey, key);
            }

            return key;
        });
    }

    /// <summary>
    /// Base64url without padding, so the 32-byte key becomes 43 characters.
    /// </summary>
    public string KeyAsString => Base64UrlEncoder.Encode(Key);
}
