/*
 * Builds a two-column contact form whose entries bind by property name to the view model's
 * GivenName, FamilyName, Email and Mobile, with a button that runs the view model's SaveCommand.
 * SetBindings then reacts to the view model: the button's style follows DetailsValid, and each
 * entry shows its rule's Description only while that rule is Failed. Construction order matters,
 * because SetBindings uses the entry and button fields that SetContent assigns.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Style;
using Humanizer;
using CommunityToolkit.Mvvm.Input;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using static Xamarin.CommunityToolkit.Markup.XamlHelpers;
using static System.GC;
using System.Reactive.Subjects;
using System.Reactive;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Playground.Controls.Input;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout {
    public class EnterContactDetailsOnlyPage : SelrefenDetailPage<EnterContactDetailsOnlyViewModel> {

        /// <summary>
        /// Assigned inside SetContent through Assign(out ...), so they are only usable after
        /// SetContent has run.
        /// </summary>
        public FormEntry GivenNameEntry, SurnameEntry, EmailEntry, MobileEntry;

        public Button SaveButton;

        public EnterContactDetailsOnlyPage(EnterContactDetailsOnlyViewModel viewModel, IStyles styles)
            : base(viewModel, styles) {

            HeaderTitle = "Enter Contact Details";

            SetContent();
            SetBindings();

            this.TopHeaderContent = new BoxView {
                BackgroundColor = Styles.AppColours.Accent,
                InputTransparent = false
            }.FillExpand();
        }

        void SetContent() {

            var rower = new Rower();

            // The first two entries share the row from rower.Curr(), and each later child moves
            // down with rower.Next(), spanning both columns.
            var grid = new Grid {
                Children = {
                    new FormEntry("Given Name*").Assign(out GivenNameEntry).Bind(FormEntry.TextProperty, nameof(ViewModel.GivenName)).Row(rower.Curr()).Column(0),
                    new FormEntry("Surname*").Assign(out SurnameEntry).Bind(FormEntry.TextProperty, nameof(ViewModel.FamilyName)).Row(rower.Curr()).Column(1),
                    new FormEntry("Contact Email*") { Entry = { Keyboard = Keyboard.Email } }.Assign(out EmailEntry).Bind(FormEntry.TextProperty, nameof(ViewModel.Email)).Row(rower.Next()).ColumnSpan(2),
                    new FormEntry("Mobile Number*") { Entry = { Keyboard = Keyboard.Telephone } }.FillExpandHorizontal().Assign(out MobileEntry).Bind(FormEntry.TextProperty, nameof(ViewModel.Mobile)).Row(rower.Next()).ColumnSpan(2),
                    new Button {
                        Text = "Use these details",
                        Command = ViewModel.SaveCommand
                    }.Assign(out SaveButton).AsyncWrapped(false).Row(rower.Next()).ColumnSpan(2),
                    }
            };

            grid.RowSpacing = 20;
            grid.ColumnSpacing = 10;

            grid.Padding = new Thickness(20, 20, 20, 40);

            grid.ColumnDefinitions = Columns.Define(
                Xamarin.Forms.GridLength.Star,
                Xamarin.Forms.GridLength.Star);

            // The grid is built first and then replaced as Content by a ScrollView wrapping it, so
            // the form can scroll when it is taller than the screen.
            this.Content = grid.AutoStackRows();
            this.Content = new ScrollView { Content = this.Content };
        }

        void SetBindings() {

            // The style only changes how the button looks; the command stays attached either way.
            this.WhenAnyValue(x => x.ViewModel.DetailsValid)
                .Subscribe(x => this.SaveButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled));

            this.WhenAnyValue(x => x.ViewModel.GivenNameValidation.State)
                .Skip(1)
                .Select(x => x == Core.Helpers.Validation.ValidationState.Failed)
                .Subscribe(x => GivenNameEntry.ValidationMessage = x ? ViewModel.GivenNameValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.FamilyNameValidation.State)
                .Skip(1)
                .Select(x => x == Core.Helpers.Validation.ValidationState.Failed)
                .Subscribe(x => SurnameEntry.ValidationMessage = x ? ViewModel.FamilyNameValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.EmailValidation.State)
                .Skip(1)
                .Select(x => x == Core.Helpers.Validation.ValidationState.Failed)
                .Subscribe(x => EmailEntry.ValidationMessage = x ? ViewModel.EmailValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.MobileValidation.State)
                .Skip(1)
                .Select(x => x == Core.Helpers.Validation.ValidationState.Failed)
                .Subscribe(x => MobileEntry.ValidationMessage = x ? ViewModel.MobileValidation.Description : null);
        }
    }
}
