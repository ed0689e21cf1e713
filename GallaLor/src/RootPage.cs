/*
 * Runs the app's menu-and-detail shell, with a menu page as master and a fresh NavigationPage as
 * detail on each navigation. The activePage field holds the current page id; it is used to skip
 * navigating to the page already shown, is sent to analytics on each switch, and is broadcast as a
 * message name whenever the menu opens. While the page is visible it subscribes to messages from
 * view models, pages and the HTTP client, which show alerts, open the menu, switch pages, dial
 * numbers or start emails. All these subscriptions are removed when it disappears. The constructor
 * also fills static device-size and platform flags for other code to read.
 */
using System;
using System.Collections.Generic;
using GallaLor.Resx;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services;

namespace GallaLor
{
	public class RootPage : MasterDetailPage
	{
		public const string ID_Login  = "id_login";

		/// <summary>
		/// Page ids are compared with activePage, MenuItem.Id and the "goTo" argument; analytics
		/// strips "id_" from them, so "id_contatti" is tracked as "contatti".
		/// </summary>
		public static string ID_HomePage = "id_homepage";
		public static string ID_VetrinaDetail = "id_vetrina_detail";
		public static string ID_Contatti = "id_contatti";
		public static string ID_Journal = "id_garanzia";
		public static string ID_Condizioni = "id_promozioni";
		public static string ID_News = "id_news";
		public static string ID_PdfReader = "id_pdf_reader";

		/// <summary>
		/// Static, so every RootPage construction overwrites them with the size reported by the
		/// resolved IDevice display.
		/// </summary>
		public static int deviceWidth;
		public static int deviceHeight;

		public static bool isIOS;
		public static bool isAndroid;


		/// <summary>
		/// Set only when deviceHeight exactly equals the value tested in the constructor; any other
		/// height leaves all three false, and nothing here resets them.
		/// </summary>
		public static bool isIphone4;
		public static bool isIphone5;
		public static bool isIphone6;

		MenuPage menuPage;
		string activePage = string.Empty;

		public RootPage ()
		{
			// Built before it is assigned as Master so its Menu list can be hooked up first.
			menuPage = new MenuPage ();

			// A deselection raises ItemSelected with a null item, which onMenuItemSelected
			// ignores.
			menuPage.Menu.ItemSelected += (sender, e) => onMenuItemSelected (e.SelectedItem as MenuItem);

			Master = menuPage;


			// Starts on the home page, so activePage and analytics are set to match right after.
			Detail = new NavigationPage (ViewFactory.CreatePage<HomePageViewModel, HomePageView> ());

			activePage = ID_HomePage;

			setAnalyticsVisit (activePage);

			deviceWidth = Resolver.Resolve<IDevice> ().Display.Width;
			deviceHeight = Resolver.Resolve<IDevice> ().Display.Height;

			if (Device.OS == TargetPlatform.iOS) {
				isIOS = true;
			}
			if (Device.OS == TargetPlatform.Android) {
				isAndroid = true;
			}

			if (deviceHeight == 960) {
				isIphone4 = true;
			}
			if (deviceHeight == 1136) {
				isIphone5 = true;
			}
			if (deviceHeight == 1334) {
				isIphone6 = true;
			}

			// Opening the menu sends a message named after the active page id, with this RootPage
			// as sender, so the current page's subscribers can react.
			IsPresentedChanged += (sender, e) => {

				if (IsPresented) {
					MessagingCenter.Send (this, activePage);
				}
			};
		}


		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			GC.Collect ();
			// Subscribing on appear and unsubscribing on disappear keeps the handlers registered
			// only while this page is on screen.
			SubscribeMessaging ();
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			GC.Collect ();
			UnsubscribeMessaging ();

		}


		/// <summary>
		/// The full id goes to Insights and the "id_"-stripped name to GoogleTracker; any
		/// exception, including one from a null id, is caught so tracking never stops a navigation.
		/// </summary>
		public void setAnalyticsVisit(string activePage)
		{
			try {
				var name = activePage.Replace ("id_", string.Empty);
				Xamarin.Insights.Track (activePage);
				GoogleTracker.Instance.trackAppScreenView (name);
			} catch (Exception) {

			}
		}

		/// <summary>
		/// activePage and analytics are updated before the null check, so an unmapped type still
		/// changes activePage while the old Detail stays shown.
		/// </summary>
		public void NavigateToCustom(string idPage,Type typePage)
		{

			Page page = getPage(typePage);

			activePage = idPage;  

			setAnalyticsVisit (activePage);

			if (page == null) {
				return;
			}
			Detail = new NavigationPage (page);

			menuPage.Menu.SelectedItem = null;
			IsPresented = false;

		}

		/// <summary>
		/// Navigation for menu picks and the GOTO_HOME message; when the id already matches
		/// activePage it only closes the menu.
		/// </summary>
		public void NavigateTo (MenuItem menu)
		{

			if (menu == null) {
				return;
			}
			if (menu.Id == activePage) {
				// Clearing the selection lets the same row raise ItemSelected again on its next
				// tap.
				menuPage.Menu.SelectedItem = null;
				IsPresented = false;
				return;
			}

			// Sent before the new page is built, so open profile panels can close while the old
			// page is still shown.
			MessagingCenter.Send<object> (this, "closeAllProfilePanels");

			Page page = getPage(menu.TargetType);

			// For an unmapped type it returns with activePage unchanged and the menu still open.
			if (page == null) {
				return;
			}
			activePage = menu.Id;  

			setAnalyticsVisit (activePage);

			Detail = new NavigationPage (page);

			menuPage.Menu.SelectedItem = null;
			IsPresented = false;

		}

		/// <summary>
		/// Builds one of three page types directly; any other type leaves page null, but activePage
		/// and analytics are still updated.
		/// </summary>
		public async void NavigateToWithParams(string idPage,Type typePage,Dictionary<object,object> listParams)
		{

			Page page = null;
			if(typePage == typeof(ContattiPage))
			{
				page = new ContattiPage();
			}else if(typePage == typeof(JournalWebViewPage))
			{
				page = new JournalWebViewPage();
			}

			else if(typePage == typeof(CondizioniWebViewPage))
			{
				page = new CondizioniWebViewPage();
			}

			activePage = idPage;  

			setAnalyticsVisit (activePage);

			if (page == null) {
				return;
			}

			Detail = new NavigationPage (page);
			menuPage.Menu.SelectedItem = null;
			IsPresented = false;
		}

		/// <summary>
		/// Maps four page types to new instances; HomePageView comes through ViewFactory paired
		/// with HomePageViewModel, and any other type gives null.
		/// </summary>
		Page getPage(Type type)
		{
			Page page = null;
		
			if (type == typeof(HomePageView)) {	
				page = ViewFactory.CreatePage<HomePageViewModel, HomePageView> ();
			} else if (type == typeof(ContattiPage)) {
				
				page = new ContattiPage ();
				
			} else if (type == typeof(JournalWebViewPage)) {
				
				page = new JournalWebViewPage ();
				
			} else if (type == typeof(CondizioniWebViewPage)) {
				
				page = new CondizioniWebViewPage ();
				
			}


			return page;
		}

		void SubscribeMessaging()
		{
			// The IsPresented checks avoid setting the property to the value it already has.
			MessagingCenter.Subscribe<BasePage> (this, "openMenu", (sender) => {
				if (!IsPresented) {
					IsPresented = true;
				}
			});

			MessagingCenter.Subscribe<BasePage> (this, "closeMenu", (sender) => {
				if (IsPresented) {
					IsPresented = false;
				}
			});



			// MessagingCenter matches on sender type, argument type and name, so one message name
			// needs a separate subscription for each sender type that sends it.
			MessagingCenter.Subscribe<ContentView,string>(this,LPMessages.ALERT_GENERICO,(sender,arg)=>{
				DisplayAlert("Attenzione",arg,"OK");
			});

			MessagingCenter.Subscribe<PHttpClient,string>(this,LPMessages.ALERT_GENERICO,(sender,arg)=>{
				DisplayAlert("Attenzione",arg,"OK");
			});

			MessagingCenter.Subscribe<ViewModel,string>(this,LPMessages.ALERT_GENERICO,(sender,arg)=>{
				// Passing null as accept with "OK" as cancel shows a single-button alert.
				DisplayAlert("Attenzione",arg,null,"OK");
			});

			MessagingCenter.Subscribe<ViewModel> (this, LPMessages.GOTO_HOME, (sender) => {
				NavigateTo(new MenuItem{ Title="home",Id=ID_HomePage,IconSource="ic_side_home.png",TargetType = typeof(HomePageView) });
			});

			MessagingCenter.Subscribe<ViewModel> (this, LPMessages.MSG_NEWS_NOT_AVAIL, (sender) => {
				DisplayAlert("Attenzione",AppResources.DettaglioNewsNonDisponibile,null,"OK");
			});

			MessagingCenter.Subscribe<BasePage> (this, LPMessages.MSG_NEWS_NOT_AVAIL, (sender) => {
				DisplayAlert("Attenzione",AppResources.DettaglioNewsNonDisponibile,null,"OK");
			});


			// With null accept, tapping "OK" is the cancel button and returns false, so the page
			// switches to home once the alert is dismissed.
			MessagingCenter.Subscribe<ViewModel,string> (this, LPMessages.ALERT_SERVIZI_KO_GOTO_HOME, async (sender,msg) => {

				bool result = await DisplayAlert("Attenzione", msg,null , "OK");
				if (!result) {
					NavigateTo(new MenuItem{ Title="home",Id=ID_HomePage,IconSource="ic_side_home.png",TargetType = typeof(HomePageView) });
				}
			});

			MessagingCenter.Subscribe<ViewModel> (this, LPMessages.NO_CONNESSIONE, (sender) => {
				DisplayAlert("Attenzione", AppResources.ERRRETE, "OK");
			});

			MessagingCenter.Subscribe<BasePage> (this, LPMessages.NO_CONNESSIONE, (sender) => {
				DisplayAlert("Attenzione", AppResources.ERRRETE, "OK");
			});

			MessagingCenter.Subscribe<PHttpClient> (this, LPMessages.NO_CONNESSIONE, (sender) => {
				DisplayAlert("Attenzione", AppResources.ERRRETE, "OK");
			});


			MessagingCenter.Subscribe<ViewModel> (this, LPMessages.ALERT_SERVIZI_KO, (sender) => {
				DisplayAlert("Attenzione", AppResources.ERRGENERICO, "OK");
			});

			MessagingCenter.Subscribe<BasePage> (this, LPMessages.ALERT_SERVIZI_KO, (sender) => {
				DisplayAlert("Attenzione", AppResources.ERRGENERICO, "OK");
			});


			MessagingCenter.Subscribe<ViewModel,string> (this, LPMessages.ALERT_DATI_NON_PRESENTI, (sender,msg) => {
				DisplayAlert("Attenzione",msg,"OK");
			});

			MessagingCenter.Subscribe<PHttpClient> (this, LPMessages.ALERT_SERVIZI_KO, (sender) => {
				DisplayAlert("Attenzione", AppResources.ERRGENERICO, "OK");
			});
				

			MessagingCenter.Subscribe<ViewModel,string> (this, "callDialog", (sender,arg) => {
				showCallDialog(arg);
			});
			MessagingCenter.Subscribe<ViewModel,string> (this, "emailDialog", (sender,arg) => {
				showEmailDialog (arg);
			});
			MessagingCenter.Subscribe<BasePage,string> (this, "callDialog", (sender,arg) => {
				showCallDialog(arg);
			});

			MessagingCenter.Subscribe<ContentPage,string> (this, "callDialog", (sender,arg) => {
				showCallDialog(arg);
			});
			MessagingCenter.Subscribe<ContentPage,string> (this, "emailDialog", (sender,arg) => {
				showEmailDialog(arg);
			});

			// Maps a page id to a type; unknown ids do nothing. VetrinaWebViewPage is reachable
			// only here, since getPage has no case for it.
			MessagingCenter.Subscribe<BasePage,string> (this, "goTo", (sender,arg) => {

				if (arg == activePage) {
					menuPage.Menu.SelectedItem = null;
					IsPresented = false;
					return;
				}

				Type type = null;
				if (arg == ID_HomePage) {
					type = typeof(HomePageView);
				} else if (arg == ID_Contatti) {
					type = typeof(ContattiPage);
				} else if (arg == ID_Journal) {
					type = typeof(JournalWebViewPage);
				} else if (arg == ID_VetrinaDetail) {
					type = typeof(VetrinaWebViewPage);
				} else {
					type = null;
				}
				if (type != null) {
					// Activator needs a public parameterless constructor on each mapped type.
					Page page = (Page)Activator.CreateInstance (type);

					activePage = arg;  

					setAnalyticsVisit (activePage);

					Detail = new NavigationPage (page);

					menuPage.Menu.SelectedItem = null;
					IsPresented = false;

				}


			});

			// Lets a view model drive this page's busy indicator.
			MessagingCenter.Subscribe<ViewModel,bool>(this,LPMessages.SET_IS_BUSY,(sender,args)=>{
				IsBusy = args;
			});

		}

		/// <summary>
		/// Asks first; on Android it dials through PhoneService when one is available, on iOS it
		/// opens a "tel:" URI such as "tel:" + "0123" giving "tel:0123", and on other platforms
		/// confirming does nothing.
		/// </summary>
		async void showCallDialog(string number)
		{

			bool ok_action = await DisplayAlert(number, string.Empty,"Chiama", "Annulla");

			if (ok_action) {

				if (Device.OS == TargetPlatform.Android)
				{
					var device = Resolver.Resolve<IDevice> ();

					if (device.PhoneService != null)
					{
						device.PhoneService.DialNumber (number);
					}
				}
				else if(Device.OS == TargetPlatform.iOS)
				{
					string telString = "tel:"+ number;
					Device.OpenUri( new System.Uri (telString));
				}
			}

		}
			

		/// <summary>
		/// Guards against the null item raised when NavigateTo clears the menu selection.
		/// </summary>
		async void onMenuItemSelected(MenuItem menu)
		{
			if (menu == null) {
				return;
			}

			NavigateTo (menu);

		}


		/// <summary>
		/// Both platform branches open the same "mailto:" URI; other platforms do nothing.
		/// </summary>
		async void showEmailDialog(string email)
		{

			bool ok_action = await DisplayAlert(email,string.Empty, "Scrivi", "Annulla");

			if (ok_action) {

				if (Device.OS == TargetPlatform.Android)
				{
					Device.OpenUri( new System.Uri ("mailto:"+ email));
				}
				else if(Device.OS == TargetPlatform.iOS)
				{
					Device.OpenUri( new System.Uri ("mailto:"+ email));
				}
			}

		}

		/// <summary>
		/// Each Subscribe above has a call here with the same sender type, argument type and
		/// message name; a mismatch in any of the three would leave that handler registered.
		/// </summary>
		void UnsubscribeMessaging()
		{

			MessagingCenter.Unsubscribe<ViewModel> (this, LPMessages.GOTO_HOME);
			MessagingCenter.Unsubscribe<ViewModel> (this, LPMessages.MSG_NEWS_NOT_AVAIL);
			MessagingCenter.Unsubscribe<BasePage> (this, LPMessages.MSG_NEWS_NOT_AVAIL);
			MessagingCenter.Unsubscribe<ViewModel,string> (this, LPMessages.ALERT_SERVIZI_KO_GOTO_HOME);

			MessagingCenter.Unsubscribe<BasePage> (this, "openMenu");
			MessagingCenter.Unsubscribe<BasePage> (this, "closeMenu");
			MessagingCenter.Unsubscribe<BasePage,string> (this, "goTo");

			MessagingCenter.Unsubscribe<ContentView,string>(this,LPMessages.ALERT_GENERICO);
			MessagingCenter.Unsubscribe<ViewModel,string>(this,LPMessages.ALERT_GENERICO);
			MessagingCenter.Unsubscribe<PHttpClient,string>(this,LPMessages.ALERT_GENERICO);

			MessagingCenter.Unsubscribe<ViewModel,string> (this, "callDialog");
			MessagingCenter.Unsubscribe<BasePage,string> (this, "callDialog");

			MessagingCenter.Unsubscribe<ViewModel,string> (this, "emailDialog");
			MessagingCenter.Unsubscribe<ContentPage,string> (this, "callDialog");

			MessagingCenter.Unsubscribe<ContentPage,string> (this, "emailDialog");

			MessagingCenter.Unsubscribe<ViewModel> (this, LPMessages.NO_CONNESSIONE);
			MessagingCenter.Unsubscribe<BasePage> (this, LPMessages.NO_CONNESSIONE);
			MessagingCenter.Unsubscribe<PHttpClient> (this, LPMessages.NO_CONNESSIONE);
			MessagingCenter.Unsubscribe<ViewModel,string> (this, LPMessages.ALERT_DATI_NON_PRESENTI);

			MessagingCenter.Unsubscribe<ViewModel> (this, LPMessages.ALERT_SERVIZI_KO);
			MessagingCenter.Unsubscribe<BasePage> (this, LPMessages.ALERT_SERVIZI_KO);
			MessagingCenter.Unsubscribe<PHttpClient> (this, LPMessages.ALERT_SERVIZI_KO);

			MessagingCenter.Unsubscribe<ViewModel> (this, "successCompleteFormSinistri");

			MessagingCenter.Unsubscribe<object,int> (this, "clearAllegato");
			MessagingCenter.Unsubscribe<object,int> (this, "clearAllegatoFromTraccia");
			MessagingCenter.Unsubscribe<ViewModel,bool> (this, LPMessages.SET_IS_BUSY);

		}
	}
}
