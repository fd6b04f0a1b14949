/*
 * Order summary card that fills its labels from an order summary element and overlays a busy
 * indicator driven by the parent view model's tap command. SetData must run before the card gets a
 * parent, since OnParentSet only subscribes when the indicator already exists.
 */
using ReactiveUI;
using CustomerApi.Shared.Dashboard;
using BraraRen.Mobile.Core.Style;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class DashboardOrderActionSummaryCard : DashboardSummaryCard
    {
        ActivityIndicator _activityIndicator;

        public override void SetData(DashboardElement summary)
        {
            base.SetData(summary);
            // The cast throws if the card is given any other element type.
            var element = (OrderSummaryElement)summary;

            TitleLabel.Text = element.ElementTitle;
            SubtitleLabel.Text = element.ElementSubtitle;
            StoreNameLabel.Text = element.StoreName;
            DisclosureButton.Text = null; // Hide disclosure text
            StatusView.Text = element.OrderStatusLabel;

            // The check keeps repeated SetData calls from stacking more than one indicator.
            if (Content.Children.All(x => !(x is ActivityIndicator)))
            {
                Content.Children.Add(
                    new ActivityIndicator()
                    {
                        IsRunning = true,
                        Color = Styles.Instance.AppColours.Accent,
                        IsVisible = false,
                        Opacity = 0,
                    }.Top().End()
                         .RowSpan(Content.RowDefinitions.Count)
                         .ColumnSpan(Content.ColumnDefinitions.Count)
                         .Assign(out _activityIndicator)
                );
            }
        }

        protected override void OnParentSet()
        {
            var parent = GetParentViewModel();
            if (parent != null && _activityIndicator != null)
            {
                parent
                    .WhenAnyObservable(x => x.ActionSummaryCardTappedCommand.IsExecuting)
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(x =>
                    {
                        _activityIndicator.FadeTo(x ? 1 : 0, 250);
                        if (!x)
                        {
                            _activityIndicator.IsVisible = false;
                        }
                    })
                    .DisposeWith(parent.Disposables);
            }
            base.OnParentSet();
        }

        protected override void Tapped()
        {
            if (_activityIndicator != null) {
                if (((ICommand)GetParentViewModel()?.ActionSummaryCardTappedCommand)?.CanExecute(null) == true) {
                    // Made visible only when the command can run, so the fade-in from IsExecuting
                    // has a visible view to show; this is set before base.Tapped runs.
                    _activityIndicator.IsVisible = true;
                }
            }
            base.Tapped();
        }
    }
}
