namespace BraraRen.DTO.Navigation;

/// <summary>
/// Keys for NavigationParameters; sender and receiver must use the same strings, so values must not
/// change.
/// </summary>
public class KnownNavParameters
{
    public const string OnCompletedAction = "OnCompletedAction";
    public const string ConfigureViewModel = "ConfigureViewModel";
    public const string ResolveView = "ResolveView";
    public const string HeaderRequest = "HeaderRequest";
    public const string Dependant = "Dependant";
    public const string RemoveDependant = "RemoveDependant";
    public const string Address = "Address";
    public const string RemoveAddress = "RemoveAddress";
    public const string Payment = "Payment";
    public const string RemovePayment = "RemovePayment";
    public const string SuccessfulAuthentication = "SuccessfulAuthentication";

    /// <summary>
    /// Use to navigate to an additional view once completed
    /// </summary>
    public const string ThenNavigateTo = "ThenNavigateTo";
    /// <summary>
    /// Use to launch an external URL once completed (no return to app)
    /// </summary>
    public const string ThenLaunchUrl = "ThenLaunchUrl";

    /// <summary>
    /// Health program keys used when a navigation targets a specific program instance or mode.
    /// </summary>
    public const string NavigateToHealthProgramInstanceId = "NavigateToHealthProgramInstanceId";
    public const string InstanceId = "InstanceId";
    public const string HealthProgramMode = "HealthProgramMode";
}
