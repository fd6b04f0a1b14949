/*
 * Shows an already captured paper script full-screen over a black backdrop, with Delete and Retake
 * buttons bound to the view model's commands. The image source is rebuilt whenever the view
 * model's OrderItem becomes a non-null value, and it reads the image stream through
 * ImageStreamGetter. While either command runs, the button bar is dimmed, and both the bar and the
 * back button stop taking input. ViewPhotoScriptPageOutsideOfTabbar is the same page with both
 * presentation hints flipped for use outside the tab bar.
 */
using System;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.Internals;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Xamarin.Forms;
using Fonts = BraraRen.Mobile.Core.Style.Fonts;
using xct = Xamarin.CommunityToolkit.Markup;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Landing;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.Mobile.Core.Style;
using Xamarin.Essentials.Interfaces;
using BraraRen.DTO;
using AiForms.Dialogs;

namespace BraraRen.Mobile.Core.Screens.PhotoScript
{
    /*
     * Preview photo script page but its supposed to be shown outside of a tabbar.
     */
    public class ViewPhotoScriptPageOutsideOfTabbar : ViewPhotoScriptPage
    {
        /// <summary>
        /// Flips both hints relative to ViewPhotoScriptPage: it is not expected to be tabbed, and
        /// bottom padding is turned on.
        /// </summary>
        protected override bool ExpectedPresentationIsTabbedHint => false;
        protected override bool IncludeBottomPadding => true;
        
        public ViewPhotoScriptPageOutsideOfTabbar(ViewPhotoScriptViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
        }
    }

    public class ViewPhotoScriptPage : SelrefenDetailPage<ViewPhotoScriptViewModel>
    {
        private CachedImage ScriptImage;
        private View ActionsBar;

        public override Color InnerBackgroundColour => Color.White;
        protected override bool ExpectedPresentationIsTabbedHint => true;
        protected override bool IncludeBottomPadding => false;
        
        public ViewPhotoScriptPage(ViewPhotoScriptViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            BackgroundColor = Color.White;
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "View paper script");
            
            TopHeaderBackButtonView.SetGlyph("chevron-left");
            // The views must exist before the bindings are set up. WhenAnyValue emits the current
            // OrderItem at once, and the handlers write to ScriptImage and ActionsBar, which
            // SetupViews assigns.
            SetupViews();
            SetupBindings();
        }

        private void SetupBindings()
        {
            this
                .WhenAnyValue(x => x.ViewModel.OrderItem)
                .WhereNotNull()
                .Subscribe(x =>
                {
                    // The stream getter is invoked only when the image loader requests the source,
                    // and it receives the loader's cancellation token.
                    ScriptImage.Source = ImageSource.FromStream(async ct => await x.ImageStreamGetter(ct));
                })
                .DisposeWith(Disposables);

            // The page counts as busy when either command runs, and CombineLatest emits nothing
            // until both IsExecuting streams have produced a value. The throttle selector passes a
            // 0.1-second window for busy values and zero for idle ones.
            this
                .WhenAnyObservable(x => x.ViewModel.DeleteCommand.IsExecuting)
                .CombineLatest(
                    this.WhenAnyObservable(x => x.ViewModel.RetakeCommand.IsExecuting),
                    (deleting, retaking) => deleting || retaking
                )
                .ThrottleToUI(x => TimeSpan.FromSeconds(x ? 0.1 : 0))
                .Subscribe(isExecuting =>
                {
                    // The bar dims to 75% opacity over 250 ms rather than hiding. Blocking input
                    // on both the bar and the back button stops another delete, another retake or
                    // leaving the page while one is in flight.
                    ActionsBar.FadeTo(isExecuting ? 0.75f : 1f, 250);
                    ActionsBar.InputTransparent = isExecuting;
                    TopHeaderBackButtonView.InputTransparent = isExecuting;
                })
                .DisposeWith(Disposables);
        }

        private void SetupViews()
        {
            // The black BoxView and the image share row 0, so the image draws on top of black and
            // any space around it stays black. The actions bar sits in an Auto row below.
            Content = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(Star, Auto),
                Children =
                {
                    new BoxView { BackgroundColor = Color.Black }.Row(0),
                    new CachedImage()
                        .Row(0)
                        .CenterVertical()
                        .Assign(out ScriptImage),
                    new Grid()
                    {
                        ColumnSpacing = 16,
                        ColumnDefinitions = Columns.Define(Star, Star),
                        Children =
                        {
                            new Button
                            {
                                Text = "Delete",
                                Command = ViewModel.DeleteCommand
                            }.SetStyle(SelrefenButtonStyle.Destructive).Column(0),
                            new Button
                            {
                                Text = "Retake",
                                Command = ViewModel.RetakeCommand,
                            }.SetStyle(SelrefenButtonStyle.Secondary).Column(1)
                        }
                    }
                    .Row(1)
                    .Padding(20,10)
                    .Assign(out ActionsBar)
                }
            };
        }
    }
}
