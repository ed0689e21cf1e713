/*
 * Extends the XLabs hybrid web view so callers can navigate by string and run script in the page
 * currently shown.
 */
using System;
using XLabs.Forms.Controls;

namespace GallaLor
{
	public class CustomWebViewPage : HybridWebView
	{
		public CustomWebViewPage ()
		{
		}

		/// <summary>
		/// This only hides elements already in the current page, so call it after that page has
		/// loaded.
		/// </summary>
		public void RemoveBackArrow() {
			ExecuteJs ("var backLinks = document.getElementsByClassName('link_back_white'); for (var i = 0; i < backLinks.length; i++) { backLinks[i].style.display = 'none'; }");
		}

		public void ExecuteJs(string code)
		{
			InjectJavaScript (code);
		}

		public void LoadUrl(string url)
		{
			// new Uri throws on a malformed or relative string before any navigation starts.
			Uri = new Uri (url);
		}

	}
}
