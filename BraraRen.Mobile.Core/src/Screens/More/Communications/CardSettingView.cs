/*
 * Builds a card-styled setting row with a title and subtitle stacked in the middle column of a
 * three-column grid and an optional caller-supplied view on the right spanning both rows. The two
 * texts are bindable properties. OnPropertyChanged copies each new value into its label, so
 * callers set text through those properties or the public label fields.
 */
using System.Reactive;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Communications
{
    public class CardSettingView : GridCardView
    {
        public static BindableProperty TitleLabelTextProperty  =
            BindableProperty.Create(nameof(TitleLabelText), typeof(string), typeof(CheckoutConfirmationOptionFrameView));
        
        public static BindableProperty SubtitleLabelTextProperty  =
            BindableProperty.Create(nameof(SubtitleLabelText), typeof(string), typeof(CheckoutConfirmationOptionFrameView));

        public Label TitleLabel;
        public Label SubtitleLabel;
        public ContentView RightContentView;
        
        public string TitleLabelText
        {
            get => (string)GetValue(TitleLabelTextProperty);
            set {SetValue(TitleLabelTextProperty, value); }
        }
        
        public string SubtitleLabelText
        {
            get => (string)GetValue(SubtitleLabelTextProperty);
            set {SetValue(SubtitleLabelTextProperty, value); }
        }
        
        public CardSettingView(View rightContentView = null) : base(20)
        {
            Padding = 10;
            CornerRadius = 5;
            BackgroundColor = Color.White;

            Content.RowSpacing = 8;
            // Nothing is placed in column 0, so that Auto column collapses to zero width. The Star
            // column takes the remaining width, and column 2 sizes to the right-hand view.
            Content.ColumnDefinitions = Columns.Define(Auto, Star, Auto);
            Content.RowDefinitions = Rows.Define(Auto, Auto);
            // Assign stores each new view in its public field while the array is built. The fields
            // are therefore set before a caller's object initializer assigns TitleLabelText or
            // SubtitleLabelText, which happens after the constructor.
            new View[] {
                new Label { Text = "", FontSize = 15, FontFamily = "Semibold" }.Row(0).Column(1).Assign(out TitleLabel),
                new Label { Text = "", FontSize = 14, FontFamily = "Regular" }.Row(1).Column(1).Assign(out SubtitleLabel),
                new ContentView(){Content =rightContentView}.Row(0, 2).Column(2).Assign(out RightContentView),

            }.ToList().ForEach(x => Content.Children.Add(x));
        }

    
        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call runs first so the framework still handles every property. The two name
            // checks then mirror only the text properties into the labels and ignore all others.
            base.OnPropertyChanged(propertyName);
            
            if (propertyName == TitleLabelTextProperty.PropertyName)
            {
                TitleLabel.Text = TitleLabelText;
            }
            if (propertyName == SubtitleLabelTextProperty.PropertyName)
            {
                SubtitleLabel.Text = SubtitleLabelText;
            }
        }
    }
}
