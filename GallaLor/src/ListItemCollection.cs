/*
 * Observable CarItem list carrying a Title and Marca, both set once by the constructor.
 */
using System.Collections.ObjectModel;

namespace GallaLor
{
	public class ListItemCollection : ObservableCollection< CarItem >
	{
		public ListItemCollection(string title, string marca)
		{
			Title = title;
			Marca = marca;
		}

		public string Title { get; private set; }

		public string Marca { get; private set; }
	}
}
