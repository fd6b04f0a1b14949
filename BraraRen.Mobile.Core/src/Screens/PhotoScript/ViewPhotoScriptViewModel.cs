/*
 * Backs the screen that shows one paper script already in the current order and lets the user
 * retake or delete it. InitializeAsync reads the item id from the navigation parameters and looks
 * it up in OrderService.CurrentOrder; if nothing matches, the user is alerted and sent back.
 * Retake uses the photo extensions to capture and compress a new image, sends it with the item's
 * existing image identifier, and then re-reads the item. Services are injected as Lazy values and
 * resolved on first use through the public properties the extensions read through
 * IPhotoScriptViewModel.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.PhotoScript.Extensions;
using BraraRen.Mobile.Core.Screens.PhotoScript.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.ImageResize;
using BraraRen.Mobile.Core.Services.Order;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.PhotoScript
{
    public class ViewPhotoScriptViewModel : ViewModelBase, IPhotoScriptViewModel
    {
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IMobileDialogService> _dialogService;
        private readonly Lazy<IMediaPicker> _mediaPicker;
        private readonly Lazy<IDeviceInfo> _deviceInfo;
        private readonly Lazy<IImageResizeService> _imageResizeService;
        private readonly Lazy<IAppInfo> _appInfo;

        /// <summary>
        /// Qualified identifier of the item on display, kept so SetOrderItem can find the item
        /// again after the order changes.
        /// </summary>
        private string _orderItemId;

        private PhotoScriptOrderItem _orderItem;

        public IOrderService OrderService => _orderService.Value;
        public IMobileDialogService DialogService => _dialogService.Value;
        public IMediaPicker MediaPicker => _mediaPicker.Value;
        public IDeviceInfo DeviceInfo => _deviceInfo.Value;
        public IImageResizeService ImageResizeService => _imageResizeService.Value;
        public IAppInfo AppInfo => _appInfo.Value;

        public PhotoScriptOrderItem OrderItem
        {
            get => _orderItem;
            // Change notification fires only when the reference differs, so a re-lookup that
            // returns a new item instance refreshes the bindings.
            set => RaiseAndSetIfChanged(ref _orderItem, value);
        }

        public ReactiveCommand<Unit, Unit> DeleteCommand { get; }
        public ReactiveCommand<Unit, Unit> RetakeCommand { get; }

        public ViewPhotoScriptViewModel(Lazy<ILogger> loggerFactory,
                                        Lazy<INavigationService> navigationServiceFactory,
                                        Lazy<IOrderService> orderService,
                                        Lazy<IMobileDialogService> dialogService,
                                        Lazy<IMediaPicker> mediaPicker,
                                        Lazy<IDeviceInfo> deviceInfo, 
                                        Lazy<IImageResizeService> imageResizeService, 
                                        Lazy<IAppInfo> appInfo) 
            : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            _dialogService = dialogService;
            _mediaPicker = mediaPicker;
            _deviceInfo = deviceInfo;
            _imageResizeService = imageResizeService;
            _appInfo = appInfo;

            DeleteCommand = CreateCommand(Delete);
            RetakeCommand = CreateCommand(Retake);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Expects a string under "OrderItemId" that matches an item's GetQualifiedIdentifier
            // value.
            _orderItemId = parameters.GetValue<string>("OrderItemId");
            SetOrderItem();

            if (OrderItem == null)
            {
                await DialogService.DisplayNativeAlertAsync("Error", "Unable to access this paper script. You may need to remove it.", "Ok");
                await NavigationService.GoBackAsync();
            }
        }

        private async Task Retake(CancellationToken arg)
        {
            try
            {
                var timing = new PhotoScriptTiming();
                // Null means no file came back or an error was already handled and alerted inside
                // TryTakePhoto, so nothing is sent.
                var stream = await this.TryTakePhoto(timing);
                if (stream == null)
                {
                    return;
                }

                await OrderService.AddPhotoScriptToOrder(new AddPhotoScriptToOrderRequest(stream, timing, OrderItem.ImageIdentifier));
                // Finalised only after the order service call completes, so the upload falls
                // inside TotalDuration.
                timing.FinaliseAndLogIfDevelopmentBuild();
                // Re-reads the item from the current order so OrderItem reflects the state after
                // the upload.
                SetOrderItem();
            }
            finally
            {
                // TryTakePhoto shows a loading overlay and leaves it up on success, so it is
                // hidden here on every exit path, including a null stream or a thrown error.
                AiForms.Dialogs.Loading.Instance.Hide();
            }
        }

        private async Task Delete(CancellationToken arg)
        {
            // Nothing is removed unless the user accepts this prompt.
            var isConfirmed = await DialogService.DisplayNativeAlertAsync(
                            title: "Delete",
                            message: "Are you sure you want to delete this paper script?",
                            acceptButton: "Yes",
                            cancelButton: "No");

            if (!isConfirmed)
            {
                return;
            }

            // The item is removed through ToggleMedicationInOrder with false, and only after that
            // call completes is the screen closed.
            await OrderService.ToggleMedicationInOrder(OrderItem, false);
            await NavigationService.GoBackAsync();
        }

        private void SetOrderItem()
        {
            // Only photo-script items are searched. FirstOrDefault yields null when none matches
            // and the first item when several share the identifier.
            OrderItem = OrderService.CurrentOrder.OrderItems.OfType<PhotoScriptOrderItem>()
                                    .FirstOrDefault(x => x.GetQualifiedIdentifier() == _orderItemId);
        }
    }
}
