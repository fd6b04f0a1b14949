/*
 * Supplies the Security menu, which has one "DEVICE OPTIONS" section holding a Change PIN item and
 * a biometric unlock toggle, and tracks the biometric setting through the pin service.
 * ObservableProperty generates the FaceId, LocationServices and MenuItems properties from their
 * fields. RelayCommand generates ToggleBiometricCommand, which the toggle item runs. The menu is
 * built once in the constructor, while FaceId is read in InitializeAsync and again after each
 * toggle. When navigation brings SuccessfulAuthentication set to true, the view model goes on to
 * ChangePinPage.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Essentials.Interfaces;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Screens.PIN;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Pin;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.More.Security
{
    public partial class MySecurityViewModel : ObservableViewModelBase
    {
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<IPinService> _pinServiceFactory;
        private readonly Lazy<IAppInfo> _appInfo;

        [ObservableProperty]
        private bool _faceId;
        [ObservableProperty]
        private bool _locationServices;
        [ObservableProperty] private List<MenuSectionModel> _menuItems = new();

        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        protected IPinService PinService => _pinServiceFactory.Value;
        public IAppInfo AppInfo => _appInfo.Value;

        public MySecurityViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, 
            Lazy<IMobileDialogService> mobileDialogService, Lazy<IPinService> pinServiceFactory, Lazy<IAppInfo> appInfo) : 
            base(loggerFactory, navigationServiceFactory)
        {
            _pinServiceFactory = pinServiceFactory;
            _appInfo = appInfo;
            _mobileDialogService = mobileDialogService;

            // Writing the backing field skips the generated setter and its change notification;
            // this class never replaces the list later.
            _menuItems = GetAllMenuItems();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Only the second item of the unlock info, the face-unlock flag, is used here.
            var (_, unlockWithFace) = PinService.GetUnlockInfo();
            FaceId = unlockWithFace;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only an explicit true continues; a missing, null or false value leaves the user on
            // this page.
            if (parameters.TryGetValue("SuccessfulAuthentication", out bool? authSuccess) && authSuccess == true)
            {
                await NavigationService.NavigateAsync("ChangePinPage");
            }
        }
        
        /// <summary>
        /// Keeps the stored PIN and inverts only the biometric flag, then reads the flag back from
        /// the service rather than assuming the write took. Example: with the flag true,
        /// SetPin(pin, false) runs and FaceId becomes whatever the service now reports.
        /// </summary>
        [RelayCommand]
        public void ToggleBiometric()
        {
            var (pin, hasFace) = PinService.GetUnlockInfo();
            PinService.SetPin(pin, !hasFace);
            FaceId = PinService.GetUnlockInfo().Item2;
        }

        #region Support

        public ICommand NavigateToCommand(string path)
        {
            // Each call builds a new command that captures path; the local factory is invoked at
            // once.
            ICommand Factory() =>
                CreateCommand(_ => NavigationService.NavigateAsync(path));
            return Factory();
        }
        
        public ICommand NavigateToCommand(string path, bool modal, NavigationParameters parameters)
        {
            ICommand Factory() =>
                CreateCommand(_ => NavigationService.NavigateAsync(path, parameters, modal));
            return Factory();
        }

        public ICommand ShowAppSettingsCommand()
        {
            // Work contains no await and runs synchronously; it exists to match the task-returning
            // shape CreateCommand takes.
            async Task Work(CancellationToken _)
            {
                AppInfo.ShowSettingsUI();
            }

            return CreateCommand(Work);
        }

        #endregion
        
        private List<MenuSectionModel> GetAllMenuItems()
        {
            List<MenuSectionModel> result = new List<MenuSectionModel>();
                
            result.Add(new MenuSectionModel(
                "DEVICE OPTIONS", 
                new MenuItemModel[]
                {
                    new NavigationMenuItemModel()
                    {
                        // Opens EnterPinPage modally with the ChangePin context; a later return
                        // with SuccessfulAuthentication is handled in OnNavigatedTo.
                        Title = "Change PIN",
                        Icon = "fingerprint",
                        Command = NavigateToCommand("EnterPinPage", true, new NavigationParameters() {{"EnterPinContext", EnterPinContext.ChangePin}})
                },
                    new ToggleMenuItemViewModel
                    {
                        Title = "Unlock with Face ID or Touch ID (if available)",
                        Icon = "portrait",
                        BindTo = nameof(FaceId),
                        AncestorType = GetType(),
                        Command = ToggleBiometricCommand
                    }
                }));

            return result;
        }
    }
}
