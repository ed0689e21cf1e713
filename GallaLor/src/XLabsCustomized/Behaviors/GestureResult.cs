namespace XLabsCustomized.Behaviors
{
	/// <summary>
	/// The outcome of a detected gesture, handed to IGesture.
	/// </summary>
	public class GestureResult
	{
	}
}
