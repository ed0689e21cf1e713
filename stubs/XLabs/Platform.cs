// Stand-in for XLabs.Platform's portable interfaces and XLabs.Serialization.
using System;

namespace XLabs.Platform.Device
{
	public interface IDisplay
	{
		int Width { get; }
		int Height { get; }
	}

	public interface IDevice
	{
		string Id { get; }
		IDisplay Display { get; }
		XLabs.Platform.Services.IPhoneService PhoneService { get; }
		XLabs.Platform.Services.INetwork Network { get; }
	}
}

namespace XLabs.Platform.Services
{
	/// <summary>
	/// Empty here, unlike XLabs' INetwork, which declares connection status and reachability
	/// members.
	/// </summary>
	public interface INetwork
	{
	}

	public interface IPhoneService
	{
		void DialNumber(string number);
	}
}

namespace XLabs.Platform.Mvvm
{
	public interface IXFormsApp
	{
		event EventHandler Closing;
		event EventHandler Error;
		event EventHandler Initialize;
		event EventHandler Resumed;
		event EventHandler Rotation;
		event EventHandler Startup;
		event EventHandler Suspended;
	}
}

namespace XLabs.Serialization
{
	public interface IJsonSerializer
	{
	}
}

namespace XLabs.Serialization.JsonNET
{
	public class JsonSerializer : IJsonSerializer
	{
	}
}
