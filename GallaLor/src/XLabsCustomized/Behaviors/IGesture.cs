/*
 * Pairs a can-execute check with an execute action for gesture results.
 */
namespace XLabsCustomized.Behaviors
{
	public interface IGesture
	{
		void ExecuteGesture(GestureResult result, object param);
		bool CanExecuteGesture(GestureResult result, object param);
	}
}
