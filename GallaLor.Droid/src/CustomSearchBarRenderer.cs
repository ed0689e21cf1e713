/*
 * Replaces the renderer for every Xamarin.Forms SearchBar on Android and restyles the native
 * SearchView. The view stays expanded and its inner plate turns white. The query text is black,
 * centered, 16 dip and fills the bar's height, with a gray hint. The magnifier icon shrinks to
 * zero size, and the whole view gets the search_bar_background drawable.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using GallaLor;
using GallaLor.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(CustomSearchBarRenderer))]
namespace GallaLor.Droid
{
	public class CustomSearchBarRenderer : SearchBarRenderer
	{
		public CustomSearchBarRenderer()
			: base()
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
		{
			base.OnElementChanged(e);

			var searchView = Control;
			// Passing false keeps the text field shown rather than collapsing the view to an icon.
			searchView.SetIconifiedByDefault(false);
			// The inner parts are found by their framework resource names at run time, and the
			// null checks below skip any part that is not found.
			var plateID = searchView.Context.Resources.GetIdentifier("android:id/search_plate", null, null);
			var searchTextID = searchView.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
			var magIconID = searchView.Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null);


			var searchPlate = searchView.FindViewById(plateID);
			if (searchPlate != null)
				searchPlate.SetBackgroundColor(Android.Graphics.Color.White);

			var searchText = (TextView)searchView.FindViewById(searchTextID);
			if (searchText != null)
			{
				searchText.SetTextColor(Android.Graphics.Color.Black);
				LinearLayout.LayoutParams ll = (LinearLayout.LayoutParams)searchText.LayoutParameters;
				ll.Height = LinearLayout.LayoutParams.MatchParent;
				searchText.LayoutParameters = ll;

				searchText.TextAlignment = Android.Views.TextAlignment.Center;
				searchText.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);
				searchText.SetHintTextColor(Android.Graphics.Color.Gray);

			}
			var magImage = (ImageView)searchView.FindViewById(magIconID);
			if (magImage != null)
			{
				// A 0 by 0 layout keeps the icon in the hierarchy but takes away its space.
				magImage.LayoutParameters = new LinearLayout.LayoutParams(0, 0);

			}
			searchView.SetBackgroundResource(Resource.Drawable.search_bar_background);
		}


	}
}
