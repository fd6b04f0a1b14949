/*
 * View model for a photo-script cart line, whose image is streamed from the item's thumbnail
 * getter and which can open a photo detail page. Every time Item changes, a subscription replaces
 * the lazily built ImageSource and raises a change for Image so bound views reload. The inCart
 * flag, fixed at construction, decides which of two detail routes navigation uses.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Order;
using Prism.Navigation;
using ReactiveUI;
using Sentry;
using ShoppingApi.Shared.DTO.Order;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Cart
{
    public class PhotoScriptOrderItemViewModel : OrderItemViewModel, IRegisterAsSelf
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Each read builds a new stream-backed source; the cast expects Item to be a
        /// PhotoScriptOrderItem.
        /// </summary>
        public override object Image => ImageSource.FromStream(async ct => await ((Item as PhotoScriptOrderItem).ThumbnailStreamGetter.Invoke(ct)));

        public override ImageSource ImageSource => _imageSourceFactory.Value;
        public ReactiveCommand<Unit, Unit> ShowPhotoDetailCommand { get; }
        private Lazy<ImageSource> _imageSourceFactory;
        private readonly bool _inCart;

        public PhotoScriptOrderItemViewModel(IOrderService orderService, INavigationService navigationService, bool inCart = true) : base(orderService)
        {
            _inCart = inCart;
            _navigationService = navigationService;
            // WhenAnyValue also emits the current value on subscription, so the lazy source exists
            // before any Item is set; the stream delegate reads Item only when the image is
            // actually loaded.
            this.WhenAnyValue(x => x.Item).Subscribe(x =>
            {
                _imageSourceFactory = new Lazy<ImageSource>(() =>
                    ImageSource.FromStream(async ct =>
                        await ((Item as PhotoScriptOrderItem).ThumbnailStreamGetter.Invoke(ct))));
                this.RaisePropertyChanged(nameof(Image));
            });
            ShowPhotoDetailCommand =
                ReactiveCommand.CreateFromTask(ShowPhotoDetail).WithGlobalExceptionHandler();
        }

        private async Task ShowPhotoDetail()
        {
            // Passes the item's qualified identifier as OrderItemId so the detail page can locate
            // the same line.
            await _navigationService.NavigateAsync(_inCart ? nameof(Services.Navigation.AppRoutes.SceneViewerPathing.ViewPhotoScriptPage) : nameof(Services.Navigation.AppRoutes.SceneViewerPathing.ViewPhotoScriptPageOutsideOfTabbar), ("OrderItemId", Item.GetQualifiedIdentifier()));
        }
    }
}
