// Stand-in services for local runs and tests, bound to 127.0.0.1 only:
//   /lfasr/*  the long-audio transcription service of com.milefen.msp.cpdb.lfasr (LfasrService.cs).
//   /backend/*  the program's own backend, which refuses everything (Backend.cs).
//   /oss/*  object storage (ObjectStorage.cs); /transcriptions, /v2/api/*, /oauth/2.0/token and
//   /rpc/2.0/aasr/v1/*  the Aliyun, iFly v2 and Baidu file transcription of DazzleUI2.Demo's recording
//   transcription 2 (AliyunFileTrans.cs, IFlyLfasrV2.cs, BaiduAasr.cs).
//   /ocr/general, /ocr/handwriting  the OCR service of DazzleUI2.Demo's OCR and PDF pages (OcrService.cs).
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
new ObjectStorage(Path.Combine(dataDir, "oss")).Map(app);
new AliyunFileTrans(Path.Combine(dataDir, "ali")).Map(app);
new IFlyLfasrV2(Path.Combine(dataDir, "iflyv2")).Map(app);
new BaiduAasr(Path.Combine(dataDir, "baidu")).Map(app);
Servers.OcrService.Map(app);

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"listening on 127.0.0.1:{port}, data in {dataDir}"));
app.Run();
