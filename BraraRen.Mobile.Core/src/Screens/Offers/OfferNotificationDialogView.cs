/*
 * Shows an offer notification as a full-screen dimmed overlay whose card is rebuilt from the bound
 * view model each time its Data is replaced by a non-null value. Each rebuild creates new views in
 * GetContent and then plays an entrance animation: the card slides up from below, and the offer
 * image fades in and bounces to full size. SetUp starts a one-shot timer that either runs the
 * offer's action or closes the dialog, and TearDown disposes that timer. The view model ends the
 * dialog by raising CloseRequested, which completes the dialog notifier.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using AiForms.Dialogs.Abstractions;
using CustomerApi.Shared.DTO;
using FFImageLoading.Forms;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Rewards;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Particle.Forms;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using Grid = Xamarin.Forms.Grid;

namespace BraraRen.Mobile.Core.Screens.Offers
{
	public class OfferNotificationDialogView : DialogView
	{
		/// <summary>
		/// The dimmed backdrop. Each rebuild replaces its Content, and its Height sets how far
		/// below the screen the card starts its slide.
		/// </summary>
		private readonly ContentView _dialogContainer;
		/// <summary>
		/// Both fields are reassigned by GetContent on every rebuild, so they always point at the
		/// current card's views; they stay null until the first rebuild.
		/// </summary>
		private View _dialogContent;
		private View _offerImage;
		/// <summary>
		/// Created at most once per SetUp/TearDown cycle; TearDown nulls it so the next SetUp makes
		/// a fresh timer.
		/// </summary>
		private Timer _timer;

		/// <summary>
		/// Null whenever BindingContext is unset or is not an OfferNotificationViewModel.
		/// </summary>
		private OfferNotificationViewModel ViewModel => BindingContext as OfferNotificationViewModel;

		public OfferNotificationDialogView()
		{
			UseCurrentPageLocation = false;

			HorizontalLayoutAlignment = LayoutAlignment.Fill;
			VerticalLayoutAlignment = LayoutAlignment.Fill;

			// Multiplying opaque black's alpha by 0.25 gives a backdrop at 25% opacity over the
			// page behind.
			Content = new ContentView
			{
				BackgroundColor = Color.Black.MultiplyAlpha(0.25)
			}
			.FillExpand()
			.Assign(out _dialogContainer);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (ViewModel != null)
			{
				// Null values of Data are filtered out, so a rebuild only happens for real data.
				// The callback is moved to the synchronization context captured when the binding
				// context changed, so the view work in TransitionContent runs there. The
				// subscription lives as long as the view model's Disposables.
				ViewModel
					.WhenAnyValue(x => x.Data)
					.WhereNotNull()
					.ObserveOn(SynchronizationContext.Current)
					.Subscribe(async _ =>
					{
						await TransitionContent();
					})
					.DisposeWith(ViewModel.Disposables);

				// Completing the dialog notifier is what dismisses the dialog, so any close
				// request from the view model ends it here.
				ViewModel.CloseRequested += (_, _) => DialogNotifier.Complete();
			}
		}

		public override void SetUp()
		{
			base.SetUp();

			if (_timer == default)
			{
				// State 0 is not read by the callback. ReactiveCommand.Execute returns a cold
				// observable, so the Subscribe calls inside are what actually run the commands.
				// Their empty error handlers keep command failures from surfacing.
				_timer = new Timer(_ =>
				{
					try
					{
						// The timer callback runs on a thread-pool thread, not the UI thread, and
						// fires once after fifteen seconds because the period is infinite.
						// Completed offers are acted on automatically; anything else, including a
						// missing Data, is closed as by its close button. Exceptions are swallowed here because
						// nothing catches them on a timer thread.
						if (ViewModel.Data?.State == "completed")
							ViewModel.ActionCommand.Execute().Subscribe(_ => { }, _ => { });
						else
							ViewModel.CloseCommand.Execute().Subscribe(_ => { }, _ => { });
					}
					catch
					{
					}
				}, 0, TimeSpan.FromSeconds(15), Timeout.InfiniteTimeSpan);
			}
		}

		public override void TearDown()
		{
			base.TearDown();

			// Disposing cancels a callback that has not fired yet, for example when the dialog
			// closes before fifteen seconds have passed.
			_timer?.Dispose();
			_timer = null;
		}

		/// <summary>
		/// GetContent must run first, because it assigns _dialogContent and _offerImage, which the
		/// animation uses. The card starts one container height below its place, for example 800
		/// units down in an 800-high container, and slides to 0 over 500 ms. The image fade is not
		/// awaited, so it runs alongside the 1000 ms bounce from scale 1.5 to 1.
		/// </summary>
		private async Task TransitionContent()
		{
			try
			{
				_dialogContainer.Content = GetContent().Assign(out _dialogContent);
				_offerImage.Opacity = 0;
				_offerImage.Scale = 1.5;
				_offerImage.IsVisible = true;
				_dialogContent.TranslationY = _dialogContainer.Height;
				await _dialogContent.TranslateTo(0, 0, 500, Easing.CubicInOut);
				_offerImage.FadeTo(1);
				await _offerImage.ScaleTo(1, 1000, Easing.BounceOut);
			}
			catch (Exception)
			{
				// Exceptions from building or animating are not rethrown; the debugger break is
				// their only handling.
				System.Diagnostics.Debugger.Break();
			}
		}

		/// <summary>
		/// Builds a nine-row grid. Row 0 holds the close glyph, rows 1–2 the circled image, 3 the
		/// headline, 4 the subtitle, 5 the expiry line and badge, 6 the scrolling details, 7 the
		/// divider and action button, and 8 the Dismiss button; the particles span rows 0–6. Data's
		/// values are read once here rather than bound, so a change reaches the screen only when
		/// Data is replaced and the card is rebuilt. When Data is null, the null-conditional chains
		/// make the headline and subtitle labels hidden.
		/// </summary>
		private View GetContent()
		{
			return new Grid
				{
					BackgroundColor = Styles.Instance.AppColours.BackgroundColour,
					RowSpacing = 16,

					RowDefinitions = Rows.Define(
						Auto,
						250,
						Star,
						Auto,
						Auto,
						40,
						Auto,
						Auto,
						Auto
					),

					Children =
					{
						new ParticleView
							{
								// A "completed" offer gets falling particles and hides both the
								// close glyph and Dismiss, leaving the action button as the only
								// way out before the timer acts.
								HasFallingParticles = ViewModel.Data?.State == "completed",
								ParticleColors = new[]
								{
									Styles.Instance.AppColours.Primary,
									Styles.Instance.AppColours.SELREFENSun,
									Styles.Instance.AppColours.SELREFENRewardsGreen,
									Styles.Instance.AppColours.SELREFENRedLight
								}
							}
							.Fill()
							.RowSpan(7),

						new Label
							{
								Text = "\uF00D",
								IsVisible = ViewModel.Data?.State != "completed",
								FontFamily = "fa6-regular",
								TextColor = Styles.Instance.AppColours.GreyBlue,
								HorizontalTextAlignment = TextAlignment.End
							}
							.Margins(0, 12, 16, 0)
							.Height(16)
							.Width(60)
							.Top()
							.End()
							.WithNativeTouchEffect(ViewModel.CloseCommand),

						new Grid
							{
								Children =
								{
									new Ellipse
										{
											// Uniform stretch keeps the ellipse a circle behind
											// the image, whatever the row's aspect ratio.
											Fill = Styles.Instance.AppColours.SELREFENGrassLight,
											Aspect = Stretch.Uniform
										}
										.Fill(),

									new CachedImage
										{
											IsVisible = false,
											Source = BraraRen.Mobile.Core.Resources.Images.Images.RewardsCard,
											Aspect = Aspect.AspectFit
										}
										.Fill()
										.Margin(45, 0)
										.Assign(out _offerImage)
								}
							}
							.Row(1)
							.RowSpan(2)
							.Padding(16, 0),

						new Label
							{
								IsVisible = !ViewModel.Data?.Headline.IsNullOrWhiteSpace() ?? false,
								FontFamily = "Semibold",
								TextColor = Styles.Instance.AppColours.Accent,
								Text = ViewModel.Data?.Headline,
								FontSize = 24,
								HorizontalTextAlignment = TextAlignment.Center
							}
							.Row(3)
							.Margin(28, 0),

						new Label
							{
								IsVisible = !ViewModel.Data?.Subtitle.IsNullOrWhiteSpace() ?? false,
								FontFamily = "Semibold",
								TextColor = Styles.Instance.AppColours.TextColour,
								Text = ViewModel.Data?.Subtitle,
								FontSize = 20,
								HorizontalTextAlignment = TextAlignment.Center
							}
							.Row(4)
							.Margin(28, 0),

						new Grid
							{
								ColumnSpacing = 16,
								ColumnDefinitions = Columns.Define(Star, Auto),
								Children =
								{
									new StackLayout
									{
										// "Expires soon" shows when the expiry date is before
										// today plus seven days. If today is the 1st, an offer
										// ending on the 7th shows it, one ending on the 8th does
										// not, and past dates also show it. A null ExpiredOn makes
										// the lifted comparison false, so the label stays hidden.
										Orientation = StackOrientation.Horizontal,
										Spacing = 12,
										Children =
										{
											new Label
												{
													// Formats the date like "Ends 05 Mar". Trim removes
													// a leading or trailing period that the culture's
													// abbreviated month may add. With no ExpiredOn the
													// text is empty.
													Text = ViewModel.Data?.ExpiredOn is { } date ? $"Ends {date.Date:dd MMM}".Trim('.') : ""
												}
												.TextColor(Styles.Instance.AppColours.GreyBlue)
												.FontSize(14)
												.FontFamily("Regular"),

											new Label
												{
													Text = "Expires soon",
													IsVisible = ViewModel.Data?.ExpiredOn?.Date < DateTimeOffset.Now.Date + TimeSpan.FromDays(7),
												}
												.TextColor(Styles.Instance.AppColours.SELREFENRed)
												.FontSize(14)
												.FontFamily("Semibold")
										}
									}
									.CenterVertical(),

									new ActivatedBadge
									{
										IsVisible = ViewModel.Data?.State == "activated",
									}
									.Column(1)
									.End()
									.CenterVertical()
								}
							}
							.Row(5)
							.Padding(28, 0)
							.CenterVertical()
							.FillHorizontal(),

						new ScrollView
							{
								Content = new StackLayout
								{
									Spacing = 16,
									Children =
									{
										new Label
											{
												// A null Instructions list makes the lifted Count >
												// 0 false, so both the heading and the list are
												// hidden.
												IsVisible = ViewModel.Data?.Instructions?.Count > 0,
												Text = "Next steps"
											}
											.TextColor(Styles.Instance.AppColours.TextColour)
											.FontSize(18)
											.FontFamily("Semibold"),

										new BindableStackLayout
										{
											IsVisible = ViewModel.Data?.Instructions?.Count > 0,
											Spacing = 8,
											ItemsSource = ViewModel.Data?.Instructions,
											ItemsTemplate = new DataTemplate(() =>
												new Grid
												{
													ColumnDefinitions = Columns.Define(Auto, Star),
													ColumnSpacing = 8,
													Children =
													{
														new Frame
														{
															// Each step's number comes from IndexOf on the
															// instruction text plus one, so the second of three
															// steps shows "2". Identical instruction strings all
															// show the number of their first occurrence.
															HasShadow = false,
															CornerRadius = 13,
															BackgroundColor = Color.FromHex("#153D59"),
															Content = new Label()
																	.TextCenter()
																	.Center()
																	.TextColor(Styles.Instance.AppColours.TextOnPrimaryColour)
																	.FontSize(14)
																	.FontFamily("Bold")
																	.Bind(Label.TextProperty, ".", converter: (string s) => $"{ViewModel.Data?.Instructions?.IndexOf(s) + 1}")
														}
														.Center()
														.Size(26),

														new Label()
															.TextColor(Styles.Instance.AppColours.TextColour)
															.FontSize(16)
															.FontFamily("Regular")
															.LineBreakMode(Xamarin.Forms.LineBreakMode.WordWrap)
															.Start()
															.Column(1)
															.CenterVertical()
															.Bind(Label.TextProperty, ".")
													}
												})
										},

										new Label
											{
												IsVisible = ViewModel.Data?.Text != null,
												Text = ViewModel.Data?.Text
											}
											.TextColor(Styles.Instance.AppColours.TextColour)
											.FontSize(14)
											.FontFamily("Regular")
											.LineBreakMode(Xamarin.Forms.LineBreakMode.WordWrap),

										new Label
										{
											IsVisible = ViewModel.Data?.WebsiteUrl != null,
											Text = "More Information"
										}
											.TextColor(Styles.Instance.AppColours.TextColour)
											.FontSize(14)
											.TextDecorations(TextDecorations.Underline)
											.WithNativeTouchEffect(ViewModel.ShowInfoCommand)
									}
								}
							}
							.Row(6)
							.Center()
							.Padding(28, 0)
							.Margins(0, 0, 0, -16),

						new BoxView
							{
								HeightRequest = 1,
								BackgroundColor = Color.FromHex("D7DAD7")
							}
							.Row(7)
							.Top()
							.FillHorizontal(),

						new Button
							{
								Text = ViewModel.ActionText,
								Command = ViewModel.ActionCommand
							}
							.SetStyle(SelrefenButtonStyle.Primary)
							.Height(50)
							.InShadow(out Button actionButton)
							.Margin(16)
							.Row(7)
							.FillHorizontal(),

						new Button
						{
							Text = "Dismiss",
							BackgroundColor = Color.Transparent,
							TextColor = Styles.Instance.AppColours.GreyWeb,
							FontSize = 12,
							IsVisible = ViewModel.Data?.State != "completed",
							Command = ViewModel.DismissCommand
						}
							.Row(8)
							.Top()
							.Center()
							.Padding(0)
							.Height(26)
							.Margins(0, -16, 0, 0)
					}
				}
				.Fill()
				.Paddings(0, Device.RuntimePlatform == Device.Android ? 0 : 50, 0, 40);
		}
	}
}
