using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace BraraRen.Mobile.Core.Container
{
    /// <summary>
    /// The assemblies the container builder scanned for pages, view models and services, in scan order.
    /// </summary>
    public interface IRuntimeSearchAssemblyCollection : IReadOnlyList<Assembly>
    {
    }

    public class RuntimeSearchAssemblyCollection : ReadOnlyCollection<Assembly>, IRuntimeSearchAssemblyCollection
    {
        private RuntimeSearchAssemblyCollection(IList<Assembly> assemblies) : base(assemblies)
        {
        }

        /// <summary>
        /// Copies the list, so later changes to it are not seen.
        /// </summary>
        public static RuntimeSearchAssemblyCollection ForAssemblies(IEnumerable<Assembly> assemblies) =>
            new(new List<Assembly>(assemblies));
    }
}
