/*
 * Shows one health-program content set as a collapsible section. The header has a progress ring, a
 * title and a chevron, and the body lists the set's content items. Header bindings and the open
 * state read from the set view model, while each body row binds to its own item. Taps on a row go
 * to a TappedCommand found on an ancestor HealthProgramActionPlanViewModel context. Whenever the
 * binding context becomes a content set, SetContent fills the item list and zeroes both animation
 * lengths, replacing the constructor's 125 ms values.
 */
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.RightToLeft;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Style;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;


namespace BraraRen.Mobile.Core.Screens.HealthProgram.ActionPlan
{
    public class ContentSetExpander : Xamarin.CommunityToolkit.UI.Views.Expander
    {
        public string Identifier { get; set; }

        /// <summary>
        /// Returns null when BindingContext is null, and throws InvalidCastException when it holds
        /// any other type.
        /// </summary>
        public HealthProgramContentSetViewModel HealthProgramContentSet =>
            (HealthProgramContentSetViewModel)BindingContext;

        public ContentSetExpander()
        {
            // The three header columns are the ring (Auto), the title filling the remaining width
            // (Star) and the chevron (Auto). The 2-unit bottom margin separates the header from
            // the item list.
            Header = new Grid
            {
                Padding = new Thickness(16, 8),
                BackgroundColor = Styles.Instance.AppColours.Primary,
                ColumnDefinitions = Columns.Define(
                    Auto, Star, Auto
                ),
                ColumnSpacing = 12,
                Children =
                {
                    new CircularProgressBar
                    {
                            // This colour applies only until the binding below sets it.
                            // PercentComplete is a fraction, so exactly 1 switches the ring to the
                            // accent colour, and the progress binding scales it so 0.4 becomes 40;
                            // a null fraction gives null progress.
                            Color = Color.CornflowerBlue,
                            Stroke = 5
                        }
                        .Left()
                        .CenterVertical()
                        .Size(20)
                        .Bind(
                            CircularProgressBar.ColorProperty,
                            nameof(HealthProgramContentSetViewModel.PercentComplete),
                            convert: (double? x) => x == 1d
                                ? Styles.Instance.AppColours.Accent
                                : Color.CornflowerBlue
                        )
                        .Bind(
                            CircularProgressBar.ProgressProperty,
                            nameof(HealthProgramContentSetViewModel.PercentComplete),
                            convert: (double? x) => x * 100d
                        ),
                    new Label
                        {
                            TextColor = Color.White
                        }
                        .Font("Bold", 14)
                        .CenterVertical()
                        .TextCenterVertical()
                        .Column(1)
                        .Bind(nameof(HealthProgramContentSetViewModel.Title)),
                    new Label
                        {
                            TextColor = Color.White
                        }
                        .Font("fa6-solid", 14)
                        .CenterVertical()
                        .TextCenterVertical()
                        .Column(2)
                        .Bind(nameof(HealthProgramContentSetViewModel.IsExpanded),
                            convert: (bool @is) => @is
                                ? "chevron-up"
                                : "chevron-down")
                }
            }.Margins(0, 0, 0, 2);

            // Ties the expander's open state to IsExpanded, the same property that picks the
            // chevron text, so the chevron reads chevron-up while the section is open.
            this.Bind(Xamarin.CommunityToolkit.UI.Views.Expander.IsExpandedProperty, nameof(HealthProgramContentSetViewModel.IsExpanded));


            // The items are not bound here; SetContent assigns the source directly. A spacing of 1
            // leaves thin gaps between the white rows.
            Content = new BindableStackLayout
            {
                Spacing = 1,
                ItemsTemplate = new DataTemplate(() =>
                {
                    // Row layout puts the kind icon in column 0 across both rows, the title above
                    // the description in column 1, and the status icon in column 2 across both
                    // rows. The description hides when it is blank.
                    return new Grid
                    {
                        BackgroundColor = Color.White,
                        RowDefinitions = Rows.Define(Auto, Auto),
                        ColumnDefinitions = Columns.Define(Auto, Star, Auto),
                        RowSpacing = 0,
                        ColumnSpacing = 16,
                        Padding = new Thickness(20, 10),
                        Children =
                        {
                            new CachedImage
                                {
                                    Aspect = Aspect.AspectFill
                                }
                                .Size(24)
                                .CenterVertical()
                                .Bind(CachedImage.SourceProperty, "ContentKind",
                                    convert: (string k) =>
                                    {
                                        // A null ContentKind shows no image and skips
                                        // Images.ProgramImage.
                                        return k switch
                                        {
                                            null => null,
                                            _ => Images.ProgramImage(k)
                                        };
                                    })
                                .Left()
                                .Row(0, 2)
                                .Column(0),
                            new Label()
                                .Font(size: 14)
                                .Bind("Title")
                                .Row(0)
                                .Column(1),
                            new Label
                                {
                                    TextColor = Styles.Instance.AppColours.GreyBlue
                                }
                                .Font(size: 12)
                                .Bind("Description")
                                .Bind(IsVisibleProperty, "Description", 
                                    convert: (string x) => !string.IsNullOrWhiteSpace(x))
                                .Row(1)
                                .Column(1),
                            new CachedImage()
                                .Size(20)
                                .CenterVertical()
                                .Right()
                                .Bind(CachedImage.SourceProperty, "Status",
                                    convert: (string k) =>
                                    {
                                        // Only "completed" gets the complete icon; "pending",
                                        // "in-progress" and "not-yet-available" share the
                                        // incomplete icon, and any other status, null included,
                                        // shows none.
                                        return k switch
                                        {
                                            "completed" => Images.Named("program-content-complete"),
                                            "pending" => Images.Named("program-content-incomplete"),
                                            "in-progress" => Images.Named("program-content-incomplete"),
                                            "not-yet-available" => Images.Named("program-content-incomplete"),
                                            _ => null
                                        };
                                    })
                                .Row(0, 2)
                                .Column(2)
                        }
                    }.WithNativeTouchEffect(() =>
                    {
                    })
                        .Do(x =>
                        {
                            // Finds the nearest ancestor whose binding context is a
                            // HealthProgramActionPlanViewModel and runs its TappedCommand. The
                            // parameter is the row's own BindingContext, which is the tapped
                            // content item.
                            x.BindTapGesture("TappedCommand", commandSource: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HealthProgramActionPlanViewModel)), parameterPath: "BindingContext", parameterSource: x);
                        });
                })
            };


            ExpandAnimationEasing = Easing.CubicOut;
            CollapseAnimationEasing = Easing.CubicOut;

            // These lengths are in milliseconds and last only until SetContent zeroes them.
            ExpandAnimationLength = 125;
            CollapseAnimationLength = 125;
        }

        public void SetContent(HealthProgramContentSetViewModel contentSet)
        {
            // After this call every expand or collapse happens instantly, because the shown code
            // never restores the 125 ms lengths.
            ExpandAnimationLength = 0;
            CollapseAnimationLength = 0;

            // The cast assumes Content is still the BindableStackLayout built in the constructor;
            // replacing Content would make this line throw a NullReferenceException.
            this.BindingContext = contentSet;
            (Content as BindableStackLayout).ItemsSource = contentSet.Content;
        }

        /// <summary>
        /// This runs on every binding-context change, including one inherited from a parent.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var model = BindingContext as HealthProgramContentSetViewModel;
            // A null context or any other type is ignored, so the previous items and animation
            // settings stay as they were.
            if (model != null)
            {
                SetContent(model);
            }
        }
    }
}
