/*
 * Builds, in code, the checkout screen where the customer checks their contact details and picks,
 * edits or adds a saved address before confirming. The constructor lays out the view tree first
 * and then wires the reactive subscriptions. That order matters because the subscriptions use the
 * save button and contact summary fields, which are only assigned while the layout is built. A
 * two-row grid puts the contact and address sections in the star row and the save button in the
 * auto row beneath them. Taps and commands go straight to the view model, which holds the state.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.CommunityToolkit.Markup.Markup;


namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class SetAddressPage : Abstractions.Page.SelrefenDetailPage<SetAddressViewModel>
    {
        /// <summary>
        /// Both fields stay null until SetContent assigns them through Assign(out ...), so any code
        /// that reads them must run after layout.
        /// </summary>
        Button SaveButton;
        Views.SingleLabelSelectableView ContactDetailsSummaryView;

        protected override bool IncludeBottomPadding => false;
        
        public SetAddressPage(SetAddressViewModel viewModel, Style.IStyles styles)
            : base(viewModel,styles)
        {
            // This title is only a default. The ConsignmentKind subscription replaces it for
            // Billing and Delivery, and any other kind keeps it.
            HeaderTitle = "Set address";
            SetContent();
            SetBindings();
        }

        private void SetBindings()
        {
            // WhenAnyValue emits the current value at once, so the button gets a style
            // immediately: true gives Primary and false gives Secondary. The button stays bound to
            // SaveCommand in both cases.
            this.WhenAnyValue(x => x.ViewModel.AllDetailsValid)
                .Subscribe(x => SaveButton.SetStyle(x ? Screens.Scene.Models.SelrefenButtonStyle.Primary : Screens.Scene.Models.SelrefenButtonStyle.Secondary))
                .DisposeWith(ViewModel.Disposables);
            
            // Kinds other than Billing and Delivery are filtered out and leave the title
            // unchanged. For example, Billing maps to "Billing" and the title becomes "Set Billing
            // details".
            this.WhenAnyValue(x => x.ViewModel.ConsignmentKind)
                .Where(x => x == ShoppingApi.Shared.Enum.OrderConsignmentKind.Billing || x == ShoppingApi.Shared.Enum.OrderConsignmentKind.Delivery)
                .Select(x => x == ShoppingApi.Shared.Enum.OrderConsignmentKind.Billing ? "Billing" : "Delivery")
                .Subscribe(x => HeaderTitle = $"Set {x} details")
                .DisposeWith(ViewModel.Disposables);

            // The contact border shows Accent when the contact details are valid and SELREFENRed
            // when they are not. This subscription is disposed with the page's Disposables, while
            // the two above are disposed with the view model's.
            this
                .WhenAnyValue(x => x.ViewModel.ContactDetailsValid)
                .Select(x => x ? Styles.AppColours.Accent : Styles.AppColours.SELREFENRed)
                .Subscribe(x => ContactDetailsSummaryView.Frame.BorderColor = x)
                .DisposeWith(Disposables);
        }

        private void SetContent()
        {
            // The rower hands out consecutive row indexes for the inner grid. Curr() is used for
            // the first child and Next() for each later one, so the contact header, contact
            // summary, address header and address list are stacked in that order.
            var rower = new Extensions.Controls.Grid.Rower();
            
            Content = new Grid
            {
                 BackgroundColor = Styles.AppColours.BackgroundColour,
                 RowDefinitions = Rows.Define(Star,Auto),
                 Children =
                 {
                     new ContentView
                     {
                         // The white strip sits in the auto row below the list. The button's
                         // bottom margin is 10 on Android and 20 elsewhere.
                         BackgroundColor = Color.White,
                         Content = new Button()
                         {
                             Text = "Use these details",
                             Command = ViewModel.SaveCommand
                         }.Assign(out SaveButton).Margins(top: 10d, left: 20d, right: 20d, bottom: IsAndroid ? 10 : 20d)
                     }.Row(1),
                     new Grid
                     {
                         Children =
                         {
                             SectionHeader("Contact").Row(rower.Curr()),
                             new Views.SingleLabelSelectableView("ContactDetailsDescription")
                                .Margin(20, 0)
                                .WithNativeTouchEffect(ViewModel.EditContactDetailsCommand)
                                .Assign(out ContactDetailsSummaryView)
                                .Row(rower.Next()),
                             SectionHeader("Address").Row(rower.Next()),
                             new CollectionView
                             {
                                 ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                                 {
                                     ItemSpacing = 10
                                 },
                                 ItemTemplate = new DataTemplate(() => 
                                     new Grid
                                     {
                                         Padding = new Thickness(20, 0),
                                         Children =
                                         {
                                             new Views.SingleLabelSelectableView("Item.FormattedDescriptionWithLabel")
                                                .TapGesture(gr =>  
                                                {
                                                    // The item is found through the BindingContext of
                                                    // the view the gesture is attached to, which is the
                                                    // templated address item. If that context is not a
                                                    // Selectable of CustomerAddressDTO, the cast gives
                                                    // null and null is passed to the view model.
                                                    gr.Tapped += (sender, args) => ViewModel.SetSelectedAddress(((Element)gr).Parent.BindingContext as Helpers.Selectable.Selectable<DTO.User.CustomerAddressDTO>);
                                                }),
                                             new ContentView
                                             {
                                                 WidthRequest = 60,
                                                 HeightRequest = 60,
                                                 VerticalOptions = LayoutOptions.Start,
                                                 HorizontalOptions = LayoutOptions.End,
                                                 BackgroundColor = Color.Transparent
                                             }.TapGesture(gr =>  
                                             {
                                                 // This transparent 60 by 60 box shares the grid cell
                                                 // with the description and is added after it, so it
                                                 // sits on top at the top-right corner. Taps there
                                                 // edit the address instead of selecting it, and they
                                                 // use the same BindingContext lookup as the select
                                                 // handler.
                                                 gr.Tapped += (sender, args) => ViewModel.EditAddress(((Element)gr).Parent.BindingContext as Helpers.Selectable.Selectable<DTO.User.CustomerAddressDTO>);
                                             })
                                         }
                                     }
                                 ),
                                 Footer = new ContentView
                                 {
                                     Content = new Label
                                     {
                                         Text = "Add new address",
                                         FontSize = 16,
                                         FontFamily = "Semibold",
                                         TextColor = Styles.AppColours.Accent
                                     }
                                    .Center()
                                    .TextCenter()
                                    .WithNativeTouchEffect(ViewModel.AddNewAddressCommand)
                                    .Margins(top: 20, right: 0, bottom: 20, left: 0),
                                 }.Padding(20, 0)
                             }.Bind(Xamarin.Forms.ItemsView.ItemsSourceProperty,nameof(ViewModel.SavedAddresses))
                              .Row(rower.Next())
                         }
                     }.AutoStackRows().Row(0)
                 }
                
            };
        }

        /// <summary>
        /// The text is upper-cased before display, so "Contact" is shown as "CONTACT", with a
        /// horizontal margin of 20 and a vertical margin of 10.
        /// </summary>
        Label SectionHeader(string text)
        {
            return new Label
            {
                Text = text.ToUpper(),
                TextColor = Styles.AppColours.GreyBlue,
                FontSize = 16
            }.Margin(20, 10);
        }
    }
}
