using Android.App;
using Android.Content.PM;
using Xamarin.Essentials;

namespace BraraRen.Mobile.Android.Activities
{
	[Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
	[IntentFilter(new[] { global::Android.Content.Intent.ActionView },
		Categories = new[] { global::Android.Content.Intent.CategoryDefault, global::Android.Content.Intent.CategoryBrowsable },
		DataScheme = "brararen",
		DataHost = "sign-in-callback")]
	public class WebAuthenticationCallbackActivity : WebAuthenticatorCallbackActivity
	{

	}
}
