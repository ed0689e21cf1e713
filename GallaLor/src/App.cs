/*
 * Builds the app's first page and hooks lifecycle events. The constructor calls Init, which
 * attaches handlers to the XLabs IXFormsApp events when the resolver returns an instance. It then
 * sets MainPage from GetMainPage. GetMainPage registers the HomePageView/HomePageViewModel pair
 * with the ViewFactory before it creates RootPage.
 */
using XLabs.Forms.Mvvm;
using XLabs.Ioc;
using XLabs.Platform.Mvvm;
using Xamarin.Forms;
using GallaLor.Resx;

namespace GallaLor
{
	public class App : Application
	{
		public App ()
		{
			Init();
			MainPage = GetMainPage();
		}

		 
        #region XLabs Methods

        /// <summary>
        /// Initialize the Xlabs Application
        /// </summary>
        public static void Init ()
        {
            var application = Resolver.Resolve<IXFormsApp> ();
            // With a null resolve, no lifecycle handlers are attached and startup goes on without
            // them.
            if (application == null) return;

            application.Closing += (o, e) => {                
            };

            application.Error += (o, e) => {                
            };

            application.Initialize += (o, e) => {                
            };

            application.Resumed += (o, e) => {                
            };

            application.Rotation += (o, e) => {                
            };
            application.Startup += (o, e) => {                
            };

            application.Suspended += (o, e) => {                
            };    
        }


        #endregion

        /// <summary>
        /// Return the first page
        /// </summary>
        /// <returns>The first page (Xamarin.Forms.Page)</returns>
        public static Page GetMainPage ()
        {
        	// Registration runs before RootPage is built and is repeated on every call of this
        	// public method.
        	RegisterViews ();
            return new RootPage();
        }

		protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}

        /// <summary>
        /// Register the viewModels into the factory
        /// </summary>
        private static void RegisterViews()
        {   
            // Pairs HomePageView with HomePageViewModel in the XLabs ViewFactory, so that view
            // type is bound to that view model.
            ViewFactory.Register<HomePageView, HomePageViewModel> ();
         
        }

	}
}
