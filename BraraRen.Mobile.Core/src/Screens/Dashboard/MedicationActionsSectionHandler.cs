/*
 * Sets up the medication section: below any medication cards it places a grid holding a
 * paper-script button and an eScript button, whose commands are bound by name on the binding
 * context. The base empty-state view is taken out of the stack, so an empty list shows only the
 * header row and the buttons.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using CustomerApi.Shared.Dashboard;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class MedicationActionsSectionHandler : ListOfActionsSectionHandler<DashboardMedicationActionSummaryCard>
    {
        public override string SectionHeaderTitle
        {
            get
            {
                return "Order new scripts";
            }
        }

        public Grid ActionsGrid { get; set; }

        public Button AddEscriptButton { get; set; }
        public Button AddPaperScriptButton { get; set; }

        public MedicationActionsSectionHandler(DashboardStackContext context) : base(context)
        {
            AddEscriptButton = MedicationActionButton("qrcode", "eScript").FillExpandHorizontal().BindCommand("AddEscriptCommand");
            AddPaperScriptButton = MedicationActionButton("camera", "Paper script").FillExpandHorizontal().BindCommand("AddPaperScriptCommand");

            ActionsGrid = new Grid { };
            // As both the last child and a footer entry, the grid keeps new cards inserted above
            // it. With children [header row, grid] and one footer entry, the first card goes in at
            // index 1.
            FooterViews.Add(ActionsGrid);
            Content.Children.Add(ActionsGrid);
            // This section shows no empty-state card. The null footer entry from the base
            // constructor is dropped from FooterViews so it is not counted.
            Content.Children.Remove(NoActionsView);
            FooterViews.Remove(null);
        }

        /// <summary>
        /// Also called from the base constructor. The hidden BoxView keeps the slot blank whenever
        /// the base fills it after an empty refresh.
        /// </summary>
        protected override View GetNoActionsView()
        {
            return new BoxView { IsVisible = false };
        }

        static Button MedicationActionButton(string icon, string text)
        {
            var button = new Button
            {
                Text = text,
                ImageSource = new FontImageSource { FontFamily = "fa6-regular", Size = 16, Color = Styles.Instance.AppColours.Accent, Glyph = icon }
            }
            .SetStyle(SelrefenButtonStyle.Secondary);

            return button;
        }

        public override async Task OnSectionData(DashboardSection section)
        {
            //Using binding causes deadlocks on the UI thread with two awaits, so modify UI by hand.
            _ = (DashboardViewModel)BindingContext;

            // Clearing children and columns first stops repeated refreshes from stacking duplicate
            // buttons or columns. The two star columns split the width evenly, with the
            // paper-script button on the left.
            ActionsGrid.Children.Clear();
            ActionsGrid.ColumnDefinitions.Clear();

            ActionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ActionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            ActionsGrid.Children.Add(AddPaperScriptButton, 0, 0);
            ActionsGrid.Children.Add(AddEscriptButton, 1, 0);

            // The base call runs last. The grid stays in place as the final child, so any cards
            // the diff adds still go above it.
            await base.OnSectionData(section);
        }
    }
}
