/*
 * Builds a scrolling list of the dealer's contacts. CaricaContatti fetches them through
 * PHttpClient with the Draralin_Contatti key. For each contact it adds a bold title, a phone label
 * and an e-mail label, both made tappable by Collegamento, and a fax line when a fax is given. A
 * tap only sends a MessagingCenter message, and other code acts on it.
 */
using Xamarin.Forms;

namespace GallaLor
{
	/// <summary>
	/// The dealer's contacts from the web service. A phone number opens the call dialog, an
	/// e-mail address the mail dialog.
	/// </summary>
	public class ContattiPage : ContentPage
	{
		readonly StackLayout contatti = new StackLayout { Padding = 20, Spacing = 10 };

		public ContattiPage()
		{
			Title = "contatti";
			BackgroundColor = ColorResources.ContattaciLightGrey;
			Content = new ScrollView { Content = contatti };
			CaricaContatti();
		}

		async void CaricaContatti()
		{
			var response = await PHttpClient.Instance.GetRequestAsync<ConfigModel.RootObject>(ConfigProperties.Draralin_Contatti, null);
			var root = response.data as ConfigModel.RootObject;
			// With no data, no RESPONSE or no contattidraralin, the page stays empty and shows no
			// message.
			if (root == null || root.RESPONSE == null || root.RESPONSE.contattidraralin == null) {
				return;
			}
			foreach (var contatto in root.RESPONSE.contattidraralin) {
				contatti.Children.Add(new Label { Text = contatto.tile, FontAttributes = FontAttributes.Bold, TextColor = ColorResources.ContattaciDarkGrey });
				contatti.Children.Add(Collegamento(contatto.phone, "callDialog"));
				contatti.Children.Add(Collegamento(contatto.email, "emailDialog"));
				if (!string.IsNullOrEmpty(contatto.fax)) {
					contatti.Children.Add(new Label { Text = "fax " + contatto.fax, TextColor = ColorResources.ContattaciGrey });
				}
			}
		}

		Label Collegamento(string valore, string messaggio)
		{
			var label = new Label { Text = valore, TextColor = ColorResources.Orange };
			var tap = new TapGestureRecognizer();
			// The message carries the label's value under the name given, callDialog or
			// emailDialog. A null phone or e-mail still gets a label, and a tap on it sends null.
			tap.Tapped += (sender, e) => MessagingCenter.Send<ContentPage, string>(this, messaggio, valore);
			label.GestureRecognizers.Add(tap);
			return label;
		}
	}
}
