/*
 * Sets up the shared local web service and a device per test. Parallel runs are turned off for the
 * assembly because Server and ConfigProperties are static. Server copies the data folder to a temp
 * directory once, keeps the same port across stops and starts, and points URL_PROD_SITE at the
 * running service. Phone starts the service before it creates its HostDevice.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AndroidHost;
using GallaLor.Droid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GallaLor.Tests
{
	/// <summary>
	/// The web service stand-in on a free port, serving a copy of its data folder. ConfigProperties
	/// points at it before the app's first request.
	/// </summary>
	public static class Server
	{
		static WebService.WebService service;
		static int port;
		/// <summary>
		/// One temp folder per run, so test writes never touch the folder it is copied from.
		/// </summary>
		public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "gallalor-tests-" + Guid.NewGuid().ToString("N"));

		public static WebService.WebService Start()
		{
			if (service != null)
				return service;
			// port is 0 only before the first start; later starts after Stop reuse both the port
			// and the copied folder, so URL_PROD_SITE and files written by tests stay the same.
			if (port == 0) {
				CopyData(Path.Combine(AppContext.BaseDirectory, "data"), DataDir);
				// Binding to port 0 makes the system choose a free port, which is read and then
				// released for the service to bind.
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			service = new WebService.WebService(port, DataDir, Path.Combine(DataDir, "richieste.txt"));
			// Set on every start, so the app's requests go to this service.
			ConfigProperties.URL_PROD_SITE = service.BaseUrl;
			return service;
		}

		public static void Stop()
		{
			service?.Dispose();
			service = null;
		}

		/// <summary>
		/// Calls Start, so reading the requests while the service is stopped starts it again; with
		/// no log file yet, the result is an empty array.
		/// </summary>
		public static string[] Requests() => File.Exists(Start().RequestsFile) ? File.ReadAllLines(Start().RequestsFile) : new string[0];

		/// <summary>Replaces a data file for the length of a test.</summary>
		public static IDisposable Data(string name, string content)
		{
			Start();
			var path = Path.Combine(DataDir, name);
			// The undo writes the earlier content back, or deletes the file if there was none
			// before.
			var old = File.Exists(path) ? File.ReadAllText(path) : null;
			File.WriteAllText(path, content);
			return new Undo(() => {
				if (old == null)
					File.Delete(path);
				else
					File.WriteAllText(path, old);
			});
		}

		/// <summary>
		/// Copies files, then recurses into each subfolder, keeping the same layout under the
		/// target.
		/// </summary>
		static void CopyData(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (var file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (var dir in Directory.GetDirectories(from))
				CopyData(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		class Undo : IDisposable
		{
			readonly Action action;

			public Undo(Action action)
			{
				this.action = action;
			}

			public void Dispose() => action();
		}
	}

	/// <summary>A device stand-in with its own data folder, running the app against the web service stand-in.</summary>
	public class Phone : IDisposable
	{
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "gallalor-phone-" + Guid.NewGuid().ToString("N"));
		public readonly HostDevice Device;

		/// <summary>
		/// Without dataDir, each phone gets a fresh folder, so stored profile values do not carry
		/// over between tests.
		/// </summary>
		public Phone(string dataDir = null)
		{
			Server.Start();
			DataDir = dataDir ?? DataDir;
			Device = new HostDevice(typeof(MainActivity).Assembly, DataDir);
		}

		/// <summary>
		/// Launches the app at once; tests that must change the service before launch use the
		/// constructor instead.
		/// </summary>
		public static Phone Started()
		{
			var phone = new Phone();
			phone.Device.Launch();
			return phone;
		}

		public string Do(string command) => Device.Command(command);

		public void Dispose() => Device.Close();
	}
}
