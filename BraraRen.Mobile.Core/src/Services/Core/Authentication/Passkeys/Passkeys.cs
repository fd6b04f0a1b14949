namespace BraraRen.Mobile.Core.Services.Core.Authentication.Passkeys;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Auth;

/// <summary>
/// Obtains support of the underlying native OS for passkeys.
/// </summary>
public interface IPasskeys
{
    /// <summary>
    /// Check this before calling Create or Assert.
    /// </summary>
    bool IsAvailable { get; }

    /// <summary>
    /// Creates a public key credential.
    /// </summary>
    /// <param name="user">The user to create.</param>
    /// <param name="origin">The api origin.</param>
    /// <param name="challenge">The server challenge.</param>
    /// <param name="credentials">A potenial set of already known credentials.</param>
    /// <param name="canceller">A token to cancel execution.</param>
    /// <returns>If successful, the assertion.</returns>
    Task<GetCredentialOutcome> Create(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO>? credentials, CancellationToken canceller);

    /// <summary>
    /// Requests a public key credential assertion.
    /// </summary>
    /// <param name="user">The user to assert.</param>
    /// <param name="origin">The api origin.</param>
    /// <param name="challenge">The server challenge.</param>
    /// <param name="credentials">A potenial set of already known credentials.</param>
    /// <param name="canceller">A token to cancel execution.</param>
    /// <returns>If successful, the assertion.</returns>
    Task<GetCredentialOutcome> Assert(PublicKeyCredentialUserDTO user, string origin, byte[] challenge, IEnumerable<PublicKeyCredentialDescriptorDTO>? credentials, CancellationToken canceller);
}

/// <summary>
/// Describes a native public key action.
/// </summary>
public enum PublicKeyCredentialAction
{
    /// <summary>
    /// Asserts an existing public key credential.
    /// </summary>
    Assert,

    /// <summary>
    /// Creates a new public key credential.
    /// </summary>
    Create,

    Store = Create,
}

/// <summary>
/// Describes a public key credential outcome.
/// </summary>
public enum GetCredentialOutcomeKind
{
    /// <summary>
    /// Unset is zero, so an outcome that was never assigned is distinguishable from Aborted,
    /// Created and Ok.
    /// </summary>
    Unset = 0,
    Aborted,
    Created,
    Ok,

    // The platform's names for the same outcomes.
    NegativeResult = Aborted,
    RegisteredPublicCredential = Created,
    AssertedCredential = Ok,
}
