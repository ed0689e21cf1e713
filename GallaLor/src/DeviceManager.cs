/*
 * Reports screen size: the Scroll getters return the XLabs display's raw Width and Height,
 * getDensity reads IDisplayExtension through DependencyService, and getWidth and getHeight divide
 * the raw values by that density except on Windows Phone. The XLabs Resolver needs a registered
 * IDevice before these calls.
 */
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;

namespace GallaLor
{
	public class DeviceManager 
	{
		public DeviceManager ()
		{

		}

		public static float getWidthScroll()
		{
			IDevice device = Resolver.Resolve<XLabs.Platform.Device.IDevice>();
			IDisplay pInfo = device.Display;

			return pInfo.Width;
		}

		public static float getDensity()
		{
			return DependencyService.Get<IDisplayExtension>().Density;
		}

		public static float getHeightScroll()
		{
			IDevice device = Resolver.Resolve<XLabs.Platform.Device.IDevice>();
			IDisplay pInfo = device.Display;

			return pInfo.Height;

		}

		/// <summary>
		/// Example: a raw height of 1920 with density 3 gives 1920 / 3 = 640; a density of 0 gives
		/// float infinity.
		/// </summary>
		public static float getHeight()
		{ 

			float density = Device.OnPlatform<float>(
				DependencyService.Get<IDisplayExtension>().Density,
				DependencyService.Get<IDisplayExtension>().Density,
				DependencyService.Get<IDisplayExtension>().Density);

			if(Xamarin.Forms.Device.OS != TargetPlatform.WinPhone) {
				return getHeightScroll () / density;
			}
			else
			{
				return getHeightScroll();
			}
		}

		public static float getWidth()
		{ 

			float density = Device.OnPlatform<float>(
				DependencyService.Get<IDisplayExtension>().Density,
				DependencyService.Get<IDisplayExtension>().Density,
				DependencyService.Get<IDisplayExtension>().Density);

			if(Xamarin.Forms.Device.OS != TargetPlatform.WinPhone) {
				return getWidthScroll () / density;
			}
			else
			{
				// On Windows Phone the raw width is returned unscaled but capped at 480, so a raw
				// 768 becomes 480.
				if (Device.OS == TargetPlatform.WinPhone && getWidthScroll () > 480) {
					return 480;
				} else {
					return getWidthScroll ();
				}
			}
		}
	}
}
