namespace BraraRen.Mobile.Core.Services.Core.GoCodeService;

/// <summary>
/// Describes the GO code origin.
/// </summary>
public static class KnownGoCodeOrigin
{
    /// <summary>
    /// The deep link Uri.
    /// </summary>
    public const string Branch = "branch";

    /// <summary>
    /// A direct GO code integration (from QR reader)
    /// </summary>
    public const string Direct = "direct";
}

/// <summary>
/// Describes the GO code kinds known by this app.
/// </summary>
public static class KnownGoCodeKind
{
    /// <summary>
    /// Starts with `C` - shopper-based code.
    /// </summary>
    public const string C = "C";

    /// <summary>
    /// Starts with `X` - marketing communications email QR code.
    /// </summary>
    public const string X = "X";
}

/// <summary>
/// Describes a service which can parse and store GO codes.
///
/// This can be useful to avoid missing one - for example, if a user starts a CGO flow, has
/// the CGO screen and a GO code push is dispatched by the OS, it will not be automatically handled -
/// similarly, if a user is stopped at login as a result of a flow, or session expiry, these deep links
/// may also not be consumed.
///
/// The GO Code Service provides a central location to record that a channel source has delivered a
/// code, and can be used later to recover them.
/// </summary>
public interface IGoCodeService
{
    /// <summary>
    /// Peeks but does not remove a GO code.
    /// </summary>
    /// <returns>The peeked code.</returns>
    GoCode? Peek(string? kind = null);

    /// <summary>
    /// Pushes a GO code to the top of the stack.
    /// </summary>
    /// <param name="code">The code.</param>
    void Push(GoCode code);

    /// <summary>
    /// Removes a code from the stack.
    /// </summary>
    /// <returns>The popped code.</returns>
    GoCode? Take(string? kind = null);

    /// <summary>
    /// Creates a code and pushes it if it parseable.
    /// </summary>
    /// <param name="origin">The origin of the code. Usually KnownGoCodeOrigin.</param>
    /// <param name="value">The string value.</param>
    /// <param name="code">The output code.</param>
    /// <returns>Whether the code is parseable.</returns>
    bool TryPush(string origin, string value, out GoCode? code);
}
