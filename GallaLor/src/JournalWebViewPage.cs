/*
 * Shows the page at ConfigProperties.URL_GARANZIE in a WebViewUnsafe placed over a centered
 * spinner inside a RelativeLayout. The constructor builds the layout once, and navigation events
 * and the NEWS_LOADED message turn the spinner off and reveal the web view. On iOS the web view
 * starts hidden and also sets its Uri property, while on other platforms it is visible from the
 * start. Appearing logs an analytics visit, and disappearing drops the message subscription and
 * the content.
 */
using XLabs.Forms.Controls;
using XLabs.Forms.Mvvm;
using System;
using Xamarin.Forms;
using System.Linq.Expressions;
using Xamarin.Forms.Xaml;


using System.Runtime.CompilerServices;
using GallaLor.Utils;

namespace GallaLor
{
	public class JournalWebViewPage : ContentPage
	{

		protected GallaLor.Utils.WebViewUnsafe webView;
		protected ActivityIndicator activityIndicator;

		private HybridWebView _wv;
		public JournalWebViewPage ()
		{
			this.Content = createLayout ();

		}

		private View createLayout(){


			// Removing any earlier subscription for this page first leaves one handler, so the
			// toggle runs once per message.
			MessagingCenter.Unsubscribe<Object>(this, LPMessages.NEWS_LOADED);
			// Reaches the same end state as Navigated: the spinner is stopped and hidden and the
			// web view is shown.
			MessagingCenter.Subscribe<Object>(this, LPMessages.NEWS_LOADED, (sender) => {

				this.activityIndicator.IsRunning = false;
				this.activityIndicator.IsVisible = false;
				this.webView.IsVisible = true;
			});

			this.activityIndicator = new ActivityIndicator {IsRunning = true, IsVisible =true, HeightRequest = 40};

			var layout = new RelativeLayout ();
            // The two branches differ only in the web view's Uri property and initial visibility;
            // the events and layout constraints are identical.
            if (Device.OS == TargetPlatform.iOS)
            {
                webView = new GallaLor.Utils.WebViewUnsafe()
                {
                    Uri = new Uri(ConfigProperties.URL_GARANZIE),
                    Source = new Uri(ConfigProperties.URL_GARANZIE),
                    IsVisible = false
                };


                // Navigating only turns the spinner on and never hides the web view again.
                webView.Navigating += (s, e) =>
                {
                    this.activityIndicator.IsRunning = true;
                    this.activityIndicator.IsVisible = true;

                };

                webView.Navigated += (s, e) => {
                    this.activityIndicator.IsRunning = false;
                    this.activityIndicator.IsVisible = false;
                    this.webView.IsVisible = true;
                };


                StackLayout activityIndicatorLayout = new StackLayout
                {
                    Children = { activityIndicator },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
                // The spinner band starts half its 40-unit HeightRequest above the vertical
                // middle: in a 600-high parent, y = 600 / 2 - 20 = 280.
                layout.Children.Add(activityIndicatorLayout,
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) => { return parent.Height / 2 - 20; }),
                    Constraint.RelativeToParent((parent) => { return parent.Width; }),
                    Constraint.RelativeToParent((parent) => { return parent.Height; }));

                 // Added after the spinner, so it sits above it in z-order and covers it once
                 // visible.
                 layout.Children.Add(webView,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) => { return parent.Width; }),
                    Constraint.RelativeToParent((parent) => { return parent.Height; })
                    );
            }
            else {
                webView = new GallaLor.Utils.WebViewUnsafe()
                {
                    Source = new Uri(ConfigProperties.URL_GARANZIE),
                    IsVisible = true
                };


                webView.Navigating += (s, e) =>
                {
                    this.activityIndicator.IsRunning = true;
                    this.activityIndicator.IsVisible = true;

                };

                webView.Navigated += (s, e) => {
                    this.activityIndicator.IsRunning = false;
                    this.activityIndicator.IsVisible = false;
                    this.webView.IsVisible = true;
                };


                StackLayout activityIndicatorLayout = new StackLayout
                {
                    Children = { activityIndicator },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
                layout.Children.Add(activityIndicatorLayout,
                    Constraint.Constant(0),
                    Constraint.RelativeToParent((parent) => { return parent.Height / 2 - 20; }),
                    Constraint.RelativeToParent((parent) => { return parent.Width; }),
                    Constraint.RelativeToParent((parent) => { return parent.Height; }));

                layout.Children.Add(webView,
                   Constraint.Constant(0),
                   Constraint.Constant(0),
                   Constraint.RelativeToParent((parent) => { return parent.Width; }),
                   Constraint.RelativeToParent((parent) => { return parent.Height; })
                   );
            }
            return layout;

        }



		/// <summary>
		/// Content is set only in the constructor, so clearing it here leaves this instance without
		/// content on later appearances.
		/// </summary>
		protected override void OnDisappearing ()
		{
			MessagingCenter.Unsubscribe<Object>(this, LPMessages.NEWS_LOADED);
			this.Content = null;

			base.OnDisappearing ();
		}

		protected override void OnAppearing(){
			setAnalyticsVisit(RootPage.ID_Journal);
			base.OnAppearing ();
		}

		protected override bool OnBackButtonPressed ()
		{
			return base.OnBackButtonPressed ();
		}

		/// <summary>
		/// Insights receives the raw id and Google Analytics receives the id with every "id_"
		/// removed, so "id_news" becomes "news". Any exception, including one from a null
		/// activePage, is swallowed so that tracking cannot disrupt the page.
		/// </summary>
		public void  setAnalyticsVisit(string activePage)
		{
			try
			{
				var screenName = activePage.Replace("id_", string.Empty);
				Xamarin.Insights.Track(activePage);
				GoogleTracker.Instance.trackAppScreenView(screenName);
			}
			catch(Exception exc)
			{

			}

		}
	}
}
