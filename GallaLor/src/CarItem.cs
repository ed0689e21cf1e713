namespace GallaLor
{
	/// <summary>
	/// A used car of the showcase; Url is the address of its page.
	/// </summary>
	public class CarItem
	{
		public string Marca { get; set; }
		public string Modello { get; set; }
		public string Prezzo { get; set; }
		public string Url { get; set; }
	}
}
