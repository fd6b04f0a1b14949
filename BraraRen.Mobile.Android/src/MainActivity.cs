using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using BranchXamarinSDK;

using BraraRen.Mobile.Core;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;

using Plugin.PushNotification;

using Xamarin.Forms.Platform.Android;

namespace BraraRen.Mobile.Android;

/// <summary>
/// The launcher activity: starts Xamarin.Forms with the app built on the container MobileApplication
/// made, and hands the intents it gets to the app: a tapped notification to the push plugin, a link to
/// Branch (and, through Xamarin.Forms, to App.OnAppLinkRequestReceived). Every touch restarts the
/// app's inactivity timer.
/// </summary>
[Activity(Label = "braraRen", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
[IntentFilter(new[] { Intent.ActionView },
	Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
	DataSchemes = new[] { "https" },
	DataHosts = new[]
		{
		"dev-links.example", "pharmacy-online.example", "app-links.example", "pharmacy-shop.example",
		"ausscripts-int.medisecure.com.au", "ausscripts.medisecure.com.au", "ausscripts.erx.com.au",
		"egw-etp-int-qrcode-web-au-se.azurewebsites.net",
		},
	AutoVerify = true)]
public class MainActivity : FormsAppCompatActivity
	{
	protected override void OnCreate(Bundle savedInstanceState)
		{
		base.OnCreate(savedInstanceState);

		// The pages that observe on the main thread use this context (Android's main looper).
		BasePage.MainThread = System.Threading.SynchronizationContext.Current;
		global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
		global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
		LoadApplication(new App(MobileApplication.Container));

		HandleIntent(Intent);
		}

	protected override void OnNewIntent(Intent intent)
		{
		base.OnNewIntent(intent);
		HandleIntent(intent);
		}

	public override void OnUserInteraction()
		{
		base.OnUserInteraction();
		(global::Xamarin.Forms.Application.Current as App)?.OnInteraction();
		}

	private void HandleIntent(Intent intent)
		{
		PushNotificationManager.ProcessIntent(this, intent);
		if (intent?.Data != null)
			BranchAndroid.getInstance().SetNewUrl(intent.Data);
		}
	}
