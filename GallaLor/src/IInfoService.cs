/*
 * Describes read-only device and app details: identifiers, package, version, screen size, model,
 * vendor and system.
 */
namespace GallaLor
{
	public interface IInfoService
	{
		string DeviceId { get; }

		string PackageName { get; }

		string AppVersionName { get; }

		string AppVersionCode { get; }

		double DeviceScreenWidth { get; }

		double DeviceScreenHeight { get; }

		string DeviceModel { get; }

		string DeviceVendor { get; }

		string SystemName { get; }

		string SystemVersion { get; }
	}
}
