namespace GallaLor
{
	/// <summary>
	/// Answer of Draralin_RichiediInfo: ErrCode and Status of the base model.
	/// </summary>
	public class VetrinaRichiediResponseModel : Models.BaseResponseModel
	{
		/// <summary>
		/// The server refused the request: a status other than OK or an error code.
		/// </summary>
		public bool Rifiutata()
		{
			return Status != StatusCode.OK || !string.IsNullOrEmpty(ErrCode);
		}
	}
}
