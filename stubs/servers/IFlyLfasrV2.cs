// Stand-in for iFly's recorded-file transcription v2 (lfasr_url, here /v2/api) that DazzleUI2.Demo's recording
// transcription 2 uses for the Chinese and English models: POST upload?...&audioUrl= starts an order and
// answers content.orderId; GET getResult?orderId= answers content.orderInfo.status (3 running, 4 done,
// -1 failed) and, once done, content.orderResult: {"lattice":[{"json_1best":"{\"st\":{bg, ed, rt:[{ws:[{cw:
// [{w}]}]}]}}"}]}, one lattice item per sentence (its text as one word). Every answer has code "000000",
// or another code and descInfo. The audio is fetched from audioUrl and recognised with the long-audio
// stand-in's pocketsphinx code; a link that can't be fetched or decoded fails the order.
// Signatures (appId, ts, signa) are not checked.
using System.Collections.Concurrent;
using System.Text.Json;

sealed class IFlyLfasrV2(string folder)
{
    readonly ConcurrentDictionary<string, Task<List<(int Bg, int Ed, string Text)>>> orders = new();

    static IResult Reply(object content) => Results.Json(new { code = "000000", descInfo = "success", content });

    static IResult Fail(string descInfo) => Results.Json(new { code = "26600", descInfo });

    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(folder);
        app.MapPost("/v2/api/upload", (string? audioUrl) =>
        {
            if (string.IsNullOrEmpty(audioUrl)) return Fail("audioUrl is required");
            var orderId = Guid.NewGuid().ToString("N");
            orders[orderId] = Task.Run(() => LfasrService.Sentences(audioUrl, Path.Combine(folder, orderId + ".wav")));
            Console.WriteLine($"ifly upload {orderId}");
            return Reply(new { orderId });
        });
        app.MapGet("/v2/api/getResult", (string? orderId) =>
        {
            if (orderId == null || !orders.TryGetValue(orderId, out var order)) return Fail("no such order");
            if (!order.IsCompleted) return Reply(new { orderInfo = new { orderId, status = 3 } });
            if (order.IsFaulted) return Reply(new { orderInfo = new { orderId, status = -1, failType = 1 } });
            var lattice = order.Result.Select(s => new
            {
                json_1best = JsonSerializer.Serialize(new { st = new { bg = s.Bg.ToString(), ed = s.Ed.ToString(), rt = new[] { new { ws = new[] { new { cw = new[] { new { w = s.Text } } } } } } } }),
            });
            return Reply(new { orderInfo = new { orderId, status = 4 }, orderResult = JsonSerializer.Serialize(new { lattice }) });
        });
    }
}
