using Xamarin.Forms;

namespace GallaLor
{
	/// <summary>
	/// The showcase: the cars grouped by make. Tapping a car opens its detail page.
	/// </summary>
	public class HomePageView : BasePage
	{
		public override View SetContent()
		{
			var viewModel = (HomePageViewModel)BindingContext;
			var cell = new DataTemplate(typeof(TextCell));
			cell.SetBinding(TextCell.TextProperty, "Modello");
			cell.SetBinding(TextCell.DetailProperty, "Prezzo");

			var list = new ListView {
				IsGroupingEnabled = true,
				GroupDisplayBinding = new Binding("Title"),
				ItemsSource = viewModel.Gruppi,
				ItemTemplate = cell
			};
			list.ItemTapped += (sender, e) => {
				var car = e.Item as CarItem;
				if (car == null) {
					return;
				}
				// The detail page and the information request read the address from here.
				_inviaRichiestaURL = car.Url;
				MessagingCenter.Send<BasePage, string>(this, "goTo", RootPage.ID_VetrinaDetail);
			};

			viewModel.CaricaVetrina();
			return list;
		}

		public override string MessagingName()
		{
			return RootPage.ID_HomePage;
		}

		public override string PageTitle()
		{
			return "GallaLor usato";
		}
	}
}
