using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using GallaLor;
using Xamarin.Forms;

namespace GallaLor.Droid
{
	/// <summary>
	/// Opens for gallalor: links. It stores the full link on SessionObject before starting
	/// MainActivity.
	/// </summary>
	[Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "NotificationActivity", Icon = "@drawable/icon", Theme = "@style/SplashTheme")]
	[IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme ="gallalor", DataHost ="")]
	public class NotificationActivity: Activity
	{
		public NotificationActivity()
		{
		}

		protected override void OnCreate(Bundle bundle){
			base.OnCreate(bundle);
			// SessionObject reaches the app's storage, which needs Forms even when a link starts the app.
			Forms.Init(this, bundle);
			// DataString is null when there is no data URI.
			SessionObject.Instance.OpenUrl = Intent.DataString;
			this.StartActivity (typeof(MainActivity));
		}
	}
}
