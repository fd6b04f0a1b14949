/*
 * Builds a playground page of input-control demos: a flat entry, a shadowed entry, a stack of
 * shadowed entries, a highlight view and a small form of validated entries. Each configuration
 * pairs a title and description with a GetControl delegate, so a new view is created every time
 * the delegate is invoked. SetContentConfiguration receives a definition with its control, lets
 * the base implementation run first, then searches the control for a StandardEntry and focuses it.
 * The search checks the control itself, a ContentView's content, a layout's direct children, and
 * ContentViews one level down in a layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Playground.Controls.Models;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Playground.Controls.Input
{
    [HideFromGoto]
    public class InputControlsPage : ControlHostPage
    {
        bool _disappeared;

        public InputControlsPage(ControlHostViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
            // Applies a uniform padding of 20 on every side of the host's control area.
            this.ControlView.Padding(20);
        }

        public override List<ControlConfigurationDefinition> GetConfigurations()
        {
            return new List<ControlConfigurationDefinition>()
                       {
                           new ControlConfigurationDefinition()
                               {
                                   // A bare entry matches the direct StandardEntry check in
                                   // SetContentConfiguration, so it receives focus as soon as it
                                   // is shown.
                                   Title = "Flat",
                                   Description = "Standard entry",

                                   GetControl = () => new StandardEntry().CenterVertical().FillExpandHorizontal()
                               },
           new ControlConfigurationDefinition()
               {
                   Title = "Shadowed",
                   Description = "Standard entry with shadow",

                   GetControl = () => new StandardEntry().CenterVertical().FillExpandHorizontal().InShadow(out _)
               },
                           new ControlConfigurationDefinition()
                               {
                                   Title = "Stacked",
                                   Description = "Stack of standard entries with shadows",

                                   GetControl = () =>
                                       new StackLayout()
                                           {
                                              Children =
                                              {
                                                  new StandardEntry().CenterVertical().FillExpandHorizontal().InShadow(out var _),
                    new StandardEntry().CenterVertical().FillExpandHorizontal().InShadow(out var _),
                    new StandardEntry().CenterVertical().FillExpandHorizontal().InShadow(out var _),
                    new StandardEntry().CenterVertical().FillExpandHorizontal().InShadow(out var _)
                                              }
                                           }
                                           .CenterVertical()
                               },
                           new ControlConfigurationDefinition()
                               {
                                   Title = "Highlight view",
                                   Description = "Warning/highlight view",

                                   GetControl = () => 
                                  new HighlightView() { Text = "This is ny warning to you, my friend. Don't do anything foolish lest ye be heathed!", Colour = Styles.AppColours.SELREFENRed}.CenterVertical().FillExpandHorizontal()
                               },

           new ControlConfigurationDefinition()
               {
                   Title = "Form",
                   Description = "Form entry",

                   GetControl = () =>
                       new StackLayout()
                           {
                              Children =
                              {
                                  new FormEntry( false )
                                  {
                                      // Text starts empty, so the validator first sees "" with
                                      // length 0 and returns no message.
                                      Title = "Field 1",
                                      Placeholder = "Name",
                                      Text = "",
                                      DoValidate = x => 
                                      {
                                          // Rules by length: 0 to 5 characters or null give no
                                          // message, 6 to 9 give the first message, 10 or more
                                          // give the second. With null, x?.Length is null and both
                                          // lifted comparisons are false, so null falls through to
                                          // return null. Example: "abcdefg" has length 7 and
                                          // returns "That's too long!!".
                                          if (x?.Length > 5 && x.Length < 10)
                                              return "That's too long!!";
                                          if (x?.Length >= 10)
                                                 return "cow a bunga";

                                     return null;
                                      }
                                  } .CenterVertical().FillExpandHorizontal(), 
                 new FormEntry( false )
                                  {
                                      Title = "Field 2",
                                      Placeholder = "Email",
                                      Text = ""
                                  } .CenterVertical().FillExpandHorizontal(), 
                 new FormEntry( false )
                                  {
                                      Title = "Clearable",
                                      Placeholder = "Clearable",
                                      Text = "",
                                      Clearable = true,
                                      DoValidate = x => 
                    {
                       // Blank or whitespace input is accepted without a message. Otherwise the
                       // text needs an 'a' in either case: "Banana" and "A" pass, while "xyz"
                       // returns the message.
                       if (!string.IsNullOrWhiteSpace(x) && !x.Contains("a",StringComparison.InvariantCultureIgnoreCase))
                           return "Must contain at least one 'a'";

                       return null;
                    }
                                  } .CenterVertical().FillExpandHorizontal(), 

                 new BoxView()
                     {
                         BackgroundColor = Color.Transparent
                     }
                 .FillExpand(),
                              }
                           }
               }
                       };
        }

        /// <summary>
        /// Records that the page has gone away once the base handler has run; nothing in this class
        /// resets the flag.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _disappeared = true;
        }

        protected override async Task SetContentConfiguration(ControlConfigurationDefinition def, View control)
        {
            // The base implementation is awaited before any focus call, so focusing only happens
            // after the base has finished handling the control.
            await base.SetContentConfiguration(def, control);

            // Try to find the first entry in the display
            if (control is StandardEntry entry)
            {
                entry.Focus();
            }

            if (control is ContentView cv && cv.Content is StandardEntry cvs)
            {
                cvs.Focus();
            }

            // This branch and the next both match any Layout<View>. When a layout has both a
            // direct StandardEntry and one inside a ContentView, Focus is called twice, and the
            // wrapped entry is focused last.
            if (control is Layout<View> layout)
            {
                var subLayout = layout.Children.OfType<StandardEntry>().FirstOrDefault();

                subLayout?.Focus();
            }

            if (control is Layout<View> subLayout2)
            {
                // Content can be null or a non-entry view. OfType drops both, so FirstOrDefault
                // returns null when no wrapped entry exists, and the null-conditional call then
                // does nothing.
                var subLayout = subLayout2.Children.OfType<ContentView>().Select(x => x.Content).OfType<StandardEntry>().FirstOrDefault();

                subLayout?.Focus();
            }
        }
        /// <summary>
        /// Builds the same highlight view, with the same text and colour, that the Highlight view
        /// configuration creates.
        /// </summary>
        private View CreateHighlightView() =>
                                 new HighlightView() { Text = "This is ny warning to you, my friend. Don't do anything foolish lest ye be heathed!", Colour = Styles.AppColours.SELREFENRed }.CenterVertical().FillExpandHorizontal();
    }
}
