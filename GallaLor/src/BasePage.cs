/*
 * Abstract base for the app's Xamarin.Forms pages: it builds one RelativeLayout per page that
 * stacks the subclass's view from SetContent, a translucent loader overlay and a hidden
 * privacy-policy overlay. The layout is built on OnAppearing, or on the first IsBusy change, and
 * cleared on OnDisappearing unless the static isDetail flag is set. The toolbar shows a profile
 * item only when four stored profile values are present; that item and the "openLoginPanel"
 * message both push LoginView. InviaRichiestaInfo posts the stored profile to the server and
 * reports the outcome with alerts.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GallaLor.Resx;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;
using XLabs.Platform.Device;
using System.Collections.Generic;
using PCLCrypto;
using System.Text;

namespace GallaLor
{
	/// <summary>
	/// Subclasses supply the page body, the messaging key and the title; everything else about
	/// building, showing and tearing down the page lives here.
	/// </summary>
	public abstract class BasePage : BaseView
	{
		/// <summary>
		/// Static, so it is shared by every page: each createInfoPolizza call replaces it, and
		/// OpenInformativa and CloseInformativa act on whichever page built it last.
		/// </summary>
		private static RelativeLayout infoPolizzaLayout;
		private WebView infoPolizza;
		private RelativeLayout _layout = null;
		private RelativeLayout _loaderContent = null;
		private ActivityIndicator _loader = null;
		/// <summary>
		/// Sent as the "i" parameter of the info request in InviaRichiestaInfo.
		/// </summary>
		public static string _inviaRichiestaURL = string.Empty;
		private bool _contentCreated = false;
		/// <summary>
		/// Set by getUserDataBase just before the login prompt and reset by showEmailDialog once
		/// the prompt is answered.
		/// </summary>
		public static bool invioEmail = false;

		//Indica che siamo in pagina di dettaglio in cui non devono esserci ulteriori operazioni al BACK
		public static bool isDetail = false;

		private ToolbarItem settings;
		/// <summary>
		/// Static, so a value set here is added first to the toolbar of every page that runs
		/// SetToolbarItems.
		/// </summary>
		public static ToolbarItem toolbarAddizionale;

		#region Abstract methods
		public abstract View SetContent();
		public abstract string MessagingName();
		public abstract string PageTitle();
		#endregion 

		public BasePage ()
		{

      
		}

    /// <summary>
    /// Needs _layout to exist already. It adds a full-size overlay, hidden at first, with a close
    /// bar 40 high placed 20 from the left and 60 from the bottom.
    /// </summary>
    private void createInfoPolizza() {
      infoPolizzaLayout = new RelativeLayout {
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        BackgroundColor = Color.FromRgba (0, 0, 0, 180)
      };

      var closeInfoServizio = new Button {
        Text = "Chiudi",
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
        BackgroundColor = Color.Transparent
      };
      closeInfoServizio.Clicked += CloseInformativa;
      
      infoPolizzaLayout.Children.Add (new StackLayout {
        Children = {closeInfoServizio},
        BackgroundColor = Color.White
      }, Constraint.RelativeToParent (p => 20), Constraint.RelativeToParent (p => p.Height - 60), Constraint.RelativeToParent (p => p.Width - 40), Constraint.RelativeToParent (p => 40));

			// Added after the loader, so when shown it draws above both the page body and the
			// loader.
			_layout.Children.Add (infoPolizzaLayout, Constraint.RelativeToParent (p => 0), Constraint.RelativeToParent (p => 0), Constraint.RelativeToParent (p => p.Width), Constraint.RelativeToParent (p => p.Height));
			infoPolizzaLayout.IsVisible = false;

    }

    /// <summary>
    /// Opacity is set to 1 first so the 300 ms fade always starts from fully visible. The overlay
    /// is hidden only after the fade finishes.
    /// </summary>
    private async void CloseInformativa(object sender, EventArgs e) {
      this.infoPolizza = null;
      infoPolizzaLayout.Opacity = 1;
      await infoPolizzaLayout.FadeTo(0, 300, Easing.SinOut);
      infoPolizzaLayout.IsVisible = false;
    }

		/// <summary>
		/// Records the visit, then does nothing if no overlay has been built. The fade-in is not
		/// awaited, so the web view is built while it runs. The holder starts 20 from the top and
		/// is Height-80 tall, so it ends where the close bar begins: with a 600-high parent it
		/// spans 20 to 540 and the bar spans 540 to 580.
		/// </summary>
		private async void OpenInformativa() {
				setAnalyticsVisit (RootPage.ID_PdfReader);

				if (infoPolizzaLayout != null) {
          infoPolizzaLayout.Opacity = 0;
          infoPolizzaLayout.IsVisible = true;
          infoPolizzaLayout.FadeTo (1, 300, Easing.SinIn);
          this.infoPolizza = new WebView {
            BackgroundColor = Color.White,
            Source = DependencyService.Get<IBaseUrl> ().Get () + "/PrivacyPolicy.html"
          };

          var infoPolizzaHolder = new RelativeLayout {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Color.White
          };

          infoPolizzaHolder.Children.Add (this.infoPolizza, Constraint.RelativeToParent (p => 10), Constraint.RelativeToParent (p => 10), Constraint.RelativeToParent (p => p.Width - 20), Constraint.RelativeToParent (p => p.Height - 10));

          infoPolizzaLayout.Children.Add(infoPolizzaHolder, Constraint.RelativeToParent (p => 20), Constraint.RelativeToParent (p => 20), Constraint.RelativeToParent (p => p.Width - 40), Constraint.RelativeToParent (p => p.Height - 80));

          infoPolizzaLayout.IsVisible = true;
        }

		}

		/// <summary>
		/// Keys must match the subscriptions. The RootPage key comes from the subclass's
		/// MessagingName.
		/// </summary>
		private void UnsubscribeMessaging()
		{
			Xamarin.Forms.MessagingCenter.Unsubscribe<RootPage>(this, MessagingName());
			Xamarin.Forms.MessagingCenter.Unsubscribe<object>(this, "openInformativa");
			Xamarin.Forms.MessagingCenter.Unsubscribe<object>(this, "openLoginPanel");
		}

		#region Page overrides 
		/// <summary>
		/// Subscribes on every appearance; OnDisappearing runs UnsubscribeMessaging.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Subscribing runs on every appearance because OnDisappearing always unsubscribes.
			SubscribeMessaging();
			if(!_contentCreated)
			{
				CreateContent();
				_contentCreated = true;
			}
		}

		/// <summary>
		/// Page content is kept while isDetail is set, which openLoginPanel does before pushing the
		/// login view, so it is still there when the user navigates back. Otherwise it is cleared
		/// and built again on the next appearing.
		/// </summary>
		protected override void OnDisappearing()
		{
			if(!isDetail)
			{
				_layout.Children.Clear();
				_contentCreated = false;
				Content = null;
			}
			base.OnDisappearing();
			// A collection is forced after the content is released.
			GC.Collect();
			UnsubscribeMessaging();
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			// Content is built first so the loader exists. The loader then flips on every
			// notification, so it follows how many times IsBusy changed, not its value.
			if(propertyName == "IsBusy")
			{
				if (!_contentCreated)
				{
					CreateContent();
					_contentCreated = true;
				}
				toggleLoader();
			}
		}
		#endregion

		/// <summary>
		/// The user counts as logged in only if all four profile values are non-empty. If any one
		/// is missing, the shared session flag is set to false.
		/// </summary>
		private void verificaLogged(){
			var storedusername = DependencyService.Get<SimpleStorage>().GetString("user_name");
			var storedusersurname = DependencyService.Get<SimpleStorage>().GetString("user_surname");
			var storedusermail = DependencyService.Get<SimpleStorage>().GetString("user_email");
			var storedusernumber = DependencyService.Get<SimpleStorage>().GetString("user_tel_number");

			if (string.IsNullOrEmpty (storedusername) || string.IsNullOrEmpty (storedusersurname) || string.IsNullOrEmpty (storedusermail) || string.IsNullOrEmpty (storedusernumber)) {
				SessionObject.Instance.isUserLogged = false;
			} else {
				SessionObject.Instance.isUserLogged = true;
			}
		}

		#region XAML fields and methods
		/// <summary>
		/// Always starts from an empty toolbar. It adds the shared extra item, then the profile
		/// item only if verificaLogged finds a complete profile.
		/// </summary>
		public void SetToolbarItems(bool adding = false)
		{
			ClearToolbarItems();

			if (toolbarAddizionale != null) {
				ToolbarItems.Add (toolbarAddizionale);
			}
			verificaLogged ();
			if (SessionObject.Instance.isUserLogged) {
				settings = new ToolbarItem{ Icon = "ic_profile.png", Text = "profilo", Command = new Command(AnimatePanel) };

				ToolbarItems.Add (settings);
			}
		}

		public void ClearToolbarItems()
		{
			ToolbarItems.Clear();
		}
		#endregion

		private void CreateContent ()
		{
			// Runs while the page has no content; if Content is already set, nothing is built and
			// nothing is added to _layout.
			if (Content == null) {
				_layout = new RelativeLayout { 
					VerticalOptions = LayoutOptions.FillAndExpand, 
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				// The order sets the stacking: the body is at the bottom, then the loader, then
				// the policy overlay on top.
				createMainLayout ();
				CreateLoader ();
        createInfoPolizza ();

				SetToolbarItems();
				Title = PageTitle();
				Content = _layout;
			}
		}

		private void createMainLayout ()
		{
			_layout.Children.Add (SetContent (), Constraint.RelativeToParent (p => 0), Constraint.RelativeToParent (p => 0), Constraint.RelativeToParent (p => p.Width), Constraint.RelativeToParent (p => p.Height));
		}



		private void CreateLoader()
		{
			// On Android the indicator is a centred 30x30 square: with a 360-wide parent, x = 180
			// - 15 = 165. On other platforms it fills the overlay.
			int loaderWidth = 30;
			_loader = new ActivityIndicator {
				Color = Color.White,
				IsRunning = false
			};

			_loaderContent = new RelativeLayout { 
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba(0, 0, 0, 180), 
				IsVisible = false
			};

			_loaderContent.Children.Add(_loader, Constraint.RelativeToParent(p=> ( Device.OS == TargetPlatform.Android) ? (p.Width / 2) - ((double) loaderWidth / 2) : 0), Constraint.RelativeToParent(p=> ( Device.OS == TargetPlatform.Android) ? (p.Height / 2) - ((double) loaderWidth / 2) : 0), Constraint.RelativeToParent(p=> ( Device.OS == TargetPlatform.Android) ? (double) loaderWidth : p.Width), Constraint.RelativeToParent(p=> ( Device.OS == TargetPlatform.Android) ? (double) loaderWidth : p.Height));

			_layout.Children.Add(_loaderContent, Constraint.RelativeToParent(p=>0), Constraint.RelativeToParent(p=>0), Constraint.RelativeToParent(p=>_layout.Width), Constraint.RelativeToParent(p=>_layout.Height));
		}

		protected void toggleLoader()
		{
			// Before CreateLoader has run there is nothing to toggle.
			if (_loaderContent == null) return;
	
			_loaderContent.IsVisible = !_loaderContent.IsVisible;
			_loader.IsRunning = !_loader.IsRunning;
		}

		protected void AnimatePanel() {
			openLoginPanel ();

		}

		private void SubscribeMessaging()
		{
			// Only this message is subscribed here; UnsubscribeMessaging removes it along with the
			// others.
			Xamarin.Forms.MessagingCenter.Subscribe<object>(this, "openLoginPanel", (sender) =>
				{
					openLoginPanel();
				});
		}

		public async void InviaRichiestaInfo(){
				string storedusername = DependencyService.Get<SimpleStorage> ().GetString ("user_name");
				string storedusersurname = DependencyService.Get<SimpleStorage> ().GetString ("user_surname");
				string storedusermail = DependencyService.Get<SimpleStorage> ().GetString ("user_email");
				string storedusernumber = DependencyService.Get<SimpleStorage> ().GetString ("user_tel_number");

				// If any profile value is missing, the user gets an alert and no request is sent.
				if (string.IsNullOrEmpty (storedusername) || string.IsNullOrEmpty (storedusersurname) || string.IsNullOrEmpty (storedusermail) || string.IsNullOrEmpty (storedusernumber)) {
					await DisplayAlert ("Attenzione !!", "Non è possibile richiedere le informazioni sulla vettura perchè mancano i dati nel profilo", "OK");
					return;
				}

				var args = new Dictionary<string, string> ();
				args.Add ("i", _inviaRichiestaURL);
				args.Add ("n", storedusername);
				args.Add ("c", storedusersurname);
				args.Add ("e", storedusermail);
				args.Add ("t", storedusernumber);
				// A fixed literal is sent here, not a real device identifier.
				args.Add ("k", "iddevice");
				// "AN" is sent for Android and "IOS" for every other platform.
				args.Add ("d", Device.OS == TargetPlatform.Android ? "AN" : "IOS");
				args.Add ("o", " ");

				// Posted without authentication to the configured request-info endpoint.
				var response = await PHttpClient.Instance.PostRequestAsync<VetrinaRichiediResponseModel> (ConfigProperties.Draralin_RichiediInfo, args, ConfigProperties.NO_AUTH);

				var data = response.data as VetrinaRichiediResponseModel;
				// A failed request has already sent its alert from PHttpClient; a refusal shows the
				// server's error.
				if (response.Status != GenericResponse.StatusCode.OK)
					return;
				// A missing body and a refusal both show the message mapped from the error code,
				// which is null when there is no body.
				if (data == null || data.Rifiutata ()) {
					await DisplayAlert ("Attenzione !!", Models.BaseResponseModel.ErrorMessage (data?.ErrCode), "OK");
					return;
				}
				await DisplayAlert ("Attenzione !!", "Richiesta inviata", "OK");
		}

		private async void showEmailDialog(string rif = ""){
			// DisplayAlert returns true for its accept button, which here is "No". So !answer
			// means the user chose "Si", and only then does the login page open.
			var answer = await DisplayAlert("Attenzione", AppResources.ConfirmMessageGoToLoginForCompileForm, "No", "Si");
			if (!answer)
				openLoginPanel ();
			// Reset whatever the user chose.
			BasePage.invioEmail = false;
		}

		public void setAnalyticsVisit(string activePage){
			try{
				// Insights gets the full id, while the Google tracker gets it without the "id_"
				// prefix: "id_login" becomes "login". Any tracking exception is swallowed.
				String value = activePage.Replace("id_", string.Empty);
				Xamarin.Insights.Track(activePage);
				GoogleTracker.Instance.trackAppScreenView (value);
			}catch(Exception){

			}
		}

		/// <summary>
		/// A user without a complete profile is asked to log in. A user with one sends the request
		/// at once.
		/// </summary>
		public async void getUserDataBase(){
				verificaLogged ();
				if (!SessionObject.Instance.isUserLogged) {
					invioEmail = true;
					showEmailDialog ();
				} else {
					InviaRichiestaInfo ();
				}
		}

		public void openLoginPanel() {
			setAnalyticsVisit("id_login");
			// Set before pushing so that this page's OnDisappearing keeps its content for the
			// return. The push is not awaited.
			isDetail = true;
			Navigation.PushAsync(new LoginView());
		}

		public void goTo(Page page) {
			Navigation.PushAsync (page);
		}
	}
}
