/*
 * An immutable-by-default record of a login's key id, key, secret key, user id and optional token.
 * Record value equality compares all five values. The parameterless constructor leaves every
 * property null. Only Token can change after construction. Deconstruct returns the values in
 * constructor order.
 */
#nullable enable

namespace BraraRen.Mobile.Core.Services.Core.Authentication.Models
{
    public record AuthData
    {
        public AuthData()
        {
        }

        public AuthData(string keyId, string publicKey, string secretKey, string userId, string? token = null)
        {
            KeyId = keyId;
            PublicKey = publicKey;
            SecretKey = secretKey;
            UserId = userId;
            Token = token;
        }

        public string KeyId { get; init; }

        public string PublicKey { get; init; }

        public string SecretKey { get; init; }

        /// <summary>
        /// The only settable property; the others can be assigned only at initialisation.
        /// </summary>
        public string? Token { get; set; }

        public string UserId { get; init; }

        /// <summary>
        /// The out order mirrors the five-argument constructor, so positional deconstruction reads
        /// keyId, publicKey, secretKey, userId, token.
        /// </summary>
        public void Deconstruct(out string keyId, out string publicKey, out string secretKey, out string userId, out string? token)
        {
            keyId = KeyId;
            publicKey = PublicKey;
            secretKey = SecretKey;
            userId = UserId;
            token = Token;
        }
    }
}
