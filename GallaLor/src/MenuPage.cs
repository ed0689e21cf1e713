using Xamarin.Forms;

namespace GallaLor
{
    public class MenuPage : ContentPage
    {
        public MenuPage()
        {
            Icon = "menu_burger.png";
            Title =  "menu";
            BackgroundColor = ColorResources.HomeFontDark; 

            Menu = new MenuListView();
			StackLayout BackButtonLayout;
			// An empty padded view used only on iOS to push the list down as a top spacer.
			var backButton = new ContentView() { Padding = new Thickness(10, 15, 0, 5) };

			BackButtonLayout = new StackLayout()
            {
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,Padding = (Device.OS == TargetPlatform.iOS ? new Thickness(0,5,0,0) : 0)	
            };
			// Only iOS gets the spacer and the extra top padding of 5.
			if (Device.OS == TargetPlatform.iOS)
				BackButtonLayout.Children.Add(backButton);
			
			BackButtonLayout.Children.Add(Menu);

			Content = BackButtonLayout;
        }

        public ListView Menu { get; set; }
    }
}
