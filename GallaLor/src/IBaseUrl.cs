/*
 * Supplies a base URL string via Get; implementers decide its source.
 */
namespace GallaLor
{
	public interface IBaseUrl
	{
		string Get();
	}
}
