using XLabs.Platform.Device;
using GallaLor.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(DisplayExtension))]

namespace GallaLor.Droid
{
	/// <summary>
	/// Display Extension for Android
	/// </summary>
	public class DisplayExtension : IDisplayExtension
	{
		public DisplayExtension ()
		{
		}

		/// <summary>
		/// Only Density returns data. The orientation setters leave the orientation unchanged.
		/// </summary>
		public float Density {
			get {
				return Display.Metrics.Density;
			}
		}

		/// <summary>
		/// Sets the screen orientation to landscape.
		/// </summary>
		public void SetLandscape ()
		{
			// DO NOTHING
		}

		/// <summary>
		/// Sets the screen orientation to portrait.
		/// </summary>
		public void SetPortrait ()
		{
			// DO NOTHING
		}
	}
}
