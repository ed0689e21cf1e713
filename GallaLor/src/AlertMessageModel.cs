/*
 * Plain holder for an alert's key, title, message and its cancel and positive button captions.
 */
namespace GallaLor
{
	public class AlertMessageModel
	{
		public string Key { get; set; }
		public string ErrorMessage { get; set; }
		public string ErrorTitle { get;set;}
		public string CancelButtonTitle {get;set;}
		public string PositiveButtonTitle {get;set;}

		public AlertMessageModel ()
		{
		}
	}
}
