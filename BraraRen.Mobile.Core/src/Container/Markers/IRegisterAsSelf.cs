namespace BraraRen.Mobile.Core.Container.Markers
{
    /// <summary>
    /// A concrete type carrying this marker is registered by the container builder as itself (transient),
    /// so it can be resolved by its own type.
    /// </summary>
    public interface IRegisterAsSelf
    {
    }
}
