/*
 * Builds a page that shows the promotions address from ConfigProperties.URL_CONDIZIONI in a
 * full-size web view, laid over a centred spinner that the web view's navigation events start and
 * stop.
 */
using Xamarin.Forms;

namespace GallaLor
{
	/// <summary>
	/// Shows the URL_CONDIZIONI page (promotions and news) with a spinner that runs while the page
	/// loads.
	/// </summary>
	public class CondizioniWebViewPage : ContentPage
	{
		protected GallaLor.Utils.WebViewUnsafe webView;
		protected ActivityIndicator activityIndicator;

		public CondizioniWebViewPage()
		{
			activityIndicator = new ActivityIndicator { IsRunning = true, IsVisible = true, HeightRequest = 40 };
			webView = new GallaLor.Utils.WebViewUnsafe { Source = ConfigProperties.URL_CONDIZIONI };
			// Navigating turns the spinner on and Navigated turns it off, so a link followed
			// inside the page shows the spinner again until the next page arrives.
			webView.Navigating += (s, e) => activityIndicator.IsRunning = activityIndicator.IsVisible = true;
			webView.Navigated += (s, e) => activityIndicator.IsRunning = activityIndicator.IsVisible = false;

			var layout = new RelativeLayout();
			// The spinner's row starts at half the parent's height less 20, which is half the
			// indicator's 40-unit HeightRequest, so the indicator sits in the vertical middle.
			layout.Children.Add(new StackLayout { Children = { activityIndicator }, HorizontalOptions = LayoutOptions.CenterAndExpand },
				Constraint.Constant(0),
				Constraint.RelativeToParent(parent => parent.Height / 2 - 20),
				Constraint.RelativeToParent(parent => parent.Width),
				Constraint.RelativeToParent(parent => parent.Height));
			layout.Children.Add(webView,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent(parent => parent.Width),
				Constraint.RelativeToParent(parent => parent.Height));
			Content = layout;
		}
	}
}
