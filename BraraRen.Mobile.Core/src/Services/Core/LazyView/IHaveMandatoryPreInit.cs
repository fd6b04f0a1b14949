namespace BraraRen.Mobile.Core.Services.Core.LazyView
{
    using System.Threading.Tasks;

    /// <summary>
    /// Describes a service that has a mandatory pre-initialisation step.
    /// </summary>
    /// <remarks>These methods are explicitly modeled for a `LazyView`, so this is best for "root-level" items,
    /// say like a page or a component, since the full pre-init cast must occur before instantiation.
    ///
    /// A false result should not break the view (the init method should bail out and dependents should use reasonable defaults) in most cases.</remarks>
    public interface IHaveMandatoryPreInit
    {
        /// <summary>
        /// Performs any pre-init thats required.
        /// </summary>
        Task<bool> PreInit();
    }
}
