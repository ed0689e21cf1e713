namespace GallaLor
{
	/// <summary>
	/// Answer of Draralin_RichiediInfo: ErrCode and Status of the base model.
	/// </summary>
	public class VetrinaRichiediResponseModel : Models.BaseResponseModel
	{
	}
}
