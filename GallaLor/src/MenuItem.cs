/*
 * Defines the side-menu entries and the list that shows them. MenuListData fills a list with four
 * fixed items, each pairing a title and icon file with an Id from RootPage and the page type it
 * stands for. MenuListView uses that list as its items and renders each one with a MenuCell.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GallaLor {
	public class MenuItem
    {
        public MenuItem()
        {
        }

        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }

		public string Id { get; set; }
    }

	public class MenuListData : List<MenuItem> {
		
		public MenuListData () {
			Add (new MenuItem { Title = "home", Id = RootPage.ID_HomePage, IconSource = "ic_side_home.png", TargetType = typeof(HomePageView) });
			Add(new MenuItem { Title = "garanzia", Id = RootPage.ID_Journal, IconSource = "draralin_journal.png", TargetType = typeof(JournalWebViewPage) });
			Add(new MenuItem { Title = "contatti", Id = RootPage.ID_Contatti, IconSource = "ic_side_contattaci.png", TargetType = typeof(ContattiPage) });
			Add(new MenuItem { Title = "promozioni e novità", Id = RootPage.ID_Condizioni, IconSource = "draralin_condizioni.png", TargetType = typeof(CondizioniWebViewPage) });
		}
	}

	public class MenuListView : ListView {
		public MenuListView () {
			
			List<MenuItem> data = new MenuListData ();

			ItemsSource = data;
			VerticalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Color.Transparent;
			SeparatorVisibility = SeparatorVisibility.None;
			// The row height of 60 matches the Height each MenuCell sets on itself.
			RowHeight = 60;
			SeparatorColor = ColorResources.White;

			var cell = new DataTemplate (typeof(MenuCell)); 
			ItemTemplate = cell;
		}
	}
}
