/*
 * Android renderer for the shared CustomLabelRenderer label that maps its FontSize, IsBold,
 * IsUnderline and IsStrikeThrough values onto the native TextView. OnElementChanged applies them
 * once through UpdateUi, which can only add paint flags. OnElementPropertyChanged then handles
 * later changes to the three style flags, setting or clearing the matching paint flag bit.
 */
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GallaLor;
using GallaLor.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomLabelRenderer), typeof(CustomLabelRenderer_Android))]
namespace GallaLor.Droid
{
	public class CustomLabelRenderer_Android : LabelRenderer
	{

		public CustomLabelRenderer_Android()
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
		{
			base.OnElementChanged(e);

			var view = (CustomLabelRenderer)Element;
			var control = Control;

			UpdateUi(view, control);

		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			var view = (CustomLabelRenderer)Element;


			// Each branch ORs the flag in when the property is true and masks it out with its
			// complement when false, so toggling one style leaves the other bits untouched.
			if (e.PropertyName == CustomLabelRenderer.IsBoldProperty.PropertyName)
				Control.PaintFlags = view.IsBold ? Control.PaintFlags | PaintFlags.FakeBoldText : Control.PaintFlags & ~PaintFlags.FakeBoldText;

			if (e.PropertyName == CustomLabelRenderer.IsUnderlineProperty.PropertyName)
				Control.PaintFlags = view.IsUnderline ? Control.PaintFlags | PaintFlags.UnderlineText : Control.PaintFlags & ~PaintFlags.UnderlineText;

			if (e.PropertyName == CustomLabelRenderer.IsStrikeThroughProperty.PropertyName)
				Control.PaintFlags = view.IsStrikeThrough ? Control.PaintFlags | PaintFlags.StrikeThruText : Control.PaintFlags & ~PaintFlags.StrikeThruText;


		}

		private static void UpdateUi(CustomLabelRenderer view, TextView control)
		{
			// A zero or negative FontSize keeps the TextView's own text size; only positive values
			// are copied.
			if (view.FontSize > 0)
				control.TextSize = (float)view.FontSize;

			// Initial setup only ORs flags in; clearing a style that later turns false happens in
			// OnElementPropertyChanged.
			if (view.IsBold)
				control.PaintFlags = control.PaintFlags | PaintFlags.FakeBoldText;

			if (view.IsUnderline)
				control.PaintFlags = control.PaintFlags | PaintFlags.UnderlineText;

			if (view.IsStrikeThrough)
				control.PaintFlags = control.PaintFlags | PaintFlags.StrikeThruText;


		}

	}


}
