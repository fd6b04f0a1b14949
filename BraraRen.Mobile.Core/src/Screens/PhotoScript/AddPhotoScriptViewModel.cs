/*
 * Drives the take-photo screen. TakePhotoCommand captures a photo through the TryTakePhoto
 * extension, uploads it with OrderService, then goes back with a request for the MyOrderPage tab.
 * IsExecuting mirrors that command, and PopImpl uses it to refuse leaving during an upload.
 * SetPhotoParameters lets development builds change the static Quality and MaxDimension values on
 * PhotoScriptViewModelExtensions. Services are injected as Lazy, so each one is resolved only when
 * its property is first read.
 */
using System;
using System.Reactive;
using BraraRen.Mobile.Core.Extensions;
using Prism.Navigation;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Landing;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using AiForms.Dialogs;
using Essential.Interfaces.Connectivity;
using NodaTime;
using Xamarin.Essentials.Interfaces;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.AppModel;
using BraraRen.Mobile.Core.Screens.PhotoScript.Extensions;
using ReactiveUI;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.DTO;
using BraraRen.Mobile.Core.Screens.PhotoScript.Models;
using BraraRen.Mobile.Core.Services.ImageResize;
using BraraRen.Mobile.Core.Services.Navigation;
using BraraRen.Mobile.Core.Services.Order;
using SkiaSharp;
using Serilog;
using Xamarin.Essentials.Implementation;

namespace BraraRen.Mobile.Core.Screens.PhotoScript
{
    public class AddPhotoScriptViewModel : ViewModelBase, IPhotoScriptViewModel
    {
        private readonly Lazy<IMediaPicker> _mediaPicker;
        public IMediaPicker MediaPicker => _mediaPicker.Value;

        private readonly Lazy<IDeviceInfo> _deviceInfo;
        public IDeviceInfo DeviceInfo => _deviceInfo.Value;

        private readonly Lazy<IMobileDialogService> _dialogService;
        public IMobileDialogService DialogService => _dialogService.Value;

        private readonly Lazy<IOrderService> _orderService;
        public IOrderService OrderService => _orderService.Value;
        
        private readonly Lazy<IImageResizeService> _imageResizeService;
        public IImageResizeService ImageResizeService => _imageResizeService.Value;
        
        private readonly Lazy<IAppInfo> _appInfo;
        public IAppInfo AppInfo => _appInfo.Value;


        private bool _isExecuting;
        public bool IsExecuting { get => _isExecuting; set => RaiseAndSetIfChanged(ref _isExecuting, value); }
        
        public ReactiveCommand<Unit, Unit> TakePhotoCommand { get; set; }

        public AddPhotoScriptViewModel(Lazy<Serilog.ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMediaPicker> mediaPicker, Lazy<IDeviceInfo> deviceInfo, Lazy<IMobileDialogService> dialogService,
            Lazy<IOrderService> orderService, Lazy<IImageResizeService> imageResizeService, Lazy<IAppInfo> appInfo)
            : base(loggerFactory, navigationServiceFactory)
        {
            _mediaPicker = mediaPicker;
            _deviceInfo = deviceInfo;
            _dialogService = dialogService;
            _orderService = orderService;
            _imageResizeService = imageResizeService;
            _appInfo = appInfo;

            TakePhotoCommand = CreateCommand(TakePhoto, null);
            // Copies the command's running state into IsExecuting, which PopImpl checks. Without
            // this binding the page could be left during an upload.
            TakePhotoCommand.IsExecuting.BindTo(this, x => x.IsExecuting);
        }

        private async Task TakePhoto(CancellationToken arg)
        {
            var defaultTiming = new PhotoScriptTiming();

            // A null result means there is no photo to upload, so the command ends without calling
            // the order service or navigating.
            var streamOrNull = await this.TryTakePhoto(defaultTiming);
            // timing is the same object as defaultTiming, so anything TryTakePhoto recorded on it
            // carries into the upload request.
            var timing = defaultTiming;
            if (streamOrNull == null)
            {
                return;
            }

            try
            {
                await OrderService.AddPhotoScriptToOrder(new AddPhotoScriptToOrderRequest(streamOrNull, timing));
                
                timing.FinaliseAndLogIfDevelopmentBuild();

                Loading.Instance.Hide();
                // Goes back and passes a TabNavigationRequest for MyOrderPage in the navigation
                // parameters.
                await NavigationService.GoBackAsync(new NavigationParameters()
                {
                    { "TabNavigationRequest", new TabNavigationRequest("MyOrderPage") }
                }, true, true);
            }
            finally
            {
                // Hiding the loading overlay again in finally dismisses it even when the upload or
                // the navigation throws. The exception still propagates out of TakePhoto.
                Loading.Instance.Hide();
            }
        }

        protected override Task PopImpl()
        {
            // While the upload command is running, back navigation is refused with a toast, and
            // returning a completed task makes the request a no-op.
            if (IsExecuting)
            {
                TryShowToast("We're still uploading your paper script. Please wait..");
                return Task.CompletedTask;
            }
            
            return base.PopImpl();
        }

        public async Task SetPhotoParameters()
        {
            // Only development builds may tune the photo settings; in release builds the tap does
            // nothing.
            if (!App.IsDevelopmentBuild)
            {
                return;
            }    

            var currQuality = PhotoScriptViewModelExtensions.Quality;
            var currMaxDimension = PhotoScriptViewModelExtensions.MaxDimension;
            // Both prompts are shown before either answer is checked, and each is prefilled with
            // the current value.
            var newQuality = await DialogService.DisplayNativePromptAsync("Set quality", 
                "Enter a quality value between 1 and 100", 
                currQuality.ToString(), keyboardType: Prism.AppModel.KeyboardType.Numeric);

            var newMaxDimension = await DialogService.DisplayNativePromptAsync("Set max dimension", 
                "Enter a max dimension value", 
                currMaxDimension.ToString(), keyboardType: Prism.AppModel.KeyboardType.Numeric);

            // Quality is kept only for an integer from 1 to 100. For example, "85" is stored,
            // while "0", "150", "abc", or an empty or null answer leave the old value.
            if (!string.IsNullOrEmpty(newQuality) && int.TryParse(newQuality, out var parsedQuality) && parsedQuality > 0
                && parsedQuality <= 100)
            {
                PhotoScriptViewModelExtensions.Quality = parsedQuality;  
            }

            // Max dimension has no upper bound and accepts any positive integer. Both values are
            // static, so a change is shared beyond this view model instance.
            if (!string.IsNullOrEmpty(newMaxDimension) && int.TryParse(newMaxDimension, out var parsedMaxDimension) && parsedMaxDimension > 0)
            {
                PhotoScriptViewModelExtensions.MaxDimension = parsedMaxDimension;
            }
            
            $"Quality: {PhotoScriptViewModelExtensions.Quality}\r\nMax dimension: {PhotoScriptViewModelExtensions.MaxDimension}".TryShowToast();
        }
    }
}
