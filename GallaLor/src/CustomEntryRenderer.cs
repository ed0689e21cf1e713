using Xamarin.Forms;

namespace GallaLor
{
	/// <summary>
	/// An entry whose "Next" key moves to NextElement.
	/// </summary>
	public class CustomEntryRenderer : Entry
	{
		public VisualElement NextElement { get; set; }
	}
}
