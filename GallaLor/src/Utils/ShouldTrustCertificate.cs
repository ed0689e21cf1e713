/*
 * Callback signature that returns a bool verdict for a given ICertificate.
 */
namespace GallaLor.Utils
{
	public delegate bool ShouldTrustCertificate(ICertificate certificate);
}
