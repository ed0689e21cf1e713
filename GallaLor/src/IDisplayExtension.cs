/*
 * Exposes a float display density that implementing classes supply.
 */
namespace GallaLor
{
	public interface IDisplayExtension
	{
		float Density { get; }
	}
}
