/*
 * Builds a dark menu page with a burger icon, whose content is a vertical stack holding a
 * MenuListView exposed through Menu.
 */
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
			StackLayout menuLayout;
			var topSpacer = new ContentView() { Padding = new Thickness(10, 15, 0, 5) };

			menuLayout = new StackLayout()
            {
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,Padding = (Device.OS == TargetPlatform.iOS ? new Thickness(0,5,0,0) : 0)	
            };
			// On iOS a padded empty spacer goes above the list, in addition to the 5-unit top
			// padding.
			if (Device.OS == TargetPlatform.iOS)
				menuLayout.Children.Add(topSpacer);
			
			menuLayout.Children.Add(Menu);

			Content = menuLayout;
        }

        public ListView Menu { get; set; }
    }
}
