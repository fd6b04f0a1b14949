namespace BraraRen.Mobile.Core.Services
{
    /// <summary>
    /// Marks the contract of an app service.
    /// </summary>
    public interface IService
    {
    }
}
