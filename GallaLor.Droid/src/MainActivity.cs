/*
 * Hosts the Android side of the Forms app: OnCreate initialises Forms and maps, sets up an XLabs
 * IoC resolver if none exists, installs a TLS certificate callback and optional crash reporting,
 * then loads App. The two permission methods ask for the same storage and accounts permissions,
 * each with its own request code, so results that arrive later can be told apart.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using PCLCrypto;

using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GallaLor.Droid
{
	[Activity (Label = "GallaLor Usato", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class MainActivity : XLabs.Forms.XFormsApplicationDroid, IPermissionChecker
    {
        /// <summary>
        /// Request code used by permissionWrite.
        /// </summary>
        private const int WriteExternalStorage = 2;
        /// <summary>
        /// Request code used by askPermission.
        /// </summary>
        private const int WriteExternalStorageId = 3;

        protected override void OnCreate(Bundle bundle)
        {

			base.OnCreate (bundle);
            ActionBar.SetIcon(Android.Resource.Color.Transparent);

            Forms.Init (this, bundle);
			FormsMaps.Init (this, bundle);
			// Copies each view's non-blank StyleId into the native view's ContentDescription,
			// exposing it at the native level.
			Forms.ViewInitialized += (object sender, ViewInitializedEventArgs e) => {
				if (!string.IsNullOrWhiteSpace (e.View.StyleId)) {
					e.NativeView.ContentDescription = e.View.StyleId;
				}
			};

			// Registers services only when no resolver exists yet, leaving one set earlier in
			// place.
			if (!XLabs.Ioc.Resolver.IsSet) {
				this.SetIoc ();
			}

                // Accepts a server certificate only when one is given and .NET reports no policy
                // errors; any chain or name error rejects the connection.
                ServicePointManager.ServerCertificateValidationCallback += delegate (object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
                    if (cert != null && sslPolicyErrors == SslPolicyErrors.None)
                    {
                        return true;
                    }

                    return false;
                };


            if (ConfigProperties.CRASHREPORT_ENABLED)
            {
                // Attached before Initialize; when the pending report comes from a startup crash
                // it is purged, and the handler blocks via Wait until that finishes.
                Xamarin.Insights.HasPendingCrashReport += (sender, isStartupCrash) =>
                {
                    if (isStartupCrash)
                    {
                        Xamarin.Insights.PurgePendingCrashReports().Wait();
                    }
                };
                Xamarin.Insights.Initialize(ConfigProperties.CRASH_REPORT_KEY_ANDR, Forms.Context);
            }

            // Runs last, after Forms, maps and the resolver are ready, since App may use them.
            LoadApplication (new App ());
        }




        private void SetIoc()
		{
			var container = new XLabs.Ioc.SimpleContainer();
			container.Register<XLabs.Platform.Device.IDevice>((t) => XLabs.Platform.Device.AndroidDevice.CurrentDevice);
			// Display and Network are resolved through IDevice, so both come from the same current
			// device.
			container.Register<XLabs.Platform.Device.IDisplay>((t) => t.Resolve<XLabs.Platform.Device.IDevice>().Display);
			container.Register<XLabs.Platform.Services.INetwork>((t) => t.Resolve<XLabs.Platform.Device.IDevice>().Network);
			container.Register<XLabs.Serialization.IJsonSerializer, XLabs.Serialization.JsonNET.JsonSerializer>();
			XLabs.Ioc.Resolver.SetResolver(container.GetResolver());
		}

        /// <summary>
        /// Requests the permissions only when read access is not granted; any exception from the
        /// request is swallowed and nothing is returned, so the answer arrives later with request
        /// code 2.
        /// </summary>
        public void permissionWrite()
		{
			if (CheckSelfPermission (Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted) 
			{
				try {
						RequestPermissions (new[] { 
							Android.Manifest.Permission.ReadExternalStorage,
							Android.Manifest.Permission.WriteExternalStorage,
							Android.Manifest.Permission.GetAccounts }, WriteExternalStorage);
                }
                catch (Exception)
                {
                }
			} 
			else 
			{
			}
        }

		public bool askPermission()
		{
			// Devices whose Id, upper-cased, equals this fixed string skip all checks and report
			// true.
			if (XLabs.Ioc.Resolver.Resolve<XLabs.Platform.Device.IDevice> () .Id.ToUpper ().Equals ("0123456789ABCDEF"))
				return true;

			// Below Android 6.0 (M) permissions are granted at install, so true is returned.
			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M) {
				if (CheckSelfPermission (Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted) {
					try {
						RequestPermissions (new[] { 
							Android.Manifest.Permission.ReadExternalStorage,
							Android.Manifest.Permission.WriteExternalStorage,
							Android.Manifest.Permission.GetAccounts }, WriteExternalStorageId);
                    }
                    catch (Exception)
                    {
                    }
				} else {
					return true;
				}
			} else {
				return true;
			}
			// Reached only after a request was issued or threw, so false means the permission is
			// not yet known to be held.
			return false;
		}
	}
}
