/*
 * Holds the app's shared color palette as static read-only fields, so every page reads the same
 * values. The values are built once, when the class is first used, and the two platform-dependent
 * ones check Device.OS only at that moment.
 */
using Xamarin.Forms;

namespace GallaLor
{
	public static class ColorResources
	{
		public static readonly Color Orange = Device.OS == TargetPlatform.iOS ?  Color.FromHex("#f5821e") : Color.FromHex("#F5821E");
		/// <summary>
		/// FromRgb takes channels on a 0 to 255 scale, so 170,170,170 is a mid-light gray.
		/// </summary>
		public static readonly Color LeftMenuTextColor = Color.FromRgb(170, 170, 170);
		public static readonly Color Gray = Color.FromRgb(240,240,237);//240,240,237
		public static readonly Color HomeGray = Color.FromRgb(245,245,245);
		public static readonly Color SeparatorColor = Color.FromRgb(204, 204, 204);
		public static readonly Color HomeDarkGray = Color.FromRgb(102,102,102);
		public static readonly Color HomeFontDark = Color.FromRgb(51,51,51);
		public static readonly Color DarkGray = Color.FromRgb(84, 84, 84);
		public static readonly Color White = Color.White;
		public static readonly Color Black = Color.Black;
		public static readonly Color Blue = Color.Blue;
		public static readonly Color BlueDraralin = Color.FromRgb(11, 96, 256);
		public static readonly Color GrayDraralin = Color.FromRgb(90,90,95);

		//News
		public static readonly Color NewsElementBackground = Color.FromRgb(243,243,240);
		/// <summary>
		/// Has the same RGB as SeparatorColor but is its own field, so changing one leaves the
		/// other alone.
		/// </summary>
		public static readonly Color NewsGridSeparator = Color.FromRgb(204, 204, 204);
		public static readonly Color NewsTitleGrey = Color.FromRgb(51,51,51);
		public static readonly Color NewsDateGrey = Color.FromRgb(102,102,102);
		/// <summary>
		/// The iOS value and the value for every other platform differ by one unit in the red and
		/// blue channels (246 and 31 against 245 and 30).
		/// </summary>
		public static readonly Color NewsOrange = Device.OS == TargetPlatform.iOS ? Color.FromRgb(246, 130, 31) : Color.FromRgb(245, 130, 30);
        
        //Contattaci
        public static readonly Color ContattaciGrey = Color.FromRgb(102,102,102);
        public static readonly Color ContattaciLightGrey = Color.FromHex("#e9e9e9");
        public static readonly Color ContattaciDarkGrey = Color.FromRgb(51,51,51);

		public static readonly Color ImageBackColor = Color.FromRgb(228,228,228);
		public static readonly Color FormButtonGrey = Color.FromHex("#a7a7a7");
		public static readonly Color RedHeader = Color.FromHex("ed5310");
	}
}
