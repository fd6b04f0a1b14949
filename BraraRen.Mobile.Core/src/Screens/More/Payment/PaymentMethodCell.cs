/*
 * Shows one customer payment method as a card in a three-row, five-column grid: a card-brand icon,
 * the card number text, the expiry, a primary badge, a cog icon and the store name. Every bound
 * label binds to the cell's whole BindingContext and uses a converter to read fields from
 * CustomerPaymentMethodDTO, so one context sets the entire card.
 */
using System;
using System.Collections.Generic;
using DynamicData;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Style;
using BraraRen.DTO.Payment;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.More.Payment
{
	public class PaymentMethodCell : GridCardView
	{

		public PaymentMethodCell() : base(20)
		{
			Content.ColumnSpacing = 16;
			// The star column takes the leftover width, which pushes the cog in column 4 to the
			// right edge.
			Content.ColumnDefinitions = Columns.Define(
				GridLength.Auto,
				GridLength.Auto,
				GridLength.Auto,
				GridLength.Star,
				GridLength.Auto);
			Content.RowDefinitions = Rows.Define(
				GridLength.Auto,
				GridLength.Auto,
				GridLength.Auto);
			// The views are listed in insertion order; each one's position comes from its own Row
			// and Column calls.
			Content.Children.AddRange(new View[]
			{
				CCLabel("cc-visa")
					.Bind(".", BindingMode.OneWay,
							convert: (CustomerPaymentMethodDTO pm) =>
								pm?.Data is { } data
								&& CustomerPaymentMethodExtensions.CardIssuer(data.CardNumber)?.ToLower() is string cardType
								? $"cc-{cardType}"
								: null)
					.Height(20).Width(30)
					.Left().Top()
					.Row(0)
					.Column(0),

				new Label { Text = "Visa 1234", FontSize = 16 }
					.Left().Top()
					.Row(0)
					.Column(1)
					.Bind(".", BindingMode.OneWay,
							convert: (CustomerPaymentMethodDTO pm) =>
								pm == null
								? null
								: CustomerPaymentMethodExtensions.CardNumberDisplay(pm)),

				new Label { Text = "1/24", FontSize = 16 }
					.Left().CenterVertical()
					.Row(1)
					.Column(1)
					.Bind(".", BindingMode.OneWay,
							convert: (CustomerPaymentMethodDTO pm) =>
							   CustomerPaymentMethodExtensions.ExpiryDisplay(pm)),

				new Label
					{
						Text = "PRIMARY",
						FontSize = 14,
						FontFamily = "Semibold",
						TextColor = Styles.Instance.AppColours.Accent
					}
					.Left().Bottom()
					.TextCenterVertical()
					.Margins(left: 10)
					.Row(0).Column(2)
					.Bind(Label.IsVisibleProperty, ".", BindingMode.OneWay,
							convert: (CustomerPaymentMethodDTO pm) =>
								pm?.Primary ?? false),

				new Label
					{
						FontSize = 16,
						Text = "cog",
						FontFamily = "fa6-solid",
						TranslationX = 4,
						TranslationY = 2
					}
					.Right().TextRight()
					.Column(4),

				new Label
					{
						Text = "12345678",
						TextColor = Styles.Instance.AppColours.GreyBlue,
						FontSize = 14,
						FontFamily = "Semibold",
						TranslationY = 4
					}
					.Left().CenterVertical()
					.Row(2).Column(1, 3)
					.Bind(".", BindingMode.OneWay,
							convert: (CustomerPaymentMethodDTO pm) =>
								pm?.Data?.StoreName)
			});
		}

		/// <summary>
		/// Builds the brand-icon label in the fa6-brands font, using the given text as its initial
		/// value before binding.
		/// </summary>
		private Label CCLabel(string icon)
		{
			return new Label
			{
				Text = icon,
				FontFamily = "fa6-brands",
				TextColor = Styles.Instance.AppColours.Primary,
				FontSize = 24,
				TranslationY = 2
			};
		}
	}
}
