namespace BraraRen.Mobile.Core.Services.Core.Authentication.Passkeys;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Auth;

/// <summary>
/// The app's passkey service, implemented by the platform project over <see cref="IPasskeys"/>.
/// A null outcome means no credential was obtained.
/// </summary>
public interface IPasskeysManager
{
    bool IsAvailable { get; }

    Task<GetCredentialOutcome> Create(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO>? credentials, CancellationToken canceller = default);

    Task<GetCredentialOutcome> Assert(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO>? credentials, CancellationToken canceller = default);
}
