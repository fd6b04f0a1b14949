namespace BraraRen.Mobile.Core.Container.Markers
{
    /// <summary>
    /// Marks a service meant to live once per container.
    /// </summary>
    public interface ISingleton
    {
    }
}
