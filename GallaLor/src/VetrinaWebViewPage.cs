using Xamarin.Forms;

namespace GallaLor
{
	/// <summary>
	/// A car's page, at the address kept in _inviaRichiestaURL, with a button that asks for
	/// information about it.
	/// </summary>
	public class VetrinaWebViewPage : BasePage
	{
		public override View SetContent()
		{
			var webView = new CustomWebViewPage { VerticalOptions = LayoutOptions.FillAndExpand };
			// The script needs the page loaded.
			webView.LoadFinished += (sender, e) => webView.RemoveBackArrow();
			webView.LoadUrl(_inviaRichiestaURL);

			var richiedi = new Button {
				Text = "richiedi informazioni",
				BackgroundColor = ColorResources.Orange,
				TextColor = Color.White,
				Command = new Command(getUserDataBase)
			};
			return new StackLayout { Spacing = 0, Children = { webView, richiedi } };
		}

		public override string MessagingName()
		{
			return RootPage.ID_VetrinaDetail;
		}

		public override string PageTitle()
		{
			return "GallaLor usato";
		}
	}
}
