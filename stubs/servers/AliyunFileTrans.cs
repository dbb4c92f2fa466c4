// Stand-in for Aliyun's recording file recognition (ali_filetrans_url, here /transcriptions) that DazzleUI2.Demo's
// recording transcription 2 uses for the multi-domain model: POST {app_key, oss_link} starts a task and
// answers {id}; GET /transcriptions/<id> answers {status} RUNNING, FAILED or SUCCEED with result, the
// sentences {begin_time, end_time (ms), text}. The audio is fetched from oss_link and recognised with the
// long-audio stand-in's pocketsphinx code; a link that can't be fetched or decoded makes the task FAILED.
// Signatures are not checked.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

sealed class AliyunFileTrans(string folder)
{
    readonly ConcurrentDictionary<string, Task<List<(int Bg, int Ed, string Text)>>> tasks = new();

    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(folder);
        app.MapPost("/transcriptions", async (HttpRequest request) =>
        {
            var link = (string?)(await JsonNode.ParseAsync(request.Body))?["oss_link"] ?? "";
            var id = Guid.NewGuid().ToString("N");
            tasks[id] = Task.Run(() => LfasrService.Sentences(link, Path.Combine(folder, id + ".wav")));
            Console.WriteLine($"ali create {id}");
            return Results.Json(new { id });
        });
        app.MapGet("/transcriptions/{id}", (string id) =>
        {
            if (!tasks.TryGetValue(id, out var task)) return Results.NotFound();
            if (!task.IsCompleted) return Results.Json(new { id, status = "RUNNING" });
            if (task.IsFaulted) return Results.Json(new { id, status = "FAILED" });
            return Results.Json(new { id, status = "SUCCEED", result = task.Result.Select(s => new { begin_time = s.Bg, end_time = s.Ed, text = s.Text }) });
        });
    }
}
