/*
 * Gives a Frame a fixed popup look: a white background, 20-unit padding, margin and corner radius,
 * and centred placement on both axes.
 */
using System.Collections.Immutable;
using BraraRen.Mobile.Core;
using BraraRen.Mobile.Core.Resources;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Rewards.Views
{
    public class RewardsPopup : Frame
    {
        public RewardsPopup()
        {
            BackgroundColor = Color.White;
            Padding = 20;
            Margin = 20;
            CornerRadius = 20;
            // Centre options on both axes keep the frame at its content size instead of filling
            // its parent.
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
        }
    }
}
