using System;

namespace XLabsCustomized.Controls
{
	public enum GestureType
	{
		Unknown,
		SingleTap,
		DoubleTap,
		LongPress,
		Swipe,
		Pinch,
		Move,
		Up,
		Down
	}

	/// <summary>
	/// Provides an enumeration of notification types to accompany a gesture
	/// </summary>
	public enum GestureNotification
	{
		None = 0,
		Vibrate = 1,
	}

	/// <summary>
	/// Provides an enumeration of gesture directionality
	/// </summary>
	[Flags]
	public enum Directionality
	{
		None = 0,
		Left = 1 << 0,
		Right = 1 << 1,
		/// <summary>
		/// Vertical bits start at bit 4, so Up is 16 and Down is 32.
		/// </summary>
		Up = 1 << 4,
		Down = 1 << 5,
		/// <summary>
		/// Masks split a combined value, e.g. (Left | Up) &amp; HorizontalMask gives Left.
		/// </summary>
		HorizontalMask = 0x0F,
		VerticalMask = 0xF0
	}
}
