/*
 * Registers with the Forms dependency service an IBaseUrl whose Get returns the Android asset
 * folder's file URL.
 */
using Xamarin.Forms;
using GallaLor.Droid;


[assembly: Dependency(typeof(BaseUrl_Android))]
namespace GallaLor.Droid
{
	public class BaseUrl_Android : IBaseUrl
	{
		public BaseUrl_Android ()
		{
		}
		public string Get ()
		{
			return "file:///android_asset";
		}
	}
}
