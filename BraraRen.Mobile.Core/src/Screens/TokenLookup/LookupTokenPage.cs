/*
 * Builds the page that shows the result of an eScript token lookup and animates it between a
 * loading state and a result state. The constructor lays out a scrolling grid holding the QR
 * image, a loading indicator, an error panel, the token details and three info banners. Below it
 * sit a bottom action panel and a safe-area filler, both starting 200 units below their rest
 * position. View-model subscriptions pass each new QR image to the QR view and each new lookup
 * response to SetPrescriptionData, and the header back button follows the ingestion method and the
 * modal deep-link flag. A null response returns the page to loading; a non-null one picks which
 * panels and buttons show and animates them in.
 */
#nullable enable
namespace BraraRen.Mobile.Core.Screens.TokenLookup;

using System.Reactive;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Reload;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Run = BraraRen.DTO.StructuredText.Span;

[ReloadParameter("token", "ESCRIPT_TOKEN_PLACEHOLDER")]
[ReloadParameter("token-ingestion-method", TokenIngestionMethod.DeepLink)]
[ReloadParameter("modal-deeplink", true)]
public class LookupTokenPage : SelrefenDetailPage<LookupTokenViewModel>
{
	/// <summary>
	/// Every view field is filled by Assign(out ...) while the constructor builds Content; the
	/// null! initialisers only silence nullable warnings, so no field may be read before that
	/// layout has run.
	/// </summary>
	private ElectronicPrescriptionQRView	QRView = null!;
	private Label							TokenInfoLabel = null!;
	private Label							ErrorLabel = null!;
	private Label							InfoLabel = null!;
	private ContentView						BottomFrame = null!;
	private Button							AddToMedsButton = null!;
	private Button							OrderNowButton = null!;
	private Button							GoBackButton = null!;
	private Button							TryAgainButton = null!;
	private Button							ShareButton = null!;
	private HighlightView					ErrorView = null!;
	private HighlightView					InfoView = null!;
	private HighlightView					HowToDisableDeeplinkingInfoView = null!;
	private HighlightView					PaperEscriptWarningView = null!;
	private Frame							TokenInfoView = null!;
	private View							LoadingIndicator = null!;
	private View							BottomSafeAreaView = null!;

	/// <summary>
	/// The order of these values sets the inner grid's row order through
	/// Rows.Define&lt;LookupTokenPageRows&gt;. The loading indicator uses the plain indexes Row(1,
	/// 4), meaning row 1 spanning four rows, which covers ErrorData through InformationBar;
	/// reordering the enum would move those rows without moving the indicator.
	/// </summary>
	public enum LookupTokenPageRows
	{
		TokenImage,
		ErrorData,
		TokenData,
		ForWho,
		InformationBar,
		BottomBar,
		BottomSafeArea
	}
	#pragma warning disable IDE0230
	#pragma warning disable RCS1197
	/// <summary>
	/// Both base behaviours are turned off here; the page supplies its own bottom spacer rows,
	/// sized from LastKnownSafeAreaInsetsNotTabbed.Bottom.
	/// </summary>
	protected override bool ShouldUpdateLastKnownSafeAreaInsets => false;
	protected override bool IncludeBottomPadding => false;
	#pragma warning restore RCS1197
	#pragma warning restore IDE0230

	public LookupTokenPage(
		LookupTokenViewModel	viewModel,
		IStyles					styles) :
		base(viewModel, styles)
	{
		SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "View eScript Token");

		// The profiling step is disposed at the end of the constructor, so it measures the layout
		// build and the subscription setup together.
		using var	step = this.ProfileMethodStepWithClassName<LookupTokenPage>();

		// The outer grid has three rows: the scroll content takes the remaining space (Star), the
		// action panel sizes to fit, and the last row is the bottom inset divided by 2 on Android
		// or 1.5 elsewhere. For example, an inset of 34 gives about 22.7, and an Android inset of
		// 48 gives 24.
		Content =
			new Grid
			{
				RowSpacing		= 0,
				RowDefinitions	= Rows.Define(Star, Auto, LastKnownSafeAreaInsetsNotTabbed.Bottom / (IsAndroid ? 2 : 1.5)),
				Children =
				{
					new ScrollView
					{
						Content =
							new Grid
							{
								RowSpacing		= 0,
								RowDefinitions	= Rows.Define<LookupTokenPageRows>(
									(LookupTokenPageRows.TokenImage, Auto),
									(LookupTokenPageRows.ErrorData, Auto),
									(LookupTokenPageRows.TokenData, Auto),
									(LookupTokenPageRows.ForWho, Auto),
									(LookupTokenPageRows.InformationBar, Auto),
									(LookupTokenPageRows.BottomBar, Auto),
									(LookupTokenPageRows.BottomSafeArea, LastKnownSafeAreaInsetsNotTabbed.Bottom / (IsAndroid ? 2 : 1.5))),
								Children =
								{
									new ElectronicPrescriptionQRView
									{
										// The QR view starts at half opacity, the same value the
										// null-response branch fades it back to. Tapping it runs
										// OpenInBrowserCommand through the binding.
										Opacity				= 0.5,
										InputTransparent	= false
									}
									.Margin(new Thickness(20,20,20,0).Multiply(Styles.SpacingMultiplier))
									.CenterHorizontal()
									.Row(LookupTokenPageRows.TokenImage)
									.BindTapGesture(nameof(LookupTokenViewModel.OpenInBrowserCommand))
									.Assign(out QRView),

									new StackLayout
									{
										Spacing = 12,
										Children =
										{
											new Label
											{
												// This loading stack spans rows 1 to 4, so it sits
												// over the error, token, ForWho and information rows
												// while those panels are still transparent.
												Text					= "Please wait.\nRetrieving eScript details.",
												FontSize				= 18,
												HorizontalTextAlignment	= TextAlignment.Center
											},
											new ActivityIndicator
											{
												IsRunning	= true,
												Color		= Styles.AppColours.Accent,
											},
										}
									}
									.Margin(20 * Styles.SpacingMultiplier)
									.Center()
									.Row(1, 4)
									.Assign(out LoadingIndicator),

									new HighlightView
									{
										IsVisible	= false,
										Opacity		= 0,
										BorderColor	= Styles.AppColours.SELREFENRed,
										Colour		= Styles.AppColours.SELREFENRed,
										Content		=
											new Label
											{
												FontSize	= 16 * Styles.FontSizeMultiplier,
												TextColor	= BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.SELREFENRed,
												Text		= " "
											}
											.Center()
											.TextCenter()
											.Padding(10)
											.Assign(out ErrorLabel)
									}
									.Margin(20 * Styles.SpacingMultiplier)
									.Row(LookupTokenPageRows.ErrorData)
									.Assign(out ErrorView),

									new StackLayout
									{
										Children =
										{
											new HighlightView
											{
												// All three banners start fully transparent.
												// SetPrescriptionData later sets their IsVisible and
												// fades them in or out, so their starting state is
												// only the pre-response look.
												Opacity		= 0,
												BorderColor	= Styles.AppColours.Accent,
												Colour		= Styles.AppColours.Accent,
												Content		=
													new Grid
													{
														ColumnSpacing		= 0,
														ColumnDefinitions	= Columns.Define(Auto,Auto),
														Children =
														{
															new Label
															{
																// The icon text is rendered in the fa6-regular font
																// family, so the escape code selects a glyph from
																// that font rather than ordinary text.
																FontSize	= 25 * Styles.FontSizeMultiplier,
																FontFamily	= "fa6-regular",
																TextColor	= BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.TextColour,
																Text		= "\uf0eb"
															}
															.Padding(15)
															.Right()
															.TextRight()
															.CenterVertical(),

															new Label
															{
																FontSize	= 16 * Styles.FontSizeMultiplier,
																TextColor	= BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.TextColour,
																Text		= "If you have multiple scripts, continue to tap on your SMS/Email links and add them to the app."
															}
															.Center()
															.TextCenter()
															.Left()
															.TextLeft()
															.Padding(4,10)
															.Assign(out InfoLabel)
															.Column(1),
														}
													},
											}
											.Margin(20,-10)
											.Assign(out InfoView),

											new BoxView
											{
											}.Height(12),

											new HighlightView
											{
												Opacity		= 0,
												BorderColor	= Styles.AppColours.Accent,
												Colour		= Styles.AppColours.Accent,
												Content		=
													new Grid
													{
														ColumnSpacing		= 0,
														ColumnDefinitions	= Columns.Define(Auto,Auto),
														Children =
														{
															new Label
															{
																// Of the three banners, only this one reacts to
																// touch: WithNativeTouchEffect runs
																// ShowDisableDeeplinkingInstructionsCommand when it
																// is tapped.
																FontSize	= 25 * Styles.FontSizeMultiplier,
																FontFamily	= "fa6-regular",
																TextColor	= BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.TextColour,
																Text		= "\uf0eb"
															}
															.Padding(15)
															.Right()
															.TextRight()
															.Top(),

															new Label
															{
																FontSize	= 16 * Styles.FontSizeMultiplier,
																TextColor	= BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.TextColour,
																Text		= "braraRen is configured to automatically open eScripts when tapping SMS/Email links. Tap to learn how to disable this behaviour."
															}
															.Center()
															.TextCenter()
															.Left()
															.TextLeft()
															.Padding(4,10)
															.Column(1),
														}
													},
											}
											.Margin(20,-10)
											.WithNativeTouchEffect(ViewModel.ShowDisableDeeplinkingInstructionsCommand)
											.Assign(out HowToDisableDeeplinkingInfoView),

											new BoxView
											{

											}.Height(12),

											new HighlightView
											{
												Opacity		= 0,
												BorderColor	= Styles.AppColours.Accent,
												Colour		= Styles.AppColours.Accent,
												Content		=
													new Grid
													{
														ColumnSpacing		= 0,
														ColumnDefinitions	= Columns.Define(Auto,Auto),
														Children =
														{
															new Label
															{
																FontSize	= 25 * Styles.FontSizeMultiplier,
																FontFamily	= "fa6-regular",
																TextColor	= BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.TextColour,
																Text		= "\uf0eb"
															}
															.Padding(15)
															.Right()
															.TextRight()
															.Top(),

															new Label
															{
																FontSize	= 16 * Styles.FontSizeMultiplier,
																TextColor	= BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.TextColour,
																Text		= "If you entered this token from a paper eScript, please keep it in a secure place or properly dispose of it to prevent misuse.\r\n"
															}
															.Center()
															.TextCenter()
															.Left()
															.TextLeft()
															.Padding(4,10)
															.Column(1),
														}
													},
											}
											.Margin(20,-10)
											.Assign(out PaperEscriptWarningView),
										}
									}
									.Row(LookupTokenPageRows.InformationBar),

									new Frame
									{
										Opacity		= 0,
										Content		= new Label { LineHeight = 1.25 }.Assign(out TokenInfoLabel).Left().TextLeft()
									}
									.Paddings(15,5,15,10)
									.Row(LookupTokenPageRows.TokenData)
									.Assign(out TokenInfoView)
									.Margin(20 * Styles.FontSizeMultiplier),
								}
							}
					},

					BottomActionPanel()
					.Row(1),

					new BoxView
					{
						BackgroundColor	= Styles.AppColours.CardColour,
						TranslationY	= 200,
					}
					.Row(2)
					.Assign(out BottomSafeAreaView)
				}
			};

		// WhereNotNull drops cleared images, and SelectMany waits on each SetImage task.
		// ObserveOn(MainThread) is there because the QR view is touched. The subscription is
		// disposed together with the view model's Disposables.
		ViewModel.WhenAnyValue(x => x.QRImage)
			.WhereNotNull()
			.ObserveOn(MainThread)
			.SelectMany(x => QRView.SetImage(x))
			.Subscribe()
			.DisposeWith(ViewModel.Disposables);

		// Null responses are let through on purpose, because SetPrescriptionData treats null as
		// the signal to return to the loading state. Each response is handled on the main thread.
		ViewModel.WhenAnyValue(x => x.TokenLookupResponse)
			.ObserveOn(MainThread)
			.SelectMany(SetPrescriptionData)
			.Subscribe()
			.DisposeWith(ViewModel.Disposables);

		// The ingestion method and the modal flag are paired, and DistinctUntilChanged updates the
		// header only when that pair changes. The modal check comes first, so a modal deep link
		// shows a close button even though its method is DeepLink.
		this.WhenAnyValue(x => x.ViewModel.IngestionMethod, x => x.ViewModel.PresentingModallyFromDeepLink, (method, isModalDeeplink) => (method, isModalDeeplink))
			.DistinctUntilChanged()
			.Subscribe(x =>
			{
				if (x.Item2 || x.Item1 == TokenIngestionMethod.ScanQrCode)
				{
					TopHeaderBackButtonView.SetGlyph("close");
					TopHeaderBackButtonView.Command = ViewModel.BackCommand;
				}
				else
				if (x.Item1 == TokenIngestionMethod.DeepLink)
				{
					// For a non-modal deep link the back button is hidden and no command is
					// assigned to it.
					TopHeaderBackButtonView.IsVisible = false;
				}
				else
				{
					TopHeaderBackButtonView.SetGlyph("chevron-left");
					TopHeaderBackButtonView.Command = ViewModel.BackCommand;
				}
			});
	}

	/// <summary>
	/// The panel's five buttons all start hidden, and the panel starts 200 units down
	/// (TranslationY). It is stored in BottomFrame so SetPrescriptionData can slide it to 0 and
	/// back. Each BindCommand passes a null parameterPath, so no command parameter is bound.
	/// </summary>
	private ContentView BottomActionPanel()
	{
		return
			new ContentView
			{
				Padding			= new Thickness(20, 10, 20, 0).Multiply(Styles.SpacingMultiplier),
				BackgroundColor	= Color.White,
				Content =
					new StackLayout
					{
						Children =
						{
							new Button
							{
								Text			= "Add to medication list",
								IsVisible		= false,
								BackgroundColor	= Color.White,
								TextColor		= Styles.AppColours.Accent,
								BorderWidth		= 1,
								BorderColor		= Styles.AppColours.Accent
							}
							.BindCommand(nameof(ViewModel.AddToMedsListCommand), parameterPath: null)
							.Assign(out AddToMedsButton),

							new Button
							{
								Text			= "Share",
								IsVisible		= false,
								BackgroundColor	= Color.White,
								TextColor		= Styles.AppColours.Accent,
								BorderWidth		= 1,
								BorderColor		= Styles.AppColours.Accent
							}
							.BindCommand(nameof(ViewModel.ShareCommand), parameterPath: null)
							.Assign(out ShareButton),

							new Button
							{
								Text		= "Order now",
								IsVisible	= false,
							}
							.BindCommand(nameof(ViewModel.OrderNowCommand), parameterPath: null)
							.Assign(out OrderNowButton),

							new Button
							{
								Text		= "Try again",
								IsVisible	= false,
							}
							.BindCommand(nameof(ViewModel.TryAgainCommand), parameterPath: null)
							.Assign(out TryAgainButton),

							new Button
							{
								Text			= "Close",
								IsVisible		= false,
								BackgroundColor	= Color.White,
								TextColor		= Styles.AppColours.Accent,
								BorderWidth		= 1,
								BorderColor		= Styles.AppColours.Accent
							}
							.BindCommand(nameof(ViewModel.BackCommand), parameterPath: null)
							.Assign(out GoBackButton)
						}
					},
				TranslationY	= 200
			}
			.Assign(out BottomFrame);
	}

	/// <summary>
	/// Returns Unit so the method fits into the SelectMany of the response subscription.
	/// </summary>
	private async Task<Unit> SetPrescriptionData(PerformTokenLookupResponseDTO? response)
	{
		if (response is null)
		{
			// These fades (250 ms) and slides (333 ms, CubicIn) run together, and the method waits
			// for all of them before returning.
			await Task.WhenAll
			(
				QRView.FadeTo(0.5, 250),
				LoadingIndicator.FadeTo(1, 250),
				ErrorView.FadeTo(0, 250),
				TokenInfoView.FadeTo(0, 250),
				InfoView.FadeTo(0, 250),
				BottomFrame.TranslateTo(0, 200, 333, Easing.CubicIn),
				BottomSafeAreaView.TranslateTo(0, 200, 333, Easing.CubicIn)
			);

			return Unit.Default;
		}

		// Any outcome other than Found counts as an error, including FailureQrCodeIncomplete.
		var isError							= response.Outcome != PerformTokenLookupOutcome.Found;
		var isSuccess						= !isError;
		// The banner flags come only from the ingestion method and the platform. For example, a
		// DeepLink on iOS shows both the info banner and the disable-deeplinking banner, but on
		// Android only the info banner. A QrCodeReader method shows the paper eScript warning.
		var isManualIngestion				= ViewModel.IngestionMethod == TokenIngestionMethod.DeepLink;
		var isManualIngestionOnDevice		= ViewModel.IngestionMethod == TokenIngestionMethod.DeepLink && !IsAndroid;
		var isTokenReadFromPaperPrescript	= ViewModel.IngestionMethod == TokenIngestionMethod.QrCodeReader;
		// Share is offered only when the token was found and the method is ScanQrCode.
		var isLookupResponsePrinted			= response.Outcome == PerformTokenLookupOutcome.Found && ViewModel.IngestionMethod == TokenIngestionMethod.ScanQrCode;

		if (isError)
		{
			// On error the QR image is replaced through the view model with "NO TOKEN": black for
			// an incomplete QR code, red for any other failure. The new image then comes back
			// through the QRImage subscription.
			ViewModel.SetQRImage("NO TOKEN", response.Outcome == PerformTokenLookupOutcome.FailureQrCodeIncomplete ? Color.Black : Styles.AppColours.SELREFENRed);
		}

		// The loading indicator fully fades out before any panel or button state changes.
		await LoadingIndicator.FadeTo(0, 250);

		var	prescript = response.Payload;

		if (isSuccess)
		{
			// Payload is assumed non-null when the outcome is Found. The generic-name size is cast
			// to int, so a font multiplier of 1.2 gives 28.8, which becomes 28.
			TokenInfoLabel.FormattedText =
				Run.Concat
					(
						Run.Bold(prescript!.GenericName, (int)(24 * Styles.FontSizeMultiplier)),
						Run.NewLine(),
						Run.Normal(prescript.BrandName + " " + prescript.MedicationForm + " " + prescript.MedicationStrength + " " + prescript.Quantity),
						Run.NewLine(),
						Run.Normal("Repeats: "),
						Run.Bold(ViewModel.GetScriptRepeatsMessage()),
						Run.NewLine(),
						Run.Normal("Prescribed on: "),
						Run.Bold(prescript.DatePrescribed.ToDateTimeUnspecified().ToShortDateString()),
						Run.NewLine(),
						Run.Normal("Prescribed for: "),
						Run.Bold(prescript.Patient.GivenName + " " + prescript.Patient.FamilyName)
					)
					.ToFormattedString(false);
		}

		// IsVisible is set before the fades so hidden panels take no layout space. Error and token
		// panels are mutually exclusive because isSuccess is the negation of isError.
		ErrorView.IsVisible					= isError;
		TokenInfoView.IsVisible				= isSuccess;
		InfoView.IsVisible					= isManualIngestion;
		HowToDisableDeeplinkingInfoView.IsVisible = isManualIngestionOnDevice;
		PaperEscriptWarningView.IsVisible	= isTokenReadFromPaperPrescript;
		GoBackButton.IsVisible				= isError;

		// Order now shows on success when the page is modal from a deep link or the method is not
		// DeepLink. A non-modal deep link therefore shows Add to medication list but not Order
		// now.
		OrderNowButton.IsVisible			= isSuccess && (ViewModel.PresentingModallyFromDeepLink || ViewModel.IngestionMethod != TokenIngestionMethod.DeepLink);
		// The button is enabled only for the exact status "Active". On an error Payload may be
		// null, and the null-conditional then makes the comparison false.
		OrderNowButton.IsEnabled			= prescript?.Status == "Active";
		// The style follows the enabled state, so an active script after an inactive one gets
		// the normal style back.
		if (prescript?.Status != "Active")
		{
			OrderNowButton.SetStyle(SelrefenButtonStyle.Disabled);
		}
		else
		{
			OrderNowButton.SetStyle(SelrefenButtonStyle.Primary);
		}

		// A ScanQrCode success shows Order now and Share but not Add to medication list.
		AddToMedsButton.IsVisible			= isSuccess && ViewModel.IngestionMethod != TokenIngestionMethod.ScanQrCode;
		TryAgainButton.IsVisible			= isError;

		ShareButton.IsVisible				= isLookupResponsePrinted;

		// The fallback text is used when ErrorInfo, its Message, or a whitespace-only Message is
		// present. The text is set on success too, but ErrorView stays hidden then.
		var	errorMessage =
			string.IsNullOrWhiteSpace(response?.ErrorInfo?.Message)
				? "An unexpected error occurred when looking up your token. The eScript services might be unavailable.\r\nPlease try again later."
				: response.ErrorInfo.Message;

		ErrorLabel.Text	= errorMessage;

		// Each fade target mirrors the IsVisible flag set above. The bottom panel and safe-area
		// filler slide up to 0 with CubicOut while the QR view returns to full opacity.
		await Task.WhenAll
		(
			QRView.FadeTo(1, 250),
			ErrorView.FadeTo(isError ? 1 : 0, 250),
			TokenInfoView.FadeTo(isSuccess ? 1 : 0, 250),
			InfoView.FadeTo(isManualIngestion ? 1 : 0, 250),
			HowToDisableDeeplinkingInfoView.FadeTo(isManualIngestionOnDevice ? 1 : 0, 250),
			PaperEscriptWarningView.FadeTo(isTokenReadFromPaperPrescript ? 1 : 0, 250),
			BottomFrame.TranslateTo(0, 0, 333, Easing.CubicOut),
			BottomSafeAreaView.TranslateTo(0, 0, 333, Easing.CubicOut)
		);

		return Unit.Default;
	}
}
