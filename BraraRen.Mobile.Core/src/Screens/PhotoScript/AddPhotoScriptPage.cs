/*
 * Builds the screen for adding a paper prescription by photo: a scrollable column with a reminder
 * panel, a sample image and instruction text, then a one-pixel divider and a pinned button that
 * runs the view model's TakePhotoCommand. The header's close glyph is wired to the view model's
 * PopCommand. Tapping the reminder panel calls SetPhotoParameters, which does nothing outside
 * development builds. The whole layout is built once in the constructor and nothing is rebound
 * later.
 */
using Prism.Navigation;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.Internals;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Xamarin.Forms;
using Fonts = BraraRen.Mobile.Core.Style.Fonts;
using xct = Xamarin.CommunityToolkit.Markup;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Landing;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.Mobile.Core.Style;
using Xamarin.Essentials.Interfaces;
using BraraRen.DTO;
using AiForms.Dialogs;
using BraraRen.Mobile.Core.Screens.PhotoScript.Views;

namespace BraraRen.Mobile.Core.Screens.PhotoScript
{
    public class AddPhotoScriptPage : SelrefenDetailPage<AddPhotoScriptViewModel>
    {
        public override Color InnerBackgroundColour => Color.White;

        public AddPhotoScriptPage(AddPhotoScriptViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            // Compact header, and the back button shows the close glyph and runs PopCommand, so
            // closing goes through the view model's pop logic.
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Order with paper script");
            TopHeaderBackButtonView.SetGlyph("close");
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;
            
            // The rows are Star, 1 and Auto. The scroll area takes all the height left after the
            // one-pixel divider and the button bar, and the bar keeps its natural height, so it
            // stays visible however long the content is.
            this.Content = new Grid
            {
                BackgroundColor = Styles.AppColours.BackgroundColour,
                RowSpacing = 0,
                RowDefinitions = Rows.Define(
                    Star,
                    1,
                    Auto
                ),
                Children =
                {
                    new ScrollView
                    {
                        Content = new StackLayout()
                            .Padding(20)
                            .Spacing(10)
                            .Set(sl => sl.Children.Add(BringPhysicalScriptReminderSection().TapGesture(gr =>
                            {
                                // This is a hidden developer hook, since SetPhotoParameters
                                // returns at once outside development builds.
                                // FireAndForgetSafeAsync lets the synchronous Tapped handler start
                                // it without awaiting it.
                                gr.Tapped += (_, _) => ViewModel.SetPhotoParameters().FireAndForgetSafeAsync();
                            })))
                            .Set(sl => sl.Children.Add(ScriptSampleSection()))
                            .Set(sl => sl.Children.Add(PhotoInstructionsSection()))
                            
                            
                    }.Row(0),
                    new BoxView { BackgroundColor = Color.FromHex("#D7DAD7") }.Height(1).Row(1),
                    new ContentView
                    {
                        BackgroundColor = Color.White,
                        Content = new Button
                        {
                            Text = "Take photo",
                            Command = ViewModel.TakePhotoCommand,
                        }.SetStyle(SelrefenButtonStyle.Primary).Margins(20, 10, 20, 10)
                    }.Row(2)
                }
            };
        }

        /// <summary>
        /// The text comes from the in-memory dynamic value PhotoScriptSubInstructions. The built-in
        /// sentence is used when the service Instance is null or the lookup yields null.
        /// </summary>
        View PhotoInstructionsSection() => new Frame
        {
            Padding = new Thickness(15, 10, 15, 10),
            BackgroundColor = Color.White,
            HasShadow = false,
            Content = new Label 
            {
                FontSize = 15,
                Text = DynamicValueService.Instance?.GetInMemoryValue("PhotoScriptSubInstructions") ?? "Take a photo of your prescription(s), ensuring all the information within is captured."
            }
        };
        
        /// <summary>
        /// An example prescription photo, fetched from a fixed URL by CachedImage and held to a
        /// height of 250.
        /// </summary>
        View ScriptSampleSection() => new Frame
        {
            Padding = new Thickness(15, 10, 15, 10),
            BackgroundColor = Color.White,
            HasShadow = false,
            Content = new CachedImage
            {
                Source = "https://cdn.pharmacy.example/assets/photo_script_example.png",
            }.Height(250)
        }; 

        View BringPhysicalScriptReminderSection() => new BringPhysicalScriptReminderView(false);
    }
}
