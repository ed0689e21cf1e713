using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using XLabs.Forms.Mvvm;

namespace GallaLor
{
	/// <summary>
	/// Loads the showcase's cars from the web service and groups them by make.
	/// </summary>
	public class HomePageViewModel : ViewModel
	{
		public ObservableCollection<ListItemCollection> Gruppi { get; } = new ObservableCollection<ListItemCollection>();

		public async void CaricaVetrina()
		{
			MessagingCenter.Send<ViewModel, bool>(this, LPMessages.SET_IS_BUSY, true);
			var response = await PHttpClient.Instance.GetRequestAsync<List<CarItem>>(ConfigProperties.Draralin_Vetrina, null);
			MessagingCenter.Send<ViewModel, bool>(this, LPMessages.SET_IS_BUSY, false);

			// A failed request has already sent its alert from PHttpClient.
			if (response.Status != GenericResponse.StatusCode.OK) {
				return;
			}
			// A rebuilt page loads the cars again, so the old groups go first.
			Gruppi.Clear();
			var auto = response.data as List<CarItem>;
			if (auto == null || auto.Count == 0) {
				MessagingCenter.Send<ViewModel, string>(this, LPMessages.ALERT_DATI_NON_PRESENTI, "Nessuna vettura disponibile al momento.");
				return;
			}
			foreach (var marca in auto.GroupBy(a => a.Marca)) {
				var gruppo = new ListItemCollection(marca.Key, marca.Key);
				foreach (var car in marca) {
					gruppo.Add(car);
				}
				Gruppi.Add(gruppo);
			}
		}
	}
}
