// Stand-in for Prism.Forms' application base (Prism.PrismApplicationBase, Prism.DryIoc's
// PrismApplication) and the app-model types around it (Prism.AppModel, Prism.Common's
// application provider): start-up order, sleep/resume callbacks, and the back button on modal
// pages.
using System;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Registrations a platform project adds to the container.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    /// <summary>
    /// The constructor initialises, in order: CreateContainerExtension (made ContainerLocator's
    /// container), RegisterRequiredTypes, the platform initializer's RegisterTypes, RegisterTypes,
    /// then resolves the navigation service registered under "PageNavigationService" and calls
    /// OnInitialized.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        public const string NavigationServiceName = "PageNavigationService";

        IContainerExtension _containerExtension;

        public new static PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container => _containerExtension;

        public IPlatformInitializer PlatformInitializer { get; }

        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase() : this(null)
        {
        }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            ModalPopped += OnModalPoppedByDevice;
            PlatformInitializer = platformInitializer;
            Initialize();
            OnInitialized();
        }

        protected virtual void Initialize()
        {
            ContainerLocator.SetContainerExtension(CreateContainerExtension);
            _containerExtension = ContainerLocator.Current
                ?? throw new InvalidOperationException("CreateContainerExtension returned no container");

            RegisterRequiredTypes(_containerExtension);
            PlatformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();

            NavigationService = (INavigationService)_containerExtension.Resolve(typeof(INavigationService), NavigationServiceName);
        }

        protected abstract IContainerExtension CreateContainerExtension();

        /// <summary>Prism's own services; the app registers them in its container itself.</summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        /// <summary>IApplicationLifecycleAware.OnSleep on the page on screen and its view model.</summary>
        protected override void OnSleep()
        {
            base.OnSleep();
            PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(MainPage), aware => aware.OnSleep());
        }

        protected override void OnResume()
        {
            base.OnResume();
            PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(MainPage), aware => aware.OnResume());
        }

        /// <summary>
        /// A modal page closed by the device (the back button), not by the navigation service:
        /// its page is navigated from, the page now on screen navigated to, and the modal page
        /// destroyed.
        /// </summary>
        void OnModalPoppedByDevice(object sender, ModalPoppedEventArgs e)
        {
            if (PageNavigationService.NavigationSource != PageNavigationSource.Device || e.Modal is Services.Dialogs.DialogHostPage) return;

            var parameters = new NavigationParameters().WithNavigationMode(NavigationMode.Back);
            PageUtilities.OnNavigatedFrom(PageUtilities.GetDisplayedPage(e.Modal), parameters);
            PageUtilities.OnNavigatedTo(PageUtilities.GetCurrentPage(MainPage), parameters);
            PageUtilities.DestroyPage(e.Modal);
        }
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer platformInitializer = null) : base(platformInitializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension(new global::DryIoc.Container());
    }
}

namespace Prism.Common
{
    /// <summary>The application's main page.</summary>
    public interface IApplicationProvider
    {
        Page MainPage { get; set; }
    }

    public class ApplicationProvider : IApplicationProvider
    {
        public Page MainPage
        {
            get => Application.Current?.MainPage;
            set => Application.Current.MainPage = value;
        }
    }
}

namespace Prism.AppModel
{
    /// <summary>Called on the page on screen and its view model when the app goes to sleep or resumes.</summary>
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }

    public enum KeyboardType
    {
        Default,
        Chat,
        Email,
        Numeric,
        Plain,
        Telephone,
        Text,
        Url,
    }

    public interface IKeyboardMapper
    {
        Keyboard Map(KeyboardType keyboardType);
    }

    public class KeyboardMapper : IKeyboardMapper
    {
        public Keyboard Map(KeyboardType keyboardType) => keyboardType switch
        {
            KeyboardType.Chat => Keyboard.Chat,
            KeyboardType.Email => Keyboard.Email,
            KeyboardType.Numeric => Keyboard.Numeric,
            KeyboardType.Plain => Keyboard.Plain,
            KeyboardType.Telephone => Keyboard.Telephone,
            KeyboardType.Text => Keyboard.Text,
            KeyboardType.Url => Keyboard.Url,
            _ => Keyboard.Default,
        };
    }

    /// <summary>Registered but never used.</summary>
    public interface IApplicationStore
    {
    }

    public class ApplicationStore : IApplicationStore
    {
    }
}
