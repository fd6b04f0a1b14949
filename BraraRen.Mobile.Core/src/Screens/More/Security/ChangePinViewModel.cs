/*
 * Drives the change-PIN flow. It creates a SetPinViewModel that holds and validates the entered
 * PIN, and exposes SetPin as the generated SetPinCommand that the page's button runs. SetPin
 * validates the PIN, stores it through the PIN service while keeping the current biometric
 * setting, shows a success alert and then navigates back. Services are held as Lazy and resolved
 * on first property access.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Pin;

namespace BraraRen.Mobile.Core.Screens.More.Security;

public partial class ChangePinViewModel : ObservableViewModelBase
{
    public SetPinViewModel SetPinViewModel { get; set; }

    readonly Lazy<IPinService> _pinService;
    readonly Lazy<IMobileDialogService> _mobileDialogService;

    public IPinService PinService
    {
        get { return _pinService.Value; }
    }

    public IMobileDialogService MobileDialogService
    {
        get { return _mobileDialogService.Value; }
    }

    public ChangePinViewModel(
        Lazy<Serilog.ILogger> loggerFactory,
        Lazy<Prism.Navigation.INavigationService> navigationServiceFactory,
        Func<SetPinViewModel> setPinViewModelFactory,
        Lazy<IPinService> pinService,
        Lazy<IMobileDialogService> mobileDialogService)
        : base(loggerFactory, navigationServiceFactory)
    {
        _pinService = pinService;
        _mobileDialogService = mobileDialogService;

        SetPinViewModel = setPinViewModelFactory.Invoke();
        // Automatic setting is turned off, so the PIN is stored only through SetPin below.
        SetPinViewModel.AutomaticallySetPinWhenValid = false;
        SetPinViewModel.HideBiometricInfo = true;
    }

    [RelayCommand]
    public async Task SetPin()
    {
        var pin = SetPinViewModel.PIN;

        // An invalid PIN ends the command early, with no save, no alert and no navigation.
        if (!SetPinViewModel.ValidatePin(pin))
        {
            return;
        }


        // Item2 of the current unlock info is passed back as the biometric flag, so changing the
        // PIN leaves the user's biometric lock choice as it was.
        var isBiometricLockEnabled = PinService.GetUnlockInfo().Item2;

        await PinService.SetPin(pin, isBiometricLockEnabled);


        // The alert is awaited before GoBackAsync, so the page stays in place until the user
        // dismisses it.
        await MobileDialogService.DisplayNativeAlertAsync("Success", "Your PIN has been updated", "Ok");

        await NavigationService.GoBackAsync();
    }


}
