namespace BraraRen.Mobile.Core.Services.Core.EncryptionProvider;


/// <summary>
/// Describes the mobile encryption provider.
/// </summary>
public interface IMobileEncryptionProvider
{
    #region Useful properties

    /// <summary>
    /// Gets the encryption key stored in the provider
    /// </summary>
    /// <value>The encryption key.</value>
    string KeyAsString { get; }
    #endregion
}
