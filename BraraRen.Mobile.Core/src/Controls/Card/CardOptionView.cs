/*
 * Builds a rounded, shadowless, card-coloured frame that shows the given text beside a
 * right-aligned check glyph label drawn at zero opacity. When the Selected bindable property
 * changes, the frame animates its border towards the accent colour if selected, or towards the
 * card colour if not, so the border blends into the card. The constructor lays out the content
 * once, and OnPropertyChanged handles every later change.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Controls.Card
{
	public class CardOptionView : Frame
	{
		public static BindableProperty SelectedProperty =
			 BindableProperty.Create(
				 nameof(Selected),
				 typeof(bool),
				 typeof(CardOptionView));

		public bool Selected
		{
			get => (bool)GetValue(SelectedProperty);
			set => SetValue(SelectedProperty, value);
		}

		private View Checkbox;

		public CardOptionView(string text)
		{
			CornerRadius = 6;
			Padding = 20;
			BackgroundColor = Styles.Instance.AppColours.CardColour;
			HasShadow = false;
			Content = new Grid
			{
				ColumnDefinitions = Columns.Define(.8, .2),
				Children =
				{
					new Label
					{
						Text = text,
						FontSize = 16
					}.Column(0),
					new Label
					{
						Opacity = 0,
						Text = "check",
						TextColor = Styles.Instance.AppColours.Accent
					}.Font(family: "fa6-regular").Right().Column(1).Assign(out Checkbox)
				}
			};
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// Comparing against the registered property name means only Selected changes start the
			// border animation; other notifications just go to the base.
			if (propertyName == SelectedProperty.PropertyName)
			{
				// ColorTo gets the current border colour, the target colour and a setter, and that
				// setter is how each new value reaches BorderColor.
				this.ColorTo(BorderColor,
					Selected
						? Styles.Instance.AppColours.Accent
						: Styles.Instance.AppColours.CardColour,
					x => BorderColor = x);
			}
		}
	}
}
