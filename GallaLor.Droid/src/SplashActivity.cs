using Android.App;
using Android.OS;

namespace GallaLor.Droid
{
	/// <summary>
	/// The launcher: shows the splash theme while MainActivity starts.
	/// </summary>
	[Activity(Label = "GallaLor Usato", Icon = "@drawable/icon", Theme = "@style/SplashTheme", MainLauncher = true)]
	public class SplashActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			StartActivity(typeof(MainActivity));
			Finish();
		}
	}
}
