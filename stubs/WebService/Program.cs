// Starts the web service stand-in: dotnet run --project stubs/WebService [-- port [data folder [requests file]]]
using GallaLor.WebService;

var port = args.Length > 0 ? int.Parse(args[0]) : WebService.DefaultPort;
var dataDir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
var requests = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "richieste.txt");
using var service = new WebService(port, dataDir, requests);
Console.WriteLine("Web service stand-in on " + service.BaseUrl + ", data " + dataDir + ", requests in " + requests);
await Task.Delay(Timeout.Infinite);
