/*
 * Provides display helpers for saved payment methods and a page that lists them. The constructor
 * creates a screen-state manager over the page's list, error label and busy indicator, builds the
 * layout, then subscribes to the view model's data. The list's items come from binding to the view
 * model's PaymentMethods, and the header is shown only while Data holds entries. Tapping a card
 * cell sends that cell's payment method to the view model's edit command.
 */
using CommunityToolkit.Mvvm.Input;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup; 
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ReactiveUI;
using DryIoc;
using BraraRen.DTO.Payment;

namespace BraraRen.Mobile.Core.Screens.More.Payment
{
    public static class CustomerPaymentMethodExtensions
    {
        /// <summary>
        /// Masks all but the last four characters, e.g. "4111111111111111" gives "**** **** ****
        /// 1111"; returns an empty string when the method or its Data is null.
        /// </summary>
        public static string CardNumberDisplay(this CustomerPaymentMethodDTO pm)
        {
            var dataObj = pm?.Data;
            if (dataObj is null) return "";
            return $"**** **** **** {dataObj.CardNumber[^4..]}";
        }

        /// <summary>
        /// Splits the expiry after its second character, e.g. "1234" becomes "12/34".
        /// </summary>
        public static string ExpiryDisplay(this CustomerPaymentMethodDTO pm)
        {
            var dataObj = pm?.Data;
            if (dataObj is null) return "";
            return $"{dataObj.CardExpiry[..2]}/{dataObj.CardExpiry[2..]}";

        }

        /// <summary>
        /// Classifies a number by its leading digits, falling back to "UNK" for blank, unmatched or
        /// unparsable input.
        /// </summary>
        public static string CardIssuer(this string cardNumber)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(cardNumber))
                    return "UNK";

                if (cardNumber.StartsWith("4"))
                    return "Visa";

                if (cardNumber.StartsWith("5") || cardNumber.StartsWith("2")) 
                    return "MasterCard";

                // Only first digits other than 4, 5 or 2 get here; a non-digit character or a
                // one-character input throws, and the catch turns that into "UNK".
                var b1 = int.Parse(cardNumber[0].ToString());
                var b2 = int.Parse(cardNumber[1].ToString());

                // A leading "34" or "37" gives Amex, and "30", "36" or "38" gives "DC"; other 3x
                // prefixes fall through.
                if (b1 == 3 && (b2 == 4 || b2 == 7)) return "Amex";

                if (b1 == 3 && (b2 == 0 || b2 == 6 || b2 == 8))
                    return "DC";
            }
            catch (Exception)
            {
            }
            return "UNK";

        }


    }
    public class MyPaymentPage : SelrefenDetailPage<MyPaymentViewModel>, IScreenStateView<List<CustomerPaymentMethodDTO>>
    {
        public CollectionView CollectionView;
        public Label ErrorLabel;
        View HeaderView;

        protected override bool ExpectedPresentationIsTabbedHint => true;


        /// <summary>
        /// These explicit members give the screen-state contract the list as main content, the
        /// error label as error content and the base page's BusyIndicator as loading content.
        /// </summary>
        View IScreenStateView<List<CustomerPaymentMethodDTO>>.MainContent => CollectionView;
        View IScreenStateView<List<CustomerPaymentMethodDTO>>.ErrorContent => ErrorLabel;
        ActivityIndicator IScreenStateView<List<CustomerPaymentMethodDTO>>.LoadingContent => BusyIndicator;
        public ScreenStateManager<List<CustomerPaymentMethodDTO>> ScreenStateManager { get; set; }

        public override Color InnerBackgroundColour => Color.White;
        public MyPaymentPage(MyPaymentViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // Receives the page itself, so the three views above come from this page.
            ScreenStateManager = new ScreenStateManager<List<CustomerPaymentMethodDTO>>(this, viewModel, this.Disposables);
            this.SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Payments");
            SetContent();
            // Must follow SetContent, since the subscription writes to HeaderView, which
            // SetContent assigns.
            SetBindings();

        }

        private void SetBindings()
        {
            // Null Data is skipped, so the header keeps its last visibility until a list arrives;
            // an empty list hides it.
            this
                .WhenAnyValue(x => x.ViewModel!.Data)
                .WhereNotNull()
                .Select(x => x.Any())
                .Subscribe(x =>
                {
                    HeaderView.IsVisible = x;
                })
                .DisposeWith(ViewModel.Disposables);

        }


        void SetContent()
        {
           // The error label and the list share the single grid cell and overlap.
           Content = new Grid
            {
                BackgroundColor = Styles.AppColours.BackgroundColour,
                Children =
                {
                    FormHelpers.ErrorLabel("retrieve your saved payment methods").Assign(out ErrorLabel),


                        new CollectionView
                        {
                            ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                            Header =  new ContentView
                            {
                                 Content = new Label
                                {
                                    Margin = 20,
                                    FontSize = 16,
                                    Text="Your payment method is saved here after you complete your order. You can only remove payment methods from here."
                                }
                            }.Assign(out HeaderView),
                            

                            EmptyView = new ContentView
                            {
                                Content = new Label
                                {
                                    Margin = 20,
                                    FontSize = 16,
                                    Text="There are no saved payment methods. When you complete your purchases, your saved payment methods will appear here."
                                }
                            },
                            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                            {
                                ItemSpacing = 5
                            },
                            ItemTemplate = new DataTemplate(() =>
  {
      // Each card sits in padded ContentView, and the touch effect routes taps to CellTapped.
      var cell = new ContentView
      {
          Padding = new Thickness(20, 5),
          Content = new PaymentMethodCell()
                         .WithNativeTouchEffect(CellTapped)
      };

      return cell;
  })
                        }
                        .Bind(ItemsView.ItemsSourceProperty, nameof(ViewModel.PaymentMethods))
                        .Assign(out CollectionView),


                }

            };



        }
        Task CellTapped(PaymentMethodCell arg)
        {
            // The cast relies on the cell's binding context being the item the CollectionView took
            // from PaymentMethods.
            return Observable
                .Return((CustomerPaymentMethodDTO)arg.BindingContext)
                .InvokeCommand(ViewModel.EditPaymentCommand)
                .AsTask();

        }

        /// <summary>
        /// Does no work; the list reaches the screen through the ItemsSource binding.
        /// </summary>
        public async Task OnData(List<CustomerPaymentMethodDTO> data)
        {

        }


    }
}
