namespace GallaLor.Utils
{
	/// <summary>
	/// A certificate handed to ShouldTrustCertificate.
	/// </summary>
	public interface ICertificate
	{
	}
}
