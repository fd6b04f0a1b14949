/*
 * Exposes a view model's media, device, app, dialog and image-resize services to shared code; all
 * are nullable, so callers check each before use.
 */
namespace BraraRen.Mobile.Core.Screens.PhotoScript.Extensions;

using System.Reactive.Disposables;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.ImageResize;
using Xamarin.Essentials.Interfaces;

public interface IPhotoScriptViewModel
{
    IMediaPicker? MediaPicker { get; }

    IDeviceInfo? DeviceInfo { get; }

    IMobileDialogService? DialogService { get; }

    IImageResizeService? ImageResizeService { get; }

    IAppInfo? AppInfo { get; }
}
