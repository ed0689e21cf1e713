// The Android device stand-in as a terminal program: it starts the app (its launcher activity, a link, or an
// activity by Java name with extras), prints the screen, then runs one typed command a line.
//   dotnet run --project stubs/Device [-- --link gallalor:...] [-- --activity NAME --extra KEY=int:1 --extra KEY=bool:true] [--data FOLDER]
using System;
using System.IO;
using System.Reflection;
using AndroidHost;

string link = null, activity = null, data = Path.Combine(AppContext.BaseDirectory, "device-data");
var extras = new Android.OS.Bundle();
for (int i = 0; i + 1 < args.Length; i += 2) {
	switch (args[i]) {
	case "--link": link = args[i + 1]; break;
	case "--activity": activity = args[i + 1]; break;
	case "--data": data = args[i + 1]; break;
	case "--extra":
		var (key, value) = (args[i + 1].Split('=', 2)[0], args[i + 1].Split('=', 2)[1]);
		if (value.StartsWith("int:"))
			extras.PutInt(key, int.Parse(value.Substring(4)));
		else if (value.StartsWith("bool:"))
			extras.PutBoolean(key, bool.Parse(value.Substring(5)));
		else
			extras.PutString(key, value);
		break;
	}
}

var device = new HostDevice(Assembly.Load("GallaLor.Droid"), data);
if (link != null)
	device.OpenLink(link);
else if (activity != null)
	device.StartByName(activity, extras);
else
	device.Launch();
Console.Write(device.Screen());
Console.WriteLine("> comandi: tap <testo>, type <n> <testo>, next <n>, answer <pulsante>, menu, back, screen, quit");
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
	Console.Write(device.Command(line));
	Console.WriteLine(">");
}
