// Stand-in for XLabs' Android members: the device (display, network, phone), the application activity and the
// extended entry renderer.
using Android.Util;
using AndroidHost;
using XLabs.Platform.Services;

namespace XLabs.Forms
{
	public class XFormsApplicationDroid : Xamarin.Forms.Platform.Android.FormsApplicationActivity
	{
	}
}

namespace XLabs.Forms.Controls
{
	public class ExtendedEntryRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
	{
	}
}

namespace XLabs.Platform.Device
{
	public class Display : IDisplay
	{
		public static DisplayMetrics Metrics => HostDevice.Current.Metrics;

		public int Width => Metrics.WidthPixels;

		public int Height => Metrics.HeightPixels;
	}

	public class AndroidDevice : IDevice
	{
		public static AndroidDevice CurrentDevice { get; } = new AndroidDevice();

		public string Id => HostDevice.Current.Serial;

		public IDisplay Display { get; } = new Display();

		public IPhoneService PhoneService { get; } = new DevicePhoneService();

		public INetwork Network { get; } = new DeviceNetwork();

		class DevicePhoneService : IPhoneService
		{
			/// <summary>
			/// The number is only recorded on the host device, whereas XLabs' phone service starts
			/// a call.
			/// </summary>
			public void DialNumber(string number) => HostDevice.Current.Dialled.Add(number);
		}

		class DeviceNetwork : INetwork
		{
		}
	}
}
