namespace BraraRen.Mobile.Core.Services.Core.KeyManager;

/// <summary>
/// Describes a key manager service which handles key management,
/// key rotation, and JWT signing.
/// </summary>
public interface IKeyManager
{
    /// <summary>
    /// Generates a private key, optionally stores it and returns a corresponding public key.
    /// </summary>
    /// <returns>The newly generated private key's public pair.</returns>
    byte[] Generate();

    /// <summary>
    /// Attempts to retrieve a preset key.
    /// </summary>
    /// <returns>The currently held public key.</returns>
    byte[] GetPublicKey();

    /// <summary>
    /// Signs a buffer using a key set.
    /// </summary>
    /// <param name="buffer">The underlying buffer to sign.</param>
    /// <returns>The signature.</returns>
    byte[] Sign(byte[] buffer);
}
