/*
 * Forms dependency service that reports device and app facts on Android. These are the Secure
 * AndroidId, package name, and version name and code from the package manager. Screen size comes
 * from the XLabs IDevice resolved through its IoC Resolver, along with Build model, manufacturer
 * and OS release.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using XLabs.Ioc;
using XLabs.Platform.Device;
using Xamarin.Forms;
using GallaLor.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(InfoService))]
namespace GallaLor.Droid.Services{
	public class InfoService : IInfoService
	{
		public InfoService()
		{
		}


		public string DeviceId
		{
			get
			{
				return Settings.Secure.GetString(Forms.Context.ContentResolver, Settings.Secure.AndroidId);
			}
		}


		public string PackageName
		{
			get
			{
				return Forms.Context.PackageName;
			}
		}

		public string AppVersionName
		{
			get
			{
				var context = Forms.Context;
				return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
			}
		}

		public string AppVersionCode
		{
			get
			{
				var context = Forms.Context;
				// VersionCode is an integer, so it is formatted for this string property.
				return string.Format("{0}", context.PackageManager.GetPackageInfo (context.PackageName, 0).VersionCode);
			}
		}


		public double DeviceScreenWidth
		{
			get
			{
				var device = Resolver.Resolve<IDevice> ();

				return device.Display.Width;
			}
		}

		public double DeviceScreenHeight
		{
			get
			{
				var device = Resolver.Resolve<IDevice> ();

				return device.Display.Height;
			}
		}

		public string DeviceModel
		{
			get
			{
				return Build.Model;
			}
		}

		public string DeviceVendor
		{
			get
			{
				return Build.Manufacturer;
			}
		}

		public string SystemName
		{
			get
			{
				// The Device.OS check yields "iOS" only on iOS, so this Android service reports
				// "Android".
				return Device.OS == TargetPlatform.iOS ? "iOS" : "Android";
			}
		}

		public string SystemVersion
		{
			get
			{
				return Android.OS.Build.VERSION.Release;
			}
		}


	}
}
