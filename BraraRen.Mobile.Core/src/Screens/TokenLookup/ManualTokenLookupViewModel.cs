/*
 * Drives manual entry of an eScript token: the user types or pastes a token, and a valid-looking
 * one is sent to the lookup page. Every change to Token recomputes CanDoLookup through the lookup
 * service's validity check. Pasting extracts the token from the clipboard text, shows it, waits
 * half a second and then runs the same lookup path as typing. Services are held as Lazy values and
 * resolved on first use, and debug actions fill Token or the clipboard with test tokens for each
 * status.
 */
using DryIoc;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.TestToken;
using BraraRen.Mobile.Core.Services.TokenLookup;
using BraraRen.Mobile.Core.Style;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Prism.Events;

namespace BraraRen.Mobile.Core.Screens.TokenLookup
{
	public class ManualTokenLookupViewModel :ViewModelBase, IExposeDebugActions
	{
		private readonly Lazy<ITokenLookupService> _tokenLookupServiceFactory;
		private readonly Lazy<IMobileDialogService> _dialogServiceFactory;
		private readonly Lazy<ITestTokenService> _testTokenServiceFactory;
		private readonly Lazy<IClipboard> _clipboardFactory;
		private readonly Lazy<IBrowser> _browserFactory;

		protected ITokenLookupService TokenLookupService => _tokenLookupServiceFactory.Value;
		protected IMobileDialogService DialogService => _dialogServiceFactory.Value;
		protected ITestTokenService TestTokenService => _testTokenServiceFactory.Value;
		protected IClipboard Clipboard => _clipboardFactory.Value;
		protected IBrowser Browser => _browserFactory.Value;

		public ManualTokenLookupViewModel(
			Lazy<ILogger> loggerFactory,
			Lazy<INavigationService> navigationServiceFactory,
			Lazy<ITokenLookupService> tokenLookupServiceFactory,
			Lazy<IMobileDialogService> dialogServiceFactory,
			Lazy<ITestTokenService> testTokenServiceFactory,
			Lazy<IClipboard> clipboardFactory,
			Lazy<IBrowser> browserFactory) : base(loggerFactory, navigationServiceFactory)
		{
			_tokenLookupServiceFactory = tokenLookupServiceFactory;
			_dialogServiceFactory = dialogServiceFactory;
			_testTokenServiceFactory = testTokenServiceFactory;
			_clipboardFactory = clipboardFactory;
			_browserFactory = browserFactory;

			LearnMoreCommand = CreateCommand(LearnMoreImpl);
			DoTokenLookupCommand = CreateCommand(DoTokenLookup);
			PasteFromClipboardCommand = CreateCommand(PasteFromClipboard);


			// Token verification
			this.WhenAnyValue(x => x.Token)
				.Select(x => TokenLookupService.CouldBeValidEscript(x, out _))
				.Subscribe(x => CanDoLookup = x);

		}

		private Task LearnMoreImpl(CancellationToken arg)
		{
			var url = "https://pharmacy.example/join/escripts";

			// Opens the information page in the system-preferred browser as a page sheet with its
			// title visible, tinted with the app's accent and text-on-primary colours.
			return Browser.OpenAsync(url, new BrowserLaunchOptions
			{
				LaunchMode = BrowserLaunchMode.SystemPreferred,
				Flags = BrowserLaunchFlags.PresentAsPageSheet,
				TitleMode = BrowserTitleMode.Show,

				PreferredToolbarColor = Style.Styles.Instance.AppColours.Accent,
				PreferredControlColor = Style.Styles.Instance.AppColours.TextOnPrimaryColour
			});
		}

		private bool _canDoLookup;
		public bool CanDoLookup
		{
			get => _canDoLookup;
			set => RaiseAndSetIfChanged(ref _canDoLookup, value);
		}

		private string _token;
		public string Token
		{
			get => _token;
			set => RaiseAndSetIfChanged(ref _token, value);
		}

		public string Url { get; set; }



		public ReactiveUI.ReactiveCommand<Unit, Unit> LearnMoreCommand { get; set; }

		public ReactiveUI.ReactiveCommand<Unit, Unit> DoTokenLookupCommand { get; set; }

		public async Task DoTokenLookup(CancellationToken cancellationToken)
		{
			// Blank or whitespace input ends the lookup without a prompt.
			if (string.IsNullOrWhiteSpace(Token))
				return;

			if (!TokenLookupService.CouldBeValidEscript(Token, out _))
			{
				// A token that fails the check still goes through if the user confirms; the lookup
				// continues only when the alert returns true.
				if (!await DialogService
					.DisplayNativeAlertAsync("Are you sure?", "That doesn't look like a valid eScript token.", "Look it up anyway", "Cancel"))
					return;
			}

			// The ingestion method tells the lookup page the token came from manual entry, which
			// holds for both typing and pasting.
			await NavigationService.NavigateAsync("LookupTokenPage", ("token", Token), ("token-ingestion-method", DTO.TokenLookup.TokenIngestionMethod.ManualEntry));
		}


		public ReactiveUI.ReactiveCommand<Unit, Unit> PasteFromClipboardCommand { get; set; }

		public async Task PasteFromClipboard(CancellationToken canceller = default)
		{
			// Trimming removes surrounding whitespace from the pasted text; an empty clipboard
			// leaves clipboard null, and that null goes to the validity check as it is.
			var clipboard = (await GetClipboard())?.Trim();

			if (!TokenLookupService.CouldBeValidEscript(clipboard, out var token))
			{
				await DialogService.Alert("Invalid clipboard contents", "It doesn't seem like your clipboard contained a valid eScript token", "Ok");
			}
			else
			{
				// Url keeps the raw clipboard text, while Token gets only the token the check
				// above extracted from it.
				Url = clipboard;

				// Update the token after setting the url.
				Token = token;
				// The pause leaves the pasted token on screen before navigating; cancelling ends
				// the method here with an exception instead of running the lookup.
				await Task.Delay(TimeSpan.FromSeconds(0.5), canceller);
				await DoTokenLookup(canceller);
			}
				
		}

		public async Task<List<MagicDebugActionBase>> GetDebugActions()
		{
			// Builds three actions for each of the four statuses, twelve in all: fill Token, copy
			// the token to the clipboard, or copy the token's URL to the clipboard.
			return new[]
			{
				"Active",
				"Expired",
				"Dispensed",
				"Cancelled"
			}
			.SelectMany<string, MagicDebugAction>(x =>
			{
				return new[]
				{
					new MagicDebugAction(x, async () =>
					{
						Token = TestTokenService.GetToken(x);
					}),
					new MagicDebugAction(x + " (Clipboard)", () => SetClipboard(TestTokenService.GetToken(x))),
					new MagicDebugAction(x + " url (Clipboard)", () => SetClipboard(TestTokenService.GetTokenUrl(x))),
				};
			})
			.OfType<MagicDebugActionBase>()
			.ToList();
		}

		private Task SetClipboard(string text)
		{
			return Clipboard.SetTextAsync(text);
		}

		private Task<string> GetClipboard()
		{
			return Clipboard.GetTextAsync();
		}
	}
}
