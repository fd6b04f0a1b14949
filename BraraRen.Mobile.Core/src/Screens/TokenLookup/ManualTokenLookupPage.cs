/*
 * Builds a Xamarin.Forms page where the user types a token and taps a button bound to the view
 * model's lookup command. The constructor builds a scrolling grid: the entry section, the button
 * panel, and a block holding an "OR" divider, an instructions card and a tappable how-to image.
 * Focusing the entry fades that block out, and unfocusing fades it back in. The button's style
 * follows the view model's CanDoLookup, and tapping it with a blank token shakes the entry. The
 * builder methods fill the control fields through Assign, so the constructor may only attach
 * handlers to those fields after Content is built.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.CommunityToolkit.UI.Views;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.TokenLookup
{
	public class ManualTokenLookupPage : SelrefenDetailPage<ManualTokenLookupViewModel>
	{
		protected override bool IncludeBottomPadding => false;
		/// <summary>
		/// The control fields stay null until the builder calls inside the Content initializer
		/// assign them.
		/// </summary>
		private CachedImage HowToImage;
		private FormEntry TokenEntry;
		private StackLayout IntroContentStack;
		private View TokenEntryView;
		private Button LookupButton;
		private View BottomFrame;
		private View BottomSafeAreaView;
		private View ExtraBottomFrame;

		public ManualTokenLookupPage(ManualTokenLookupViewModel viewModel, IStyles styles) : base(viewModel, styles)
		{
			SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Add eScript");

			TopHeaderBackButtonView.SetGlyph("close");
			TopHeaderBackButtonView.Command = ViewModel.PopCommand;

			// BottomActionPanel gets two Row calls, and the later Row(1) is the one that applies.
			// Its horizontal margin of -20 is scaled by SpacingMultiplier, while the grid's
			// 20-unit side padding is scaled by FontSizeMultiplier, so the panel reaches the edges
			// exactly only when both multipliers match. The intro stack's spacing drops to 0 when
			// FontSizeMultiplier * 6 is below 1; for example, 0.1 gives 0.6, so the spacing is 0.
			// The image's TargetWidth reads LastKnownWidth once, at construction.
			Content = new ScrollView()
			{
				Content = new KeyboardView
				{
					RowSpacing = 0,
					Padding = Thiccness.Multiply(new Thickness( 20, 20, 20, 0), Styles.FontSizeMultiplier),
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Star },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
					Children =
					{
						EnterTokenView().Row(0),
						
						BottomActionPanel()
							.Margin(Thiccness.Multiply(new Thickness(-20, -10, -20, 0), Styles.SpacingMultiplier))
							.Row((int)LookupTokenPage.LookupTokenPageRows.BottomBar)
							.Assign(out BottomFrame)
							.Row(1),
						new BoxView().FillExpand().Row(2),
						new StackLayout
						{
							Spacing = Styles.FontSizeMultiplier * 6 < 1 ? 0 : 1,
							Children =
							{
								OrSpacerView(),
								QuickAddInstructionsView(),
								new CachedImageWithImageInformation()
								{
									TargetWidth = (int)(LastKnownWidth - 20),
									Source = Images.HowToAddToken,
									Aspect = Aspect.AspectFit,
									FadeAnimationForCachedImages = true

								}.Margins(bottom: 0, left: 0, right: 0, top: 10)
									.BindTapGesture(nameof(ViewModel.LearnMoreCommand))
									.Assign(out HowToImage)
							}
						}.Margins(top: 10, bottom: 00, right: 0, left: 0)
							.Row(2)
							.Assign(out IntroContentStack)
					}
				}.FillExpand()
			};

			// A view faded to opacity 0 still receives taps, so the image is made
			// input-transparent while the entry has focus. The 200 ms fade is started but not
			// awaited.
			TokenEntry.Entry.Focused += (sender, args) =>
			{
				HowToImage.InputTransparent = true;
				Task.WhenAll(IntroContentStack.FadeTo(0, 200));
			};

			// This reverses the focus handler, restoring the image's tap and fading the block back
			// to full opacity.
			TokenEntry.Entry.Unfocused += (sender, args) =>
			{
				HowToImage.InputTransparent = false;
				Task.WhenAll(IntroContentStack.FadeTo(1, 200));
			};

			
			// Maps CanDoLookup to a Primary or Disabled state that keeps the button's current
			// text. ObserveOn uses the synchronization context captured when the page is
			// constructed, so SetState runs there, and SelectMany awaits each asynchronous
			// SetState call.
			ViewModel.WhenAnyValue(x => x.CanDoLookup)
				.Select(x => new SelrefenButtonState(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled, LookupButton.Text))
				.ObserveOn(SynchronizationContext.Current)
				.SelectMany(async x => await LookupButton.SetState(x))
				.Subscribe();

			// This handler runs alongside the bound command and only shakes the entry. A token
			// that is null, empty or whitespace, such as "   ", triggers the shake.
			LookupButton.Clicked += (sender, args) =>
			{
				if (string.IsNullOrWhiteSpace(ViewModel.Token))
				{
					new ShakeAnimation().Animate(TokenEntry);
				}
			};
		}

		/// <summary>
		/// The button's command binding is what performs the lookup; the constructor's Clicked
		/// handler only adds the shake feedback.
		/// </summary>
		private ContentView BottomActionPanel() => new ContentView()
		{
			Padding = Thiccness.Multiply(new Thickness(20, 20, 20, 0), Styles.SpacingMultiplier),
			Content = new StackLayout()
			{
				Children =
				{
					new Button(){Text = "Lookup"}
						.Bind(nameof(ViewModel.DoTokenLookupCommand))
						.Row(3)
						.Assign(out LookupButton),

				}
			}
		};

		/// <summary>
		/// The entry shows its text in uppercase, and its Text is bound to ViewModel.Token, the
		/// value the click handler checks.
		/// </summary>
		public StackLayout EnterTokenView() =>
			new StackLayout
			{
				Spacing = 4,
				Children =
				{
					new Label()
					{
						Text = "Enter token",
						FontFamily = "Semibold"
					}.Invoke(x => x.FontSize *= Styles.FontSizeMultiplier),
					new Label()
					{
						Text = "Type or paste your 14-18 character token",
						FontSize = 16 * Styles.FontSizeMultiplier
					},
					new FormEntry( "", "", false)
					{
						Entry =
						{
							TextTransform = TextTransform.Uppercase
						}
					}.Bind(FormEntry.TextProperty, nameof(ViewModel.Token))
						.Assign(out TokenEntry)
				}
			}.Assign(out TokenEntryView);

		/// <summary>
		/// The card's grid has two equal columns: the description label spans both columns in row
		/// 0, and the two numbered steps share row 1.
		/// </summary>
		private StackLayout QuickAddInstructionsView()
		{
			return new StackLayout
			{
				Spacing = 12 * Styles.FontSizeMultiplier,
				Children =
				{
					new Label()
					{
						Text = "How to add an eScript",
						FontFamily = "Semibold"
					}.Invoke(x => x.FontSize *= Styles.FontSizeMultiplier),
					new GridCardView(20)
					{
						Content =
						{
							Padding = Thiccness.Multiply(new Thickness(15,15,15,-5), Styles.FontSizeMultiplier),
							RowSpacing = 20 * Styles.FontSizeMultiplier,
							RowDefinitions =
							{
								new RowDefinition{ Height = GridLength.Auto },
								new RowDefinition{Height = GridLength.Auto },
								new RowDefinition{Height = GridLength.Auto},
								
							},
							ColumnDefinitions = GridRowsColumns.Columns.Define(
								GridLength.Star,
								GridLength.Star),
							Children =
							{
								new Label{LineHeight = 1.1, Text = "Tap on the link from your SMS/Email to add your token to braraRen, then send your order to your local MelveNor Zalretor Pharmacy.", FontSize = 16 * Styles.FontSizeMultiplier}.Row(0).Column(0, 2),
								InstructionItem("1", "Tap on link", "\uF7CD").Row(1).Center().Column(0),
								InstructionItem("2", "Add to braraRen", "\uF10B").Row(1).Center().Column(1),
							}
						}
					}.FillExpand()
				}
			};
		}

		/// <summary>
		/// Stacks the circle, number badge and icon in row 0, and puts the title in row 1. Each
		/// corner radius is half its frame's size, so both frames render as circles; at a
		/// multiplier of 1.5 the circle is 120 wide with radius 60, and the badge is 36 wide with
		/// radius 18.
		/// </summary>
		public Grid InstructionItem(string number, string title, string icon)
		{
			return new Grid()
			{
				RowDefinitions = GridRowsColumns.Rows.Define(GridLength.Auto, GridLength.Auto),
				Children =
				{
					new Frame{ CornerRadius = (int)(40 * Styles.FontSizeMultiplier), BackgroundColor = Styles.AppColours.SELREFENGrassLight}.Center().Size(80 * Styles.FontSizeMultiplier),
					new Frame
					{
						CornerRadius = (int)(12 * Styles.FontSizeMultiplier),
						BackgroundColor = Styles.AppColours.SELREFENSun,
						Content = new Label{ FontSize = 16 * Styles.FontSizeMultiplier, Text = number, TextColor = Color.White }
							.Center().TextCenter()
					}.Top().Left().Size(24 * Styles.FontSizeMultiplier),
					new Label{Text = icon, TextColor = Styles.AppColours.Accent, FontSize = 36 * Styles.FontSizeMultiplier, FontFamily = Fa6FontFamily.Regular}.Center(),
					new Label{ Text = title, FontSize = 16 * Styles.FontSizeMultiplier}.Row(1).Center()
						.Bottom().Center()
				}
			};
		}

		/// <summary>
		/// The label's background matches the page background and sits over the centred 1-unit
		/// line, hiding the part of the line behind "OR".
		/// </summary>
		private Grid OrSpacerView() => new Grid()
		{
			Padding = Thiccness.Multiply(new Thickness(0, 12), Styles.SpacingMultiplier),
			Children =
			{
				new BoxView
				{
					BackgroundColor = Styles.AppColours.TextColour,
				}.Height(1).CenterVertical(),
				new Label
				{
					BackgroundColor = Styles.AppColours.BackgroundColour,
					Text = "OR",
					Padding = Thiccness.Multiply(new Thickness(20, 0), Styles.FontSizeMultiplier),
					FontSize = 14 * Styles.FontSizeMultiplier
				}.Center().TextCenter()
			}
		}.Top();
	}
}
