/*
 * Android renderer for the shared CustomEntryRenderer entry. When the entry has a NextElement, the
 * keyboard action key becomes Next. Pressing it sends a GoToNext message through MessagingCenter,
 * and the entry's own subscription turns that message into a Focus call on the target. Every entry
 * also gets a gray input-field background and padding sized as fractions of the screen.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using GallaLor;
using GallaLor.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
#pragma warning disable CS0618 // Type or member is obsolete
[assembly: ExportRenderer(typeof(CustomEntryRenderer), typeof(CustomEntryRenderer_Android))]

namespace GallaLor.Droid
{
	public class CustomEntryRenderer_Android : XLabs.Forms.Controls.ExtendedEntryRenderer
	{
		protected override void OnElementChanged (Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged (e);
			// Without a native control there is nothing to configure, so the method stops before
			// touching Control.
			if (base.Control == null) {
				return;
			}

			/* Get Control Instance */
			var thisEntry = e.NewElement as CustomEntryRenderer;

			/* If nextElement IsNotNull - Return IMEAction Field as NEXT */
			if (thisEntry.NextElement != null) {

				/* Return String as Next Using ImeAction Method */
				Control.ImeOptions = ImeAction.Next;
				Control.SetImeActionLabel ("Next", ImeAction.Next);

				/* Handle Control Events */
				Control.EditorAction += (object sender, TextView.EditorActionEventArgs args) => {
					// A hidden next element cannot take focus, so the action key instead removes
					// focus from this entry.
					if (thisEntry.NextElement.IsVisible) {
						MessagingCenter.Send<CustomEntryRenderer,VisualElement> (thisEntry, "GoToNext", thisEntry.NextElement);
					} else {
						thisEntry.Unfocus ();
					}
				};

				/* Register EventListener Messages */
				MessagingCenter.Subscribe<CustomEntryRenderer,VisualElement> (thisEntry, "GoToNext", (s,arg) => 
					{
						// The null source filter accepts GoToNext from any sender, so focus moves
						// to whichever element the message carries.
						arg.Focus ();
					}, null);
			}



			//Border

			if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean) {

				// Before API 16 only SetBackgroundDrawable is available, so older devices set the
				// drawable that way.
				Control.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.input_field_gray));

			} else {
				Control.Background = Resources.GetDrawable (Resource.Drawable.input_field_gray);
			}

			// Horizontal padding is 3% of the screen width, top padding 1% and bottom padding 1.5%
			// of the screen height. On a 1080x1920 screen that rounds to 32, 19, 32 and 29 pixels.
			Control.SetPadding (Convert.ToInt32 (Resources.DisplayMetrics.WidthPixels * 0.03), Convert.ToInt32 (Resources.DisplayMetrics.HeightPixels * 0.01), Convert.ToInt32 (Resources.DisplayMetrics.WidthPixels * 0.03), Convert.ToInt32 (Resources.DisplayMetrics.HeightPixels * 0.015));
		}
	}
}
