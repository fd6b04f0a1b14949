namespace BraraRen.Mobile.Core.Services.Core.ApplicationState;

/// <summary>
/// The platforms the app is built for; the platform project names its own (nameof) as the runtime
/// platform of the environment.
/// </summary>
public enum EssentialPlatform
{
    Android,
    iOS
}
