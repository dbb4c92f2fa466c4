// Stand-in services for local runs and tests, bound to 127.0.0.1 only:
//   /lfasr/*  the long-audio transcription service of 002 (LfasrService.cs).
//   /backend/*  the program's own backend, which refuses everything (Backend.cs).
// Usage: servers <port> <data folder>
var port = int.Parse(args[0]);
var dataDir = Path.GetFullPath(args[1]);
Directory.CreateDirectory(dataDir);

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
var app = builder.Build();
app.Urls.Add($"http://127.0.0.1:{port}");

new LfasrService(Path.Combine(dataDir, "lfasr")).Map(app);
Servers.Backend.Map(app);
Servers.OcrService.Map(app);

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"listening on 127.0.0.1:{port}, data in {dataDir}"));
app.Run();
