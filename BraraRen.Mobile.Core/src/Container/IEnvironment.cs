namespace BraraRen.Mobile.Core.Container
{
    /// <summary>
    /// Where the app runs, as the container builder reads it (e.g. "Android", "iOS").
    /// </summary>
    public interface IEnvironment
    {
        string RuntimePlatform { get; }
    }
}
