/*
 * Declares three bindable flags: bold, underline and strike-through, each false by default. A
 * Label subclass exposes them as plain properties through GetValue and SetValue, so bindings and
 * styles can set them.
 */
using Xamarin.Forms;

namespace GallaLor
{
	/// <summary>
	/// A label that can be bold, underlined or struck through.
	/// </summary>
	public class CustomLabelRenderer : Label
	{
		/// <summary>
		/// nameof keeps each registered property name the same as its CLR wrapper, and binding by
		/// name relies on that match.
		/// </summary>
		public static readonly BindableProperty IsBoldProperty = BindableProperty.Create(nameof(IsBold), typeof(bool), typeof(CustomLabelRenderer), false);
		public static readonly BindableProperty IsUnderlineProperty = BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(CustomLabelRenderer), false);
		public static readonly BindableProperty IsStrikeThroughProperty = BindableProperty.Create(nameof(IsStrikeThrough), typeof(bool), typeof(CustomLabelRenderer), false);

		public bool IsBold
		{
			get { return (bool)GetValue(IsBoldProperty); }
			set { SetValue(IsBoldProperty, value); }
		}

		public bool IsUnderline
		{
			get { return (bool)GetValue(IsUnderlineProperty); }
			set { SetValue(IsUnderlineProperty, value); }
		}

		public bool IsStrikeThrough
		{
			get { return (bool)GetValue(IsStrikeThroughProperty); }
			set { SetValue(IsStrikeThroughProperty, value); }
		}
	}
}
