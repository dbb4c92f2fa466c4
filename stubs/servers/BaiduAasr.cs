// Stand-in for Baidu's audio-file transcription (baidu_url) that DazzleUI2.Demo's recording transcription 2 uses:
// POST /oauth/2.0/token answers an access_token; POST /rpc/2.0/aasr/v1/create {speech_url} starts a task
// and answers task_id; POST /rpc/2.0/aasr/v1/query {task_ids} answers tasks_info[] with task_status
// Running, Failure (task_result.err_msg) or Success (task_result.detailed_result[], each {begin_time,
// end_time (ms), res: [text]}); an unknown task is error_code/error_msg. The audio is fetched from
// speech_url and recognised with the long-audio stand-in's pocketsphinx code; a link that can't be
// fetched or decoded makes the task a Failure. Keys and tokens are not checked.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

sealed class BaiduAasr(string folder)
{
    readonly ConcurrentDictionary<string, Task<List<(int Bg, int Ed, string Text)>>> tasks = new();

    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(folder);
        app.MapPost("/oauth/2.0/token", () => Results.Json(new { access_token = Guid.NewGuid().ToString("N") }));
        app.MapPost("/rpc/2.0/aasr/v1/create", async (HttpRequest request) =>
        {
            var link = (string?)(await JsonNode.ParseAsync(request.Body))?["speech_url"] ?? "";
            var task_id = Guid.NewGuid().ToString("N");
            tasks[task_id] = Task.Run(() => LfasrService.Sentences(link, Path.Combine(folder, task_id + ".wav")));
            Console.WriteLine($"baidu create {task_id}");
            return Results.Json(new { task_id });
        });
        app.MapPost("/rpc/2.0/aasr/v1/query", async (HttpRequest request) =>
        {
            var tasks_info = new List<object>();
            foreach (var id in (await JsonNode.ParseAsync(request.Body))?["task_ids"]?.AsArray() ?? [])
            {
                var task_id = (string?)id ?? "";
                if (!tasks.TryGetValue(task_id, out var task)) return Results.Json(new { error_code = 336203, error_msg = "no such task: " + task_id });
                if (!task.IsCompleted) tasks_info.Add(new { task_id, task_status = "Running" });
                else if (task.IsFaulted) tasks_info.Add(new { task_id, task_status = "Failure", task_result = new { err_msg = task.Exception!.InnerException!.Message } });
                else tasks_info.Add(new { task_id, task_status = "Success", task_result = new { detailed_result = task.Result.Select(s => new { begin_time = s.Bg, end_time = s.Ed, res = new[] { s.Text } }) } });
            }
            return Results.Json(new { tasks_info });
        });
    }
}
