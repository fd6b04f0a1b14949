/*
 * A header with three rows: a logo image above a bold title and a description, each row sized to
 * its content. It is put together like the debug header grid, but uses fixed font sizes of 28 and
 * 14 that are not scaled. The labels start with preset texts. Callers can replace these texts, and
 * the logo, through the public fields set by Assign while the children are built.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls.Header
{
    public class SelrefenHeaderGrid : Grid
    {
        /// <summary>
        /// Assigned in GetChildren, so it refers to the logo view actually placed in row 0.
        /// </summary>
        public FFImageLoading.Forms.CachedImage LogoImage;
        public Label TitleLabel, DescriptionLabel;

        public SelrefenHeaderGrid()
        {
            Padding = new Thickness(20, 4, 20, 12);
            RowSpacing = 0;
            RowDefinitions = GetRowDefinitions();
            
            foreach (var child in GetChildren())
            {
                Children.Add(child);
            }
        }

        private List<View> GetChildren()
        {
            return new List<View>
            {
                new FFImageLoading.Forms.CachedImage
                    {
                        // AspectFit scales the logo to fit inside its area without cropping.
                        Aspect = Aspect.AspectFit,
                        Source = Images.BraraRenLogo
                    }
                    .Left()
                    .Row(0)
                    .Assign(out LogoImage),
                new Label
                    {
                        Text = "HELLo",
                        FontSize = 28,
                        FontFamily = FontsRegistration.Bold,
                    }
                    .Left()
                    .Row(1)
                    .Assign(out TitleLabel),
                new Label
                    {
                        Text = "This is the description",
                        FontSize = 14
                    }
                    .Left()
                    .Row(2)
                    .Assign(out DescriptionLabel)
            };
        }

        /// <summary>
        /// Three Auto rows, one for each child in rows 0 to 2, so the header's height is the sum of
        /// the children's heights plus the 4 and 12 unit vertical padding.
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
