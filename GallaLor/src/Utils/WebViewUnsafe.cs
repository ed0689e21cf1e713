/*
 * Extends WebView with a bindable Uri property backed by UriProperty and a
 * ShouldTrustUnknownCertificate delegate that, unless replaced, answers false for every
 * certificate.
 */
using System;
using System.Linq.Expressions;

using Xamarin.Forms;


namespace GallaLor.Utils
{
    public class WebViewUnsafe : WebView
    {
        /// <summary>
        /// Uses the generic BindableProperty.Create overload, and the default value is a null Uri.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create<WebViewUnsafe, Uri>(p => p.Uri, default(Uri));

        static ShouldTrustCertificate me;

        public WebViewUnsafe()
        {
            ShouldTrustUnknownCertificate = delegate
            {
                return false;
            };
        }

        public ShouldTrustCertificate ShouldTrustUnknownCertificate
        {
            get;
            set;
        }

        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
