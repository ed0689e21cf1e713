/*
 * Builds a Xamarin.Forms page where the user enters name, surname, email and phone, and grants
 * consent to data processing. The data is then saved to device storage, and in email mode it is
 * also posted as an information request. Valorizza builds the whole control tree, fills it from
 * SimpleStorage through getUserData and adds a hidden privacy-policy overlay; the constructor and
 * SetContent both run it, and each run replaces mainLayout. saveUserData checks consent, the
 * required fields and the email format, then writes the values to storage. When the page was built
 * with BasePage.invioEmail set, it goes on to richiestaInfo, which reads the values back from
 * storage and posts them. checkChanges compares the entries with the initial* snapshots taken on
 * load and on save.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using System.Net.Http;
using System.Text;

using System.Text.RegularExpressions;
using XLabs.Platform.Device;

namespace GallaLor
{	
	/// <summary>
	/// Shares BasePage's static flags: the page reads invioEmail when it is built and clears it,
	/// together with isDetail, when it disappears.
	/// </summary>
	public class LoginView : BasePage
	{	
		/// <summary>
		/// Static, so every instance shares it. Valorizza copies BasePage.invioEmail into it, and
		/// saveUserData uses it to choose between only saving and also sending the request.
		/// </summary>
		private static bool _isEmail = false;

		public bool hasUnsavedChanges;

		RelativeLayout mainLayout;

		/// <summary>
		/// Static overlay holding the close strip at child index 0 and, while open, the policy
		/// panel after it. Each Valorizza call replaces it with a new one inside the new
		/// mainLayout.
		/// </summary>
		static RelativeLayout infoPolizzaLayout = null;
        WebView infoPolizza = null;
		
		/// <summary>
		/// Snapshots of the field values as loaded from storage or as last saved. checkChanges
		/// compares the entries against them, and saveUserData refreshes the four required ones.
		/// </summary>
		string initialNome, initialCognome, initialCf, initialRagioneSociale, initialTelefono, initialTarga, initialEmail;
		
		Style labelStyle, entryStyle;
		
		CustomEntryRenderer NomeEntry , CognomeEntry , RagioneSocialeEntry , TelefonoEntry , TargaEntry, EmailEntry;
		
		Image CheckBoxTrattamentoDati ;
		/// <summary>
		/// Consent state, toggled by tapping the checkbox image and restored from storage.
		/// saveUserData refuses to continue while it is false.
		/// </summary>
		bool selectedTrattamentoDati ;
		
		Button SubmitButton , CancelButton ;
		
		public LoginView ()
		{	
						
			mainLayout = new RelativeLayout();
						
			// Both styles must exist before Valorizza runs, because the entries and field labels
			// it creates use them.
			labelStyle = new Style (typeof(Label)) {
				Setters = {
					new Setter {
						// Labels sit at the top left with a fixed width of 130. The font is 12 on
						// the smaller iPhone models flagged by RootPage and 15 otherwise.
						Property = Label.HorizontalOptionsProperty,
						Value = LayoutOptions.Start
					},
					new Setter {
						Property = Label.VerticalOptionsProperty,
						Value = LayoutOptions.Start
					},
					new Setter{ 
						Property = Label.HorizontalTextAlignmentProperty, 
						Value = TextAlignment.Start 
					},
                    new Setter {
						Property = Label.WidthRequestProperty,
						Value = 130
					},
					new Setter {
						Property = Label.FontSizeProperty,
						Value = (RootPage.isIphone4 || RootPage.isIphone5) ? 12 : 15
					},
					new Setter {
						Property = Label.TextColorProperty,
						Value =  Xamarin.Forms.Color.Black
					}
				}
			};
			
			// Targets CustomEntryRenderer so that entries of that type can take it; they fill the
			// width and are centered vertically.
			entryStyle = new Style (typeof(CustomEntryRenderer)) {
				Setters = {
					new Setter {
						Property = Entry.HorizontalOptionsProperty,
						Value = LayoutOptions.FillAndExpand
					},
					new Setter {
						Property = Entry.VerticalOptionsProperty,
						Value = LayoutOptions.Center
					},
					new Setter{ 
						Property = Entry.TextColorProperty, 
						Value = Xamarin.Forms.Color.Black 
					}
				}
			};
			
			// Valorizza replaces mainLayout with a freshly built one, so the layout created above
			// is never shown. Content must therefore be set after Valorizza returns.
			Valorizza();
            base.Content = mainLayout;
			
			
			
		}

		/// <summary>
		/// Needs Valorizza to have run, since it uses every entry and the submit button, the two
		/// hidden entries included.
		/// </summary>
		public void UnfocusEntries() 
		{
			NomeEntry.Unfocus(); 
			CognomeEntry.Unfocus(); 
			RagioneSocialeEntry.Unfocus(); 
			TelefonoEntry.Unfocus(); 
			TargaEntry.Unfocus(); 
			EmailEntry.Unfocus(); 
			SubmitButton.Unfocus();
		}
		
		/// <summary>
		/// Pops this page with animation. Both the cancel button and a successful request in
		/// richiestaInfo use it, and the returned task is not awaited.
		/// </summary>
		private void annullaUserData () {
			
			Navigation.PopAsync(true);
			
			
		}

		/// <summary>
		/// Runs from the submit button's command. Checks go in order: consent first, then the four
		/// required fields, then the email format. The first failure shows an alert and returns
		/// before anything is stored.
		/// </summary>
		private void saveUserData ()
		{	
			
			Focus();
						
			if (!selectedTrattamentoDati) 
			{
				DisplayAlert ("Attenzione", "Devi Autorizzare il trattamento dei dati per proseguire.", "Ok");
				return;
			}
			
			// All four required fields are checked before deciding, so every empty one gets the
			// hint placeholder in one pass instead of stopping at the first.
			bool mancaCampo = false;
			
			if (string.IsNullOrEmpty(NomeEntry.Text)) {
				// A placeholder only shows while its entry is empty, so it doubles as the
				// missing-field hint.
				NomeEntry.Placeholder = "Campo obbligatorio";
				mancaCampo = true;
			}
			
			if (string.IsNullOrEmpty(CognomeEntry.Text)) {
				CognomeEntry.Placeholder = "Campo obbligatorio";
				mancaCampo = true;
			}
			
			if (string.IsNullOrEmpty(EmailEntry.Text)) {
				EmailEntry.Placeholder = "Campo obbligatorio";
				mancaCampo = true;
			}
			
			if (string.IsNullOrEmpty(TelefonoEntry.Text)) {
				TelefonoEntry.Placeholder = "Campo obbligatorio";
				mancaCampo = true;
			}
			
			if (mancaCampo) 
			{
				DisplayAlert ("Attenzione", "Per salvare i tuoi dati è necessario compilare tutti i campi obbligatori.", "Ok");
				return ;
			}
			else if (! IsValidEmailAddress (EmailEntry.Text) ) 
			{
				// This branch is reached only with non-empty email text, so the regex never
				// receives null or an empty string.
				DisplayAlert ("Attenzione", "L'indirizzo email inserito non è valido.", "Ok");
				return ;
			}
			else 
			{
				//SAVE Parameters
				
				initialNome = NomeEntry.Text ;
				// Refreshing the snapshots means checkChanges stops reporting these fields as
				// changed after a save.
				initialCognome = CognomeEntry.Text ;
				initialEmail = EmailEntry.Text ;
				initialTelefono = TelefonoEntry.Text ;
				
                // Values must be in storage before richiestaInfo runs, because it reads them back
                // from storage rather than from the entries.
                DependencyService.Get<SimpleStorage>().SetString("user_name", NomeEntry.Text);
                DependencyService.Get<SimpleStorage>().SetString("user_surname", CognomeEntry.Text);
                DependencyService.Get<SimpleStorage>().SetString("user_email", EmailEntry.Text);
                DependencyService.Get<SimpleStorage>().SetString("user_tel_number", TelefonoEntry.Text);
                DependencyService.Get<SimpleStorage>().SetBool("user_trattamento_dati", selectedTrattamentoDati);
				
				// Marks the shared session as logged in once the data are stored.
				SessionObject.Instance.isUserLogged = true ;
				
			}
			// In email mode the request's own alerts take the place of the plain saved message.
			if (_isEmail)
			richiestaInfo();
			else
			DisplayAlert ("Aggiornamento", "I dati sono stati memorizzati", "Ok");
		}


		/// <summary>
		/// Rereads the four values from storage and only shows an alert if any of them is null or
		/// empty. Otherwise it posts them as a form without authentication and reports the outcome.
		/// Being async void, callers cannot await it.
		/// </summary>
		async void richiestaInfo ( ) 
		{
            String user_name = DependencyService.Get<SimpleStorage>().GetString("user_name");
            String user_surname = DependencyService.Get<SimpleStorage>().GetString("user_surname");
            String user_email = DependencyService.Get<SimpleStorage>().GetString("user_email");
            String user_tel_number = DependencyService.Get<SimpleStorage>().GetString("user_tel_number");
            
            if (String.IsNullOrEmpty(user_name)|| String.IsNullOrEmpty(user_surname)|| String.IsNullOrEmpty(user_email)|| String.IsNullOrEmpty(user_tel_number))
            {
                await DisplayAlert("Attenzione !!", "Non è possibile richiedere le informazioni sulla vettura perchè mancano i dati nel profilo", "OK");
            }
            else
            {
				// Form body with one-letter keys holding the request URL field, the four profile
				// values, a fixed device string, a platform code and a single space.
				Dictionary<string, string> tmpDictBody = new Dictionary<string, string>();
                tmpDictBody.Add("i", _inviaRichiestaURL);
                tmpDictBody.Add("n", user_name);
                tmpDictBody.Add("c", user_surname);
                tmpDictBody.Add("e", user_email);
                tmpDictBody.Add("t", user_tel_number);
                tmpDictBody.Add("k", "iddevice");
                // Any platform other than Android is reported as IOS.
                tmpDictBody.Add("d", Device.OS == TargetPlatform.Android ? "AN" : "IOS");
                tmpDictBody.Add("o", " ");

                GenericResponse vetrinaDetailRichiestaInviataResponse = await PHttpClient.Instance.PostRequestAsync<VetrinaRichiediResponseModel>(ConfigProperties.Draralin_RichiediInfo, tmpDictBody, ConfigProperties.NO_AUTH);
                // The as cast yields null when data is missing or of another type, and the check
                // below handles that the same way as a refusal.
                VetrinaRichiediResponseModel odataOggetto = vetrinaDetailRichiestaInviataResponse.data as VetrinaRichiediResponseModel;

                // A failed request has already sent its alert from PHttpClient; a refusal shows the
                // server's error and the page stays open. Otherwise the page is popped.
                if (vetrinaDetailRichiestaInviataResponse.Status != GenericResponse.StatusCode.OK)
                    return;
                if (odataOggetto == null || odataOggetto.Rifiutata())
                {
                    await DisplayAlert("Attenzione !!", Models.BaseResponseModel.ErrorMessage(odataOggetto?.ErrCode), "OK");
                    return;
                }
                await DisplayAlert("Richiesta Informazioni", "Richiesta inviata.", "OK");

                // The page is left only after the success alert has been dismissed, because that
                // alert is awaited.
                this.annullaUserData();
            }
		}


		    
		/// <summary>
		/// Clears both static flags, so the next page built starts without detail or email mode
		/// unless they are set again first. The static _isEmail keeps its value until the next
		/// Valorizza.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			BasePage.isDetail = false ;
			BasePage.invioEmail = false ;
		}
		
		/// <summary>
		/// Fills the entries, the checkbox and the initial* snapshots from storage. Only non-null
		/// values overwrite, so the hidden targa and ragione sociale entries keep their "-" when
		/// nothing is stored. A stored false leaves the checkbox as Valorizza set it.
		/// </summary>
		private void getUserData () {
            String user_name = DependencyService.Get<SimpleStorage>().GetString("user_name");
            String user_surname = DependencyService.Get<SimpleStorage>().GetString("user_surname");
            String user_email = DependencyService.Get<SimpleStorage>().GetString("user_email");
            String user_tel_number = DependencyService.Get<SimpleStorage>().GetString("user_tel_number");
            String user_get_targa = DependencyService.Get<SimpleStorage>().GetString("user_targa");
            String user_ragioneSociale = DependencyService.Get<SimpleStorage>().GetString("user_ragioneSociale");
            Boolean user_get_trattamento_dati = DependencyService.Get<SimpleStorage>().GetBool("user_trattamento_dati");
			
			if (user_name != null)
			{
				NomeEntry.Text = user_name;
				initialNome = user_name;
			}
            if (user_surname != null)
            {
                CognomeEntry.Text = user_surname;
                initialCognome = user_surname;
            }

            if (user_email != null)
			{
				EmailEntry.Text = user_email;
				initialEmail = user_email;
			}
			
			if (user_tel_number != null)
			{
				TelefonoEntry.Text = user_tel_number;
				initialTelefono = user_tel_number;
			}

            if (user_get_targa != null)
            {
                TargaEntry.Text = user_get_targa;
                initialTarga = user_get_targa;
            }
            if (user_ragioneSociale != null)
            {
                RagioneSocialeEntry.Text = user_ragioneSociale;
                initialRagioneSociale = user_ragioneSociale;
            }
            if (user_get_trattamento_dati == true)
			{
				CheckBoxTrattamentoDati.Source = ImageSource.FromFile ("checkbox_selected.png");
				selectedTrattamentoDati = true;
			}
			

		}


		/// <summary>
		/// Rebuilds the whole page from storage and the current invioEmail flag, so anything typed
		/// but not saved is replaced by the stored values.
		/// </summary>
		public override View SetContent()
		{
			Valorizza(); 
			base.Content = mainLayout;
			return Content;
		}

		
		/// <summary>
		/// Builds the full-screen overlay: a semi-transparent black layer with a white close strip
		/// 40 high, 20 in from each side and 20 above the bottom edge. It is added last to
		/// mainLayout, so it draws above the background and the form, and it starts hidden.
		/// </summary>
		private void createInfoPolizza () 
		{
			infoPolizzaLayout = new RelativeLayout() 
			{ 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand ,
				BackgroundColor = Color.FromRgba(0, 0, 0, 180)
			};

			Button closeInfoServizio = new Button ()
			{
				Text="Chiudi", 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				BackgroundColor = Color.Transparent
			};
			
			closeInfoServizio.Clicked += CloseInformativa;
						
			// This strip is child 0, and CloseInformativa relies on that index to keep it.
			infoPolizzaLayout.Children.Add( new StackLayout () { Children = {closeInfoServizio}, BackgroundColor = Color.White } , Constraint.RelativeToParent ((RelativeLayout p) => {  return (20);}), Constraint.RelativeToParent ((RelativeLayout p) => {return p.Height- 60;  }), Constraint.RelativeToParent ((RelativeLayout p) => {return p.Width - 40;}), Constraint.RelativeToParent ((RelativeLayout p) => {  return (40);}));
			
			mainLayout.Children.Add (infoPolizzaLayout ,Constraint.RelativeToParent((RelativeLayout p) => { return 0; }), Constraint.RelativeToParent((RelativeLayout p) => { return 0; }), Constraint.RelativeToParent((RelativeLayout p) => { return p.Width; }), Constraint.RelativeToParent((RelativeLayout p) => { return p.Height; }));
			
			infoPolizzaLayout.IsVisible = false;
		}
		
		/// <summary>
		/// Drops the WebView reference, then fades the overlay from full opacity to 0 over 300 ms
		/// before hiding it. The fade is awaited, so hiding and removing the panel wait until it
		/// completes.
		/// </summary>
		async void CloseInformativa (object sender , EventArgs e) 
		{	
			
			infoPolizza = null ;
			
			infoPolizzaLayout.Opacity = 1;
            await infoPolizzaLayout.FadeTo(0, 300, Easing.SinOut);
            infoPolizzaLayout.IsVisible = false;
			// The panel that OpenInformativa added goes, leaving only the close strip.
			while (infoPolizzaLayout.Children.Count > 1)
				infoPolizzaLayout.Children.RemoveAt (1);
		}
		
		/// <summary>
		/// Does nothing until createInfoPolizza has run. Opacity is set to 0 before showing so the
		/// 300 ms fade-in starts from transparent. The fade is not awaited, so the WebView panel is
		/// built while it runs.
		/// </summary>
		private void OpenInformativa () {
			
			if (infoPolizzaLayout == null) {
				return ;
			}
			
			infoPolizzaLayout.Opacity = 0;
			infoPolizzaLayout.IsVisible = true;
			infoPolizzaLayout.FadeTo(1, 300, Easing.SinIn);
			
            // The policy page is loaded from the base URL that IBaseUrl supplies for the platform.
            infoPolizza = new WebView() {BackgroundColor = Xamarin.Forms.Color.White, Source = DependencyService.Get<IBaseUrl>().Get() + "/PrivacyPolicy.html"};
			
			//DISPLAY
			RelativeLayout infoPolizzaHolder = new RelativeLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Xamarin.Forms.Color.White };
						
			// The WebView is inset 10 from the left, right and top of the white holder and reaches
			// its bottom.
			infoPolizzaHolder.Children.Add( infoPolizza, Constraint.RelativeToParent ((RelativeLayout p) => {  return (10);}), Constraint.RelativeToParent ((RelativeLayout p) => {  return (10);}), Constraint.RelativeToParent ((RelativeLayout p) => {return p.Width- 20;}), Constraint.RelativeToParent ((RelativeLayout p) => {return p.Height - 10;}));
			
			// The panel runs from 20 down to 60 above the bottom, ending where the close strip
			// starts. On a 600-high overlay it covers y 20 to 540, and the strip covers 540 to
			// 580.
			infoPolizzaLayout.Children.Add( infoPolizzaHolder, Constraint.RelativeToParent ((RelativeLayout p) => {  return (20);}), Constraint.RelativeToParent ((RelativeLayout p) => {  return (20);}), Constraint.RelativeToParent ((RelativeLayout p) => {return p.Width- 40;}), Constraint.RelativeToParent ((RelativeLayout p) => {return p.Height - 80;}));
			
			
			infoPolizzaLayout.IsVisible = true;
		}
		
		/// <summary>
		/// Builds every control and layout from scratch and assigns a new mainLayout. The entries
		/// are created before getUserData fills them, and createInfoPolizza runs last so the
		/// overlay sits on top.
		/// </summary>
		private void Valorizza () 
		{
			// Read at build time, so a later change to BasePage.invioEmail has no effect until the
			// page is rebuilt.
			_isEmail = BasePage.invioEmail;
			
			//TITOLO
			StackLayout titolo = new StackLayout() { Children = {new Label () { Text = "inserisci i tuoi dati per richiedere informazioni", HorizontalOptions = LayoutOptions.FillAndExpand,  VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, FontSize = (RootPage.isIphone4 || RootPage.isIphone5) ? 14 : 16, TextColor = ColorResources.Orange}} , Padding = new Thickness (30,0,30,0) };
			
			// Both versions of the submit button run this same save path; only their text tells
			// the user whether a request will also be sent.
			Command command = new Command(() => { this.saveUserData();});

			//Submit Button
			if (_isEmail) {
				SubmitButton = new Button () { Command = command, Text = "invia", BackgroundColor = ColorResources.Orange, TextColor = Xamarin.Forms.Color.White, };
			} else {
				SubmitButton = new Button () { Command = command, Text = "salva" , BackgroundColor = ColorResources.Orange, TextColor = Xamarin.Forms.Color.White, };
			}
			
			//Nome Controls
			NomeEntry = new CustomEntryRenderer() { Style = entryStyle };
			// The Completed handlers move focus from Nome to Cognome, Email, Telefono and then the
			// submit button, skipping the two hidden entries.
			NomeEntry.Completed += (object sender, EventArgs e) => { CognomeEntry.Focus(); };
			
			//Cognome Controls
			CognomeEntry = new CustomEntryRenderer() { Style = entryStyle };
			NomeEntry.NextElement = CognomeEntry;
			CognomeEntry.Completed += (object sender, EventArgs e) => { EmailEntry.Focus(); };
			CognomeEntry.NextElement = RagioneSocialeEntry;
			
			//ragione sociale
			RagioneSocialeEntry = new CustomEntryRenderer() { Style = entryStyle , IsVisible = false };
			// Hidden and prefilled with "-", so it carries a value unless storage supplies another
			// one.
			RagioneSocialeEntry.Text = "-";
			RagioneSocialeEntry.Completed += (object sender, EventArgs e) => { EmailEntry.Focus(); };

			//Email Controls
			EmailEntry = new CustomEntryRenderer() { Style = entryStyle , Keyboard = Keyboard.Email };
			RagioneSocialeEntry.NextElement = EmailEntry;
			EmailEntry.Completed += (object sender, EventArgs e) => { TelefonoEntry.Focus(); };
			
			//Telefono Controls
			TelefonoEntry = new CustomEntryRenderer() { Style = entryStyle , Keyboard = Keyboard.Numeric };
            TelefonoEntry.MaxLength = 15;
			EmailEntry.NextElement = TelefonoEntry;

			TelefonoEntry.Completed += (object sender, EventArgs e) => { SubmitButton.Focus(); };
			
			//targa
			TargaEntry = new CustomEntryRenderer() { Style = entryStyle , IsVisible = false, };
			TelefonoEntry.NextElement = TargaEntry;
			TargaEntry.IsVisible = false;
			TargaEntry.Text = "-";
			TargaEntry.Completed += (object sender, EventArgs e) => { SubmitButton.Focus(); };
			
			//TRATTAMENTO DATI
			CheckBoxTrattamentoDati = new Image () { Aspect = Aspect.AspectFill };
			CheckBoxTrattamentoDati.Source = ImageSource.FromFile ("checkbox_unselected.png");
			TapGestureRecognizer tapgestureCheckBox = new TapGestureRecognizer();
			tapgestureCheckBox.Tapped += (object sender, EventArgs e) => 
			{ 
				// Each tap flips the flag and swaps the image to match. Nothing is stored until
				// saveUserData runs.
				selectedTrattamentoDati = !selectedTrattamentoDati ;
				if (selectedTrattamentoDati) 
				{
					CheckBoxTrattamentoDati.Source = ImageSource.FromFile ("checkbox_selected.png");
				}
				else 
				{
					CheckBoxTrattamentoDati.Source = ImageSource.FromFile ("checkbox_unselected.png");
				}
			};
			
			CheckBoxTrattamentoDati.GestureRecognizers.Add (tapgestureCheckBox);
			
			// Runs after all entries and the checkbox exist, since it writes into them.
			getUserData();
			

			
			RelativeLayout telefonoTargaLayout = new RelativeLayout () { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand , };
			telefonoTargaLayout.Children.Add( new StackLayout () { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill , Spacing = 0, Padding = 0, Children = { new Label() { Text = "telefono*" , Style = labelStyle } , TelefonoEntry }, }, 
                                                                                                                                                                    Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return 0;
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return 0; 
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				// The phone column takes four sevenths of the row less a 10 gap, and the hidden
				// targa column starts at four sevenths and takes the remaining three. On a
				// 350-wide row the phone spans 0 to 190 and targa 200 to 350.
				return (p.Width / 7) * 4 - 10; 
			}),
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return 50; 
			})
			);
			
			telefonoTargaLayout.Children.Add( new StackLayout () { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill , Spacing = 0, Padding = 0, Children = { TargaEntry }, }, 
                                        Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return (p.Width / 7) * 4;
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return 0; 
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return (p.Width / 7) * 3; 
			}),
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return 50; 
			})
			);
			
			RelativeLayout trattamentoDatiLayout = new RelativeLayout () { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand , Padding = new Thickness (0,20,0,0)};
			
			trattamentoDatiLayout.Children.Add( CheckBoxTrattamentoDati
                                            , Constraint.RelativeToParent ((RelativeLayout p) => 
			                                {  
				                               return 0;
			                                }), 
			                                Constraint.RelativeToParent ((RelativeLayout p) => 
			                                { 
				                               // The checkbox is a 22 by 22 square, placed lower on
				                               // Android than on iOS.
				                               return Device.OS == TargetPlatform.iOS ? 25 : 35; 
			                                }), 
			                                Constraint.RelativeToParent ((RelativeLayout p) => 
			                                { 
				                               return 22; 
			                                }),
			                                Constraint.RelativeToParent ((RelativeLayout p) => 
			                                { 
				                               return 22; 
			                                })
			                                );
			
			Label trattamentoDatiLabel = new Label() { Text = "Do il consenso al trattamento dei miei dati personali", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, VerticalTextAlignment= TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontSize = (RootPage.isIphone4 || RootPage.isIphone5) ? 8 : 10, TextColor = Color.Black };
			
			CustomLabelRenderer trattamentoDatiLink = new CustomLabelRenderer() { Text = "Privacy Policy GallaLor" , VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, VerticalTextAlignment= TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontSize = (RootPage.isIphone4 || RootPage.isIphone5) ? 8 : 10, TextColor = Color.Black, IsUnderline = true};
			
			
			TapGestureRecognizer apriInformativa = new TapGestureRecognizer();
			apriInformativa.Tapped += (object sender, EventArgs e) => 
			{
				// The "openInformativa" message goes out through MessagingCenter before the
				// overlay opens.
				Xamarin.Forms.MessagingCenter.Send<object>(this, "openInformativa");
				OpenInformativa () ;
			};

			trattamentoDatiLink.GestureRecognizers.Add(apriInformativa);
			// The same recognizer is attached to both the consent text and the link, so tapping
			// either one opens the policy.
			trattamentoDatiLabel.GestureRecognizers.Add(apriInformativa);
			
			trattamentoDatiLayout.Children.Add( new StackLayout () { Spacing = 0, Children = { trattamentoDatiLabel , trattamentoDatiLink } }
			                                   , Constraint.RelativeToParent((RelativeLayout p) => {  return (p.Width / 7) - 10 ;}), 
			                                   Constraint.RelativeToParent((RelativeLayout p) => { return (Device.OS == TargetPlatform.iOS ? 15 : 35) ;}), 
			                                   Constraint.RelativeToParent((RelativeLayout p) => { return (p.Width / 7 ) * 4;}),
			                                   Constraint.RelativeToParent((RelativeLayout p) => { return  50 ;}) );

			
			RelativeLayout confermaAnnullaLayout = new RelativeLayout () { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand , HeightRequest = (RootPage.isIphone4 || RootPage.isIphone5) ? 120 : 160};
			
			confermaAnnullaLayout.Children.Add(SubmitButton, 
                                                Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				// Submit starts at five sevenths of the width and is two sevenths wide, so it ends
				// at the right edge. On a 350-wide row it spans 250 to 350.
				return (p.Width / 7) *5;
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return Device.OS == TargetPlatform.iOS ? 15 : 35; 
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return (p.Width / 7) * 2;
			}),
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return 40; 
			})
			);

			//CancelButton 
			CancelButton = new Button () { Command = new Command(() => { this.annullaUserData();}), Text = "annulla", BackgroundColor = ColorResources.Orange, TextColor = Xamarin.Forms.Color.White, };

			confermaAnnullaLayout.Children.Add(CancelButton, 
                                                Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				// Cancel's x is the width divided by 161, times 5, which is about 10.9 on a
				// 350-wide row. Its width is two sevenths, the same as submit.
				return (p.Width / 161) *5;
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return Device.OS == TargetPlatform.iOS ? 15 : 35; 
			}), 
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return (p.Width / 7) * 2;
			}),
			Constraint.RelativeToParent ((RelativeLayout p) => 
			{ 
				return 40; 
			})
			);

			// The form is rebuilt into this new mainLayout. The constructor and SetContent assign
			// it to Content after Valorizza returns.
			mainLayout = new RelativeLayout() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand};
			
			StackLayout outerStack = new StackLayout() { Padding = 20, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand , Orientation = StackOrientation.Vertical , Spacing = 0 , Children = { titolo , new Label() { Text = "nome*" , Style = labelStyle } , NomeEntry , new Label() { Text = "cognome*" , Style = labelStyle } , CognomeEntry , RagioneSocialeEntry , new Label() { Text = "email*" , Style = labelStyle } , EmailEntry  ,  telefonoTargaLayout , trattamentoDatiLayout , confermaAnnullaLayout} };

			Image backImage = new Image() { Aspect=Aspect.AspectFill , Source = ImageSource.FromFile("my_profile_bg.jpg") };
			
			// Children are added back to front: the background image, then the scrolling form,
			// then the overlay from createInfoPolizza.
			mainLayout.Children.Add(backImage, 
									Constraint.RelativeToParent ((RelativeLayout p) => 
										{ 
											return 0;
										}), 
									Constraint.RelativeToParent ((RelativeLayout p) => 
										{ 
											return 0; 
										}), 
									Constraint.RelativeToParent ((RelativeLayout p) => 
										{ 
											return p.Width;
										}), 
									Constraint.RelativeToParent ((RelativeLayout p) => 
										{ 
											return p.Height; 
										})
									);

			mainLayout.Children.Add((new ScrollView() { Content = outerStack }), Constraint.RelativeToParent ((RelativeLayout p) => 
			                                                                                    { 
				                                                                                    return 0;
			                                                                                    }), 
			                        Constraint.RelativeToParent ((RelativeLayout p) => 
			                        { 
				                        return 0; 
			                        }), 
			                        Constraint.RelativeToParent ((RelativeLayout p) => 
			                        { 
				                        return p.Width; 
			                        }),
			                        Constraint.RelativeToParent ((RelativeLayout p) => 
			                        { 
				                        return p.Height; 
			                        })
			);
			
			createInfoPolizza ();
		}

		/// <summary>
		/// Returns false when all four visible entries are exactly string.Empty. Otherwise it
		/// returns true as soon as any entry, hidden ones included, differs from its snapshot.
		/// </summary>
		public bool checkChanges () 
		{
			if (NomeEntry.Text == string.Empty && CognomeEntry.Text == string.Empty && EmailEntry.Text == string.Empty && TelefonoEntry.Text == string.Empty) 
			{
				return false;
			}
			
			if (initialNome != NomeEntry.Text)
			{
				return true;
			}
			
			if (initialCognome != CognomeEntry.Text)
			{
				return true;
			}

            if (initialRagioneSociale != RagioneSocialeEntry.Text)
            {
                return true;
            }
            if (initialTarga != TargaEntry.Text)
            {
                return true;
            }
            if (initialEmail != EmailEntry.Text)
			{
				return true;
			}
			
			if (initialTelefono != TelefonoEntry.Text)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Matches the whole string. The local part is dot-separated runs with no spaces, brackets,
		/// commas, semicolons, colons, quotes or @, or else a quoted string. The domain is either a
		/// bracketed dotted quad of 1 to 3 digit groups, or letter-digit-hyphen labels ending in a
		/// dot and at least two letters. A domain with no dot, or one ending in a single letter,
		/// fails.
		/// </summary>
		public static bool IsValidEmailAddress(String emailaddress) {
			
			String RegularExpressionCheck = "^(([^<>()[\\]\\\\.,;:\\s@\\\"]+(\\.[^<>()[\\]\\\\.,;:\\s@\\\"]+)*)|(\\\".+\\\"))@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\])|(([a-zA-Z\\-0-9]+\\.)+[a-zA-Z]{2,}))$";
			
			Regex r = new Regex(RegularExpressionCheck);
			
			System.Text.RegularExpressions.Match m = r.Match (emailaddress);
			return m.Success;
		}

		//OVERRIDES
		public override string PageTitle ()
		{
			// Title this page reports through the BasePage override.
			return "GallaLor usato";
		}

		public override string MessagingName ()
		{
			return RootPage.ID_VetrinaDetail;
		}
	}
}
