/*
 * Draws one side-menu row: an icon at the left, a bold title to its right and a thin separator
 * along the bottom, each placed in a RelativeLayout by constraints computed from the row's size.
 * The text and icon come from bindings that are attached whenever the cell gets a new binding
 * context, so that context is expected to be a GallaLor.MenuItem.
 */
using Xamarin.Forms;
using GallaLor;

public class MenuCell : ViewCell
{
	public Label title;
	public Image image;
	public MenuCell()
    {
		var layUnder = new StackLayout{ BackgroundColor = ColorResources.SeparatorColor };
		title = new Label { TextColor = ColorResources.White,VerticalTextAlignment = TextAlignment.Center,
			HorizontalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold,FontSize = RootPage.isIphone4 || RootPage.isIphone5 ? 16 : 18 };
		image = new Image { Aspect = Aspect.AspectFit };

		// main layout for everything + background color
		var mainLayout = new RelativeLayout { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = ColorResources.HomeFontDark }; 

		// The image sits 15 units from the left. On iOS a 320x60 row gives it y 20, width 40 and
		// height 20; on other platforms it gets y 15, width 80 and height 30.
		mainLayout.Children.Add(image, Constraint.RelativeToParent((parent) => {return 15; }), Constraint.RelativeToParent((parent) => {return Device.OS == TargetPlatform.iOS ?  parent.Height / 3 : parent.Height / 4; }),Constraint.RelativeToParent((parent) => {return Device.OS == TargetPlatform.iOS ? parent.Width / 8 : parent.Width/4 ; }), Constraint.RelativeToParent((parent) => {return Device.OS == TargetPlatform.iOS ? parent.Height / 3 : parent.Height /2; }));
		// The title starts at a fifth of the width plus 20, which is 84 for a 320-wide row. It
		// ends 1 unit above the bottom so the separator stays visible.
		mainLayout.Children.Add(title, Constraint.RelativeToParent((parent) => { return parent.Width / 5 + 20; }), Constraint.RelativeToParent((parent) => { return 0; }), Constraint.RelativeToParent((parent) => { return parent.Width ; }), Constraint.RelativeToParent((parent) => { return parent.Height - 1; }));
		// The separator is 1 unit tall on the row's bottom edge, inset by a twentieth of the width
		// and nine tenths wide. For a 320-wide row that gives x 16 and width 288.
		mainLayout.Children.Add(layUnder, Constraint.RelativeToParent((parent) => { return parent.Width / 20; }), Constraint.RelativeToParent((parent) => { return parent.Height-1; }), Constraint.RelativeToParent((parent) => { return parent.Width / 10 * 9; }), Constraint.RelativeToParent((parent) => { return 1; }));
		Height = 60;
		View = mainLayout;
	}

	protected override void OnBindingContextChanged()
    {
		base.OnBindingContextChanged();
	    // Bindings are set on every context change and read Title and IconSource of a
	    // GallaLor.MenuItem.
	    title.SetBinding(Label.TextProperty, (GallaLor.MenuItem m) => m.Title);
		image.SetBinding(Image.SourceProperty, (GallaLor.MenuItem m) => m.IconSource);

	}
}
