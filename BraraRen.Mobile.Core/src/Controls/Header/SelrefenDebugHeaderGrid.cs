/*
 * A header with three rows: a debug header control on top, then a bold title label, then a
 * description label. The constructor sets padding and spacing, then the three Auto-height rows,
 * then adds the children. Each child is built with the markup extensions, which place it in its
 * row and store it in a public field. Callers use these fields to fill in the empty title and
 * description texts later.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls.Header
{
    public class SelrefenDebugHeaderGrid : Grid
    {
        public MagicDebugHeader MagicHeader;
        public Label TitleLabel, DescriptionLabel;

        /// <summary>
        /// viewModel may be null and is passed to the debug header as it is.
        /// </summary>
        public SelrefenDebugHeaderGrid(ViewModelBase viewModel = null)
        {
            Padding = new Thickness(20, 4, 20, 12);
            RowSpacing = 0;
            RowDefinitions = GetRowDefinitions();
            
            foreach (var child in GetChildren(viewModel))
            {
                Children.Add(child);
            }
        }

        private List<View> GetChildren(ViewModelBase viewModel)
        {
            // Assign writes each view into its field while this list is built, so all three fields
            // are set by the time the constructor returns. Font sizes are multiplied by
            // Styles.FontSizeMultiplier: the 26 title becomes 39 at a multiplier of 1.5.
            return new List<View>
            {
                new MagicDebugHeader(viewModel: viewModel).Left()
                    .Margins(0, 0, 0, 8)
                    .Row(0)
                    .Assign(out MagicHeader),
                new Label
                    {
                        Text = "",
                        FontSize = 26 * Styles.FontSizeMultiplier,
                        FontFamily = FontsRegistration.Bold,
                    }
                    .Left()
                    .Margins(0, 0, 0, 4)
                    .Row(1)
                    .Assign(out TitleLabel),
                new Label()
                    {
                        Text = "",
                        FontSize = 16 * Styles.FontSizeMultiplier
                    }
                    .Left()
                    .Row(2)
                    .Assign(out DescriptionLabel)
            };
        }

        /// <summary>
        /// Each of the three rows is Auto, so it takes the height of the child placed in it at rows
        /// 0, 1 and 2.
        /// </summary>
        private RowDefinitionCollection GetRowDefinitions()
        {
            return new RowDefinitionCollection
            {
                new RowDefinition
                {
                    Height = GridLength.Auto
                },
                new RowDefinition
                {
                    Height = GridLength.Auto
                },
                new RowDefinition
                {
                    Height = GridLength.Auto
                }
            };
        }
    }
}
