/*
 * Builds the expanded body of a prescription card: a column of labelled read-only facts, an
 * archive/delete/restore row, and an order row with an optional QR-code button. Every binding
 * names a PrescriptionWrapper property, so the card reads its data from the view model it is bound
 * to. SetContent must run before SetBindings because the subscriptions change the AddToOrderButton
 * instance that SetContent assigns. After that, the button's style and text follow the view
 * model's OrderableState, and its width depends on CanShowQRCode.
 */
using System;
using System.Runtime.CompilerServices;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class AdditionalScriptDetailsView : ReactiveContentView<PrescriptionWrapper>
{
    /// <summary>
    /// Set only through Assign(out …) in SetContent, and read afterwards by both subscriptions in
    /// SetBindings.
    /// </summary>
    public Button AddToOrderButton;

    public AdditionalScriptDetailsView()
    {
        // Must come first, because the first subscription calls AddToOrderButton.Column without a
        // null check.
        SetContent();
        SetBindings();
    }

    private void SetBindings()
    {
        // WhereNotNull skips the null ViewModel that the view has before a binding context
        // arrives, so CanShowQRCode is read only on a real wrapper.
        this.WhenAnyValue(x => x.ViewModel)
            .WhereNotNull()
            .Subscribe(x =>
            {
                // With no QR frame shown in column 1, the button spans both columns (start 0, span
                // 2) so the row has no empty gap. Nothing in this view sets the span back to 1.
                if (!x.CanShowQRCode)
                {
                    AddToOrderButton.Column(0, 2);
                }
            });

        this.WhenAnyValue(x => x.ViewModel.OrderableState)
            .WhereNotNull()
            .Subscribe(x =>
            {
                if (AddToOrderButton is null)
                {
                    return;
                }

                // NotOrderable, ScriptIsPackedForDaa and OrderPending all get the Disabled style.
                // InOrder gets Secondary and NotInOrder gets Primary. The switch has no default
                // arm, so any other value throws SwitchExpressionException.
                AddToOrderButton.SetStyle(x switch
                {
                    ScriptInOrderState.NotOrderable => SelrefenButtonStyle.Disabled,
                    ScriptInOrderState.ScriptIsPackedForDaa => SelrefenButtonStyle.Disabled,
                    ScriptInOrderState.OrderPending => SelrefenButtonStyle.Disabled,
                    ScriptInOrderState.InOrder => SelrefenButtonStyle.Secondary,
                    ScriptInOrderState.NotInOrder => SelrefenButtonStyle.Primary
                });

                // Uses the same state mapping as the style, so both packed and not-orderable
                // scripts show the same "Not orderable" text. This replaces the "Add to order"
                // placeholder set in SetContent.
                AddToOrderButton.Text = x switch
                {
                    ScriptInOrderState.NotOrderable => "Not orderable",
                    ScriptInOrderState.ScriptIsPackedForDaa => "Not orderable",
                    ScriptInOrderState.OrderPending => "Order Pending",
                    ScriptInOrderState.InOrder => "Remove from order",
                    ScriptInOrderState.NotInOrder => "Add to order"
                };
            });
    }

    private void SetContent()
    {
        // The StackLayout's Spacing of 10 goes between every pair of children, which includes the
        // empty BoxView at the end.
        Content = new StackLayout
        {
            Spacing = 10,
            Children =
            {
                ScriptGroupUiHelpers
                    .MedicationFactoid("Script status", nameof(PrescriptionWrapper.StatusDisplay))
                    .Margin(new Thickness(20, 10, 20, 0)),
                ScriptGroupUiHelpers
                    .MedicationFactoid("Script type", nameof(PrescriptionWrapper.ScriptTypeDisplay))
                    .Margin(20, 0),
                ScriptGroupUiHelpers
                    .MedicationFactoid("Order information", nameof(PrescriptionWrapper.OrderInformation))
                    .Margin(20, 0),
                ScriptGroupUiHelpers
                    .MedicationFactoid("Medication name", nameof(PrescriptionWrapper.DisplayName))
                    .Margin(20, 0),
                ScriptGroupUiHelpers
                    .MedicationFactoid("Dosage instructions", nameof(PrescriptionWrapper.DosageInstructions))
                    .Margin(20, 0),
                ScriptGroupUiHelpers
                    .MedicationFactoid("Prescribed for", nameof(PrescriptionWrapper.PrescribedFor))
                    .Margin(20, 0),
                ScriptGroupUiHelpers
                    .MedicationFactoid("Date prescribed", nameof(PrescriptionWrapper.PrescribedOn))
                    .Margin(20, 0),
                ScriptGroupUiHelpers
                    .MedicationFactoid("Expiry date", nameof(PrescriptionWrapper.ExpiringOnDisplay))
                    .Margin(20, 0),

                new HideScriptOnMySLView()
                    .Bind(IsVisibleProperty, nameof(PrescriptionWrapper.IsAsl))
                    .Margin(20, 0),

                new Grid
                {
                    ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Star),
                    Children =
                    {
                        ScriptGroupUiHelpers.EvolvedButton(
                            NewColours.Red,
                            "Archive script",
                            nameof(PrescriptionWrapper.ArchiveScriptCommand))
                            .Column(0)
                            .Bind(IsVisibleProperty, nameof(ViewModel.IsArchived), convert: (bool b) => !b),
                        ScriptGroupUiHelpers.EvolvedButton(
                            NewColours.Red,
                            "Delete script",
                            nameof(PrescriptionWrapper.DeleteScriptCommand))
                            .Column(0)
                            .Bind(IsVisibleProperty, nameof(ViewModel.IsArchived))
                            .Bind(OpacityProperty, nameof(ViewModel.IsAsl), convert: (bool? b) => b == true ? 0.5f : 1f),
                        ScriptGroupUiHelpers.EvolvedButton(
                            Styles.Instance.AppColours.Accent,
                            "Restore script",
                            nameof(PrescriptionWrapper.RestoreMedicationCommand),
                            "arrow-rotate-right")
                            .Column(1)
                            .Bind(IsVisibleProperty, nameof(ViewModel.IsArchived))
                    }
                }.Margins(20, 10, 20, 0),

                new Grid
                {
                    RowDefinitions = Rows.Define(Auto, Auto),
                    ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Auto),
                    ColumnSpacing = 8,
                    Children =
                    {
                        ScriptGroupUiHelpers.Divider()
                            .Column(0, 2)
                            .Margins(0, 0, 0, 2),
                        new Button
                        {
                            Text = "Add to order",
                        }
                            .Assign(out AddToOrderButton)
                            .Font("Semibold", 14)
                            .Height(35)
                            .Row(1)
                            .Column(0)
                            .BindCommand(nameof(PrescriptionWrapper.AddToOrderCommand), parameterPath: null),
                        new Frame
                            {
                                Padding = new Thickness(12, 0),
                                BorderColor = Styles.Instance.AppColours.Accent,
                                Content = new StackLayout
                                    {
                                        TranslationY = 2,
                                        Orientation = StackOrientation.Horizontal,
                                        Children =
                                        {
                                            new Label
                                                {
                                                    // Set in the fa6-solid font at size 18, in the
                                                    // accent colour, beside the "Show" caption.
                                                    Text = "qrcode",
                                                    TextColor = Styles.Instance.AppColours.Accent
                                                }
                                                .Font(family: "fa6-solid", size: 18)
                                                .CenterVertical(),

                                            new Label
                                                {
                                                    Text = "Show",
                                                    TextColor = Styles.Instance.AppColours.Accent
                                                }
                                                .Font("Semibold", 14)
                                                .CenterVertical()
                                        }
                                    }
                                    .Center()
                            }
                            .Height(35)
                            .Row(1)
                            .Column(1)
                            .Bind(IsVisibleProperty, nameof(PrescriptionWrapper.CanShowQRCode))
                            .BindTapGesture(nameof(PrescriptionWrapper.ShowScriptCommand))
                    }
                }.Margin(20, 0),
                new BoxView().Height(0)
            }
        };
    }
}
