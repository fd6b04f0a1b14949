/*
 * Provides a Prism platform initializer that registers nothing, resets Prism's located container
 * on construction and keeps the given DryIoc container.
 */
using DryIoc;
using Prism;
using Prism.Ioc;

namespace BraraRen.Mobile.Core.Startup
{
    public class EmptyPlatformInitialiser : IPlatformInitializer
    {
        public IContainer Container;

        public EmptyPlatformInitialiser(IContainer container)
        {
            ContainerLocator.ResetContainer();
            Container = container;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        { }
    }
}
