/*
 * Drives the whole app through a Phone by sending text commands such as menu, tap, type, next and
 * answer, then asserting on the screen text each command returns. Pages are reached through
 * RootPage, whose Detail is a NavigationPage, and analytics are checked through the last entries
 * recorded by Xamarin.Insights and GoogleTracker. The profile lives in SimpleStorage, and some
 * tests fill it directly before tapping. Tests that stop the web service restart it in a finally
 * block, because every later test needs it running.
 */
using System.Linq;
using GallaLor.Droid;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace GallaLor.Tests
{
	public class ScreenJobsTests
	{
		/// <summary>
		/// Uses the same keys the profile screen writes, so values set here are what the request
		/// and profile screens read back.
		/// </summary>
		static SimpleStorage Storage => DependencyService.Get<SimpleStorage>();

		static RootPage Root => (RootPage)Application.Current.MainPage;

		/// <summary>
		/// The top page of the detail navigation stack, which is the page on screen.
		/// </summary>
		static Page Shown => ((NavigationPage)Root.Detail).CurrentPage;

		/// <summary>
		/// Fills the four profile keys a request needs, so a request goes out without opening the
		/// form; the consent flag is left unset.
		/// </summary>
		static void StoreProfile()
		{
			Storage.SetString("user_name", "Anna");
			Storage.SetString("user_surname", "Neri");
			Storage.SetString("user_email", "anna@example.com");
			Storage.SetString("user_tel_number", "3331234567");
		}

		[Fact]
		public void MenuOpensEachPageAndRecordsTheVisit()
		{
			using (var phone = Phone.Started()) {
				// The two outputs are joined so that one Contains covers both commands; garanzia
				// shows a web view of URL_GARANZIE and records id_garanzia and garanzia.
				Assert.Contains("web " + ConfigProperties.URL_GARANZIE, phone.Do("menu") + phone.Do("tap garanzia"));
				Assert.Equal("id_garanzia", Xamarin.Insights.Tracked.Last());
				Assert.Equal("garanzia", GoogleTracker.Instance.Screens.Last());
				phone.Do("menu");
				Assert.Contains("[0212345678]", phone.Do("tap contatti"));
				phone.Do("menu");
				Assert.Contains("web " + ConfigProperties.URL_CONDIZIONI, phone.Do("tap promozioni e novità"));
				Assert.Equal("promozioni", GoogleTracker.Instance.Screens.Last());

				// Tapping the entry of the page already shown must keep the same page instance,
				// close the menu and record no new screen view.
				var condizioni = Shown;
				var visits = GoogleTracker.Instance.Screens.Count;
				phone.Do("menu");
				phone.Do("tap promozioni e novità");
				Assert.Same(condizioni, Shown);
				Assert.False(Root.IsPresented);
				Assert.Equal(visits, GoogleTracker.Instance.Screens.Count);

				phone.Do("menu");
				// Going home rebuilds the showcase list, which shows the Golf with its price and
				// records homepage.
				Assert.Contains("[Golf 1.6 TDI — 13.500 €]", phone.Do("tap home"));
				Assert.Equal("homepage", GoogleTracker.Instance.Screens.Last());
			}
		}

		[Fact]
		public void EmptyShowcaseGivesTheNoDataAlert()
		{
			// An empty array for the showcase gives the no-cars alert; the phone closes before the
			// using restores the real file.
			using (Server.Data("vetrina.json", "[]"))
			using (var phone = Phone.Started())
				Assert.Contains("AVVISO «Attenzione» Nessuna vettura disponibile al momento. <OK>", phone.Do("screen"));
		}

		[Fact]
		public void TappingACarOpensItsPageWithoutTheBackArrow()
		{
			using (var phone = Phone.Started()) {
				var screen = phone.Do("tap Golf 1.6 TDI");

				// The car page loads that car's address under the site root and takes the make and
				// model as its title.
				Assert.Contains("web " + ConfigProperties.URL_PROD_SITE + "/auto/2.html\n        «Volkswagen Golf 1.6 TDI»", screen);
				Assert.Contains("[richiedi informazioni]", screen);
				// Exactly one web view, whose single injected script targets elements of class
				// link_back_white.
				var web = Shown.Descendants().OfType<CustomWebViewPage>().Single();
				Assert.Contains("getElementsByClassName('link_back_white')", web.InjectedScripts.Single());
				Assert.Equal("vetrina_detail", GoogleTracker.Instance.Screens.Last());
			}
		}

		[Fact]
		public void AskingWithoutAProfileFillsItInAndSendsTheRequest()
		{
			using (var phone = Phone.Started()) {
				phone.Do("tap Golf 1.6 TDI");
				// With no stored profile, the app asks whether to fill in the form, and Si opens
				// it with its send button.
				Assert.Contains("AVVISO «Attenzione» " + Resx.AppResources.ConfirmMessageGoToLoginForCompileForm + " <No> <Si>", phone.Do("tap richiedi informazioni"));
				Assert.Contains("[invia]", phone.Do("answer Si"));
				phone.Do("type 1 Anna");
				phone.Do("type 2 Neri");
				phone.Do("type 3 anna@example.com");
				phone.Do("type 4 3331234567");
				phone.Do("tap immagine checkbox_unselected.png");
				// The service is stopped so the first send fails: the generic error is shown, the
				// form stays open and no confirmation appears. Start in finally brings the service
				// back even if an assertion fails.
				Server.Stop();
				try {
					Assert.Contains("AVVISO «Attenzione» " + Resx.AppResources.ERRGENERICO + " <OK>", phone.Do("tap invia"));
					var unsent = phone.Do("answer OK");
					Assert.DoesNotContain("Richiesta inviata", unsent);
					Assert.Contains("[invia]", unsent);
				} finally {
					Server.Start();
				}
				// Counted after the restart, so Skip leaves only the retried send, which must be
				// exactly one request.
				var requests = Server.Requests().Length;

				Assert.Contains("AVVISO «Richiesta Informazioni» Richiesta inviata. <OK>", phone.Do("tap invia"));
				var sent = JObject.Parse(Server.Requests().Skip(requests).Single());
				// The sent fields are the car address, the four typed values, then k, d and o with
				// the values iddevice, AN and a single space.
				Assert.Equal(new[] { ConfigProperties.URL_PROD_SITE + "/auto/2.html", "Anna", "Neri", "anna@example.com", "3331234567", "iddevice", "AN", " " },
					new[] { "i", "n", "c", "e", "t", "k", "d", "o" }.Select(k => (string)sent[k]));
				// Sending from the form also stores the profile, and OK returns to the car page.
				Assert.Equal("Neri", Storage.GetString("user_surname"));
				Assert.Contains("[richiedi informazioni]", phone.Do("answer OK"));
				Assert.IsType<VetrinaWebViewPage>(Shown);
			}
		}

		[Fact]
		public void AskingWithAStoredProfileSendsAtOnce()
		{
			using (var phone = Phone.Started()) {
				StoreProfile();
				// With the profile already stored, the request goes out at once with the Clio's
				// address and no form.
				phone.Do("tap Clio 1.5 dCi");
				var requests = Server.Requests().Length;

				Assert.Contains("AVVISO «Attenzione !!» Richiesta inviata <OK>", phone.Do("tap richiedi informazioni"));
				Assert.Equal(ConfigProperties.URL_PROD_SITE + "/auto/4.html", (string)JObject.Parse(Server.Requests().Skip(requests).Single())["i"]);

				phone.Do("answer OK");
				// A name made of a single space counts as missing, so the request gives the ERR001
				// text and no sent confirmation.
				Storage.SetString("user_name", " ");
				var refused = phone.Do("tap richiedi informazioni");
				Assert.Contains("AVVISO «Attenzione !!» " + Resx.AppResources.ERR001 + " <OK>", refused);
				Assert.DoesNotContain("Richiesta inviata", phone.Do("answer OK"));
			}
		}

		[Fact]
		public void ProfileChecksConsentThenRequiredFieldsThenEmailAndStores()
		{
			using (var phone = Phone.Started()) {
				StoreProfile();
				phone.Do("menu");
				phone.Do("tap garanzia");
				phone.Do("menu");
				phone.Do("tap home");
				// The form reads the stored values into its entries, shown as [number: value].
				var profile = phone.Do("tap profilo");
				Assert.Contains("[1: Anna]", profile);
				Assert.Contains("[salva]", profile);

				// Surname cleared and email broken. Save then checks consent first, then required
				// fields (the empty one shows its placeholder while the others keep their values),
				// then the email format, each with one alert to dismiss.
				phone.Do("type 2 ");
				phone.Do("type 3 anna@");
				Assert.Contains("Devi Autorizzare il trattamento dei dati per proseguire.", phone.Do("tap salva"));
				phone.Do("answer Ok");
				phone.Do("tap immagine checkbox_unselected.png");
				var missing = phone.Do("tap salva");
				Assert.Contains("[2: (Campo obbligatorio)]", missing);
				Assert.Contains("[1: Anna]", missing);
				Assert.Contains("compilare tutti i campi obbligatori", missing);
				phone.Do("answer Ok");
				phone.Do("type 2 Rossi");
				Assert.Contains("L'indirizzo email inserito non è valido.", phone.Do("tap salva"));
				phone.Do("answer Ok");
				phone.Do("type 3 anna.rossi@example.com");
				// Only when every check passes are the four keys and the consent flag stored;
				// annulla then goes back to the home page.
				Assert.Contains("AVVISO «Aggiornamento» I dati sono stati memorizzati <Ok>", phone.Do("tap salva"));
				Assert.Equal(new[] { "Anna", "Rossi", "anna.rossi@example.com", "3331234567" },
					new[] { "user_name", "user_surname", "user_email", "user_tel_number" }.Select(Storage.GetString));
				Assert.True(Storage.GetBool("user_trattamento_dati"));

				phone.Do("answer Ok");
				phone.Do("tap annulla");
				Assert.IsType<HomePageView>(Shown);
			}
		}

		[Fact]
		public void EntriesGetTheNextKeyTheGrayFieldAndTheUnderlinedLink()
		{
			using (var phone = Phone.Started()) {
				phone.Do("tap Golf 1.6 TDI");
				phone.Do("tap richiedi informazioni");
				phone.Do("answer Si");
				// next N moves focus on from entry N, and the star marks the focused entry: from 1
				// it goes to 2, from 3 to 4, and from 4 it leaves the entries.
				Assert.Contains("[2*: ()]", phone.Do("next 1"));
				Assert.Contains("[4*: ()]", phone.Do("next 3"));
				var screen = phone.Do("next 4");
				Assert.DoesNotContain("*:", screen);

				var entries = Shown.Descendants().OfType<CustomEntryRenderer>().Where(e => e.IsVisible).ToList();
				// The native control of the first visible entry has the gray input drawable,
				// padding 32, 19, 32, 29 and the Next action label.
				var field = (Android.Widget.EditText)phone.Device.RendererOf(entries[0]).NativeControl;
				Assert.Equal(Resource.Drawable.input_field_gray, field.Background.Id);
				Assert.Equal(new[] { 32, 19, 32, 29 }, field.Padding);
				Assert.Equal("Next", field.ImeActionLabel);
				// The only custom label is the link; setting IsBold while it is shown must add
				// fake bold and keep the underline, so the renderer reacts to property changes and
				// keeps the flags it already set.
				var link = Shown.Descendants().OfType<CustomLabelRenderer>().Single();
				var text = (Android.Widget.TextView)phone.Device.RendererOf(link).NativeControl;
				Assert.Equal(Android.Graphics.PaintFlags.UnderlineText, text.PaintFlags);
				link.IsBold = true;
				Assert.Equal(Android.Graphics.PaintFlags.UnderlineText | Android.Graphics.PaintFlags.FakeBoldText, text.PaintFlags);
			}
		}

		[Fact]
		public void PrivacyPolicyOpensFromTheAssetsAndCloses()
		{
			using (var phone = Phone.Started()) {
				phone.Do("tap Golf 1.6 TDI");
				phone.Do("tap richiedi informazioni");
				phone.Do("answer Si");

				// The privacy link opens the bundled asset page inside the app, and Chiudi closes
				// it, so the asset disappears from the screen text.
				var open = phone.Do("tap Privacy Policy GallaLor");
				Assert.Contains("web file:///android_asset/PrivacyPolicy.html", open);
				Assert.Contains("«Privacy Policy GallaLor» Privacy Policy GallaLor I dati del profilo", open);
				Assert.DoesNotContain("PrivacyPolicy.html", phone.Do("tap Chiudi"));
			}
		}

		[Fact]
		public void ContactsCallAndWriteOnlyWhenConfirmed()
		{
			using (var phone = Phone.Started()) {
				phone.Do("menu");
				phone.Do("tap contatti");
				// Each number or address asks for confirmation first; cancelling the second number
				// and the second address leaves exactly one number dialled and one URI opened.
				Assert.Contains("AVVISO «0212345678»  <Chiama> <Annulla>", phone.Do("tap 0212345678"));
				Assert.Contains("chiamata: 0212345678", phone.Do("answer Chiama"));
				Assert.Contains("AVVISO «assistenza@example.com»  <Scrivi> <Annulla>", phone.Do("tap assistenza@example.com"));
				Assert.Contains("aperto: mailto:assistenza@example.com", phone.Do("answer Scrivi"));
				phone.Do("tap 0287654321");
				phone.Do("answer Annulla");
				phone.Do("tap vendite@example.com");
				phone.Do("answer Annulla");
				Assert.Equal(new[] { "0212345678" }, phone.Device.Dialled);
				Assert.Single(phone.Device.OpenedUris);
			}
		}

		[Fact]
		public void GuaranteeAndPromotionsHideTheSpinnerOnceLoaded()
		{
			using (var phone = Phone.Started()) {
				foreach (var entry in new[] { "garanzia", "promozioni e novità" }) {
					phone.Do("menu");
					// Once each web page has loaded, no loading text is shown, and every
					// ActivityIndicator is both stopped and hidden.
					var screen = phone.Do("tap " + entry);
					Assert.DoesNotContain("caricamento", screen);
					Assert.All(Shown.Descendants().OfType<ActivityIndicator>(), spinner => Assert.False(spinner.IsRunning || spinner.IsVisible));
				}
			}
		}

		[Fact]
		public void ServiceDownOrNotJsonGivesTheServiceAlert()
		{
			var alert = "AVVISO «Attenzione» " + Resx.AppResources.ERRGENERICO + " <OK>\n";
			// A Phone made without Started lets the service be stopped before launch, so the first
			// showcase request fails with the generic alert.
			using (var phone = new Phone()) {
				Server.Stop();
				try {
					phone.Device.Launch();
					Assert.Contains(alert, phone.Do("screen"));
				} finally {
					Server.Start();
				}
			}
			// An HTML reply where JSON is expected gives the same alert.
			using (Server.Data("vetrina.json", "<html>manutenzione</html>"))
			using (var phone = Phone.Started())
				Assert.Contains(alert, phone.Do("screen"));
		}

		[Fact]
		public void GoToMessageOpensTheNamedPageAndIgnoresOthers()
		{
			using (var phone = Phone.Started()) {
				var home = (BasePage)Shown;
				// goTo pushes the given page, and back returns home with the Golf listed once, so
				// the list is not filled twice.
				phone.Device.Run(() => home.goTo(new ContattiPage()));
				Assert.Contains("[0212345678]", phone.Do("screen"));
				var back = phone.Do("back");
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(back, "Golf 1.6 TDI"));
				// Only a known id of another page changes the screen: an unknown id and the id of
				// the page already shown do nothing, while asking for home from another page
				// builds a new HomePageView.
				phone.Device.Run(() => MessagingCenter.Send<BasePage, string>(home, "goTo", "id_sconosciuto"));
				Assert.Same(home, Shown);
				phone.Device.Run(() => MessagingCenter.Send<BasePage, string>(home, "goTo", RootPage.ID_HomePage));
				Assert.Same(home, Shown);
				phone.Device.Run(() => MessagingCenter.Send<BasePage, string>(home, "goTo", RootPage.ID_Contatti));
				Assert.IsType<ContattiPage>(Shown);
				phone.Device.Run(() => MessagingCenter.Send<BasePage, string>(home, "goTo", RootPage.ID_Journal));
				Assert.IsType<JournalWebViewPage>(Shown);
				phone.Device.Run(() => MessagingCenter.Send<BasePage, string>(home, "goTo", RootPage.ID_HomePage));
				Assert.IsType<HomePageView>(Shown);
				Assert.NotSame(home, Shown);
			}
		}

		[Fact]
		public void LoginViewSeesChangesAndChecksEmails()
		{
			using (var phone = Phone.Started()) {
				StoreProfile();
				LoginView login = null;
				// Built on the UI thread through Run. It reports no change while the entries match
				// storage, a change once the fourth entry is edited, and no change again once
				// every visible entry is cleared.
				phone.Device.Run(() => login = new LoginView());
				Assert.False(login.checkChanges());
				var entries = login.Descendants().OfType<CustomEntryRenderer>().ToList();
				entries[3].Text = "anna.neri@example.com";
				Assert.True(login.checkChanges());
				foreach (var entry in entries.Where(e => e.IsVisible))
					entry.Text = string.Empty;
				Assert.False(login.checkChanges());

				// A valid address needs a dot in the domain and no spaces.
				Assert.True(LoginView.IsValidEmailAddress("anna.neri@example.com"));
				Assert.False(LoginView.IsValidEmailAddress("anna.neri@example"));
				Assert.False(LoginView.IsValidEmailAddress("anna neri@example.com"));
			}
		}

		[Fact]
		public void OpenLoginPanelMessageOpensOneProfileEachTime()
		{
			using (var phone = Phone.Started()) {
				var sender = new object();
				// openLoginPanel from any sender pushes a LoginView; after back, a second message
				// leaves exactly two pages on the stack, so each message opens one profile.
				phone.Device.Run(() => MessagingCenter.Send(sender, "openLoginPanel"));
				Assert.IsType<LoginView>(Shown);
				Assert.Contains("[Golf 1.6 TDI — 13.500 €]", phone.Do("back"));
				phone.Device.Run(() => MessagingCenter.Send(sender, "openLoginPanel"));
				Assert.Equal(2, ((NavigationPage)Root.Detail).Navigation.NavigationStack.Count);
			}
		}
	}
}
