// Stand-in for the long-audio transcription service that com.milefen.msp.cpdb.lfasr talks to.
// Keeps each task's slices as files, merges them in slice-id order into <folder>/<task id> on merge,
// reports the service's progress codes (9 = result ready), and makes the result by running
// pocketsphinx on the merged audio (converted to 16 kHz mono with ffmpeg): a JSON array of sentences
// {bg, ed (ms), onebest}. Every answer is a model.Message as JSON: ok 0 = accepted.
// Request signatures (app_id, ts, signa) are not checked.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.Json;

sealed class LfasrService(string folder)
{
    // The service's progress status codes in the data of getProgress: 2 after the merge, 9 once the result is ready.
    const int Uploading = 0, Recognising = 2, Done = 9, Failed = -1;

    sealed class LfasrTask
    {
        public int Status = Uploading;
        public string Desc = "uploading";
        public string? Result;
    }

    readonly ConcurrentDictionary<string, LfasrTask> tasks = new();

    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(folder);
        app.MapPost("/lfasr/upload", Upload);
        app.MapPost("/lfasr/merge", Merge);
        app.MapPost("/lfasr/getProgress", Progress);
        app.MapPost("/lfasr/getResult", Result);
    }

    static IResult Reply(int ok, string failed = "", string data = "") =>
        Results.Text(JsonSerializer.Serialize(new { ok, err_no = ok == 0 ? 0 : 26000, failed, data }), "application/json; charset=utf-8");

    // A task id or slice id names a file, so it must be a plain file name.
    static bool IsName(string? s) => !string.IsNullOrEmpty(s) && Path.GetFileName(s) == s && s != "." && s != "..";

    async Task<IResult> Upload(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        string? taskId = form["task_id"], sliceId = form["slice_id"];
        var content = form.Files["content"];
        if (!IsName(taskId) || !IsName(sliceId) || content == null) return Reply(-1, "task_id, slice_id and content are required");
        var task = tasks.GetOrAdd(taskId!, _ => new LfasrTask());
        if (task.Status != Uploading) return Reply(-1, "task already merged");
        var dir = Path.Combine(folder, taskId + ".slices");
        Directory.CreateDirectory(dir);
        await using (var file = File.Create(Path.Combine(dir, sliceId!)))
            await content.CopyToAsync(file);
        Console.WriteLine($"upload {taskId} {sliceId} {content.Length}");
        return Reply(0);
    }

    async Task<IResult> Merge(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        string? taskId = form["task_id"];
        if (!IsName(taskId) || !tasks.TryGetValue(taskId!, out var task)) return Reply(-1, "no such task");
        lock (task)
        {
            if (task.Status != Uploading) return Reply(-1, "task already merged");
            task.Status = Recognising;
            task.Desc = "merged, recognising";
        }
        var dir = Path.Combine(folder, taskId + ".slices");
        var merged = Path.Combine(folder, taskId!);
        using (var output = File.Create(merged))
            foreach (var slice in Directory.GetFiles(dir).OrderBy(Path.GetFileName, StringComparer.Ordinal))
                using (var input = File.OpenRead(slice))
                    input.CopyTo(output);
        Directory.Delete(dir, true);
        Console.WriteLine($"merge {taskId} {new FileInfo(merged).Length}");
        _ = Task.Run(() => Recognise(task, merged));
        return Reply(0);
    }

    static void Recognise(LfasrTask task, string merged)
    {
        try
        {
            var items = new List<object>();
            foreach (var (bg, ed, text) in Sentences(merged, merged + ".16k.wav"))
                items.Add(new { bg = bg.ToString(), ed = ed.ToString(), onebest = text });
            task.Result = JsonSerializer.Serialize(items);
            (task.Desc, task.Status) = ("done", Done);
        }
        catch (Exception e)
        {
            (task.Desc, task.Status) = ("recognition failed: " + e.Message, Failed);
        }
    }

    // The sentences pocketsphinx recognises in the audio at input (a file or a link, which ffmpeg
    // converts to 16 kHz mono in wav first), times in ms. Also used by the file-transcription stand-ins.
    internal static List<(int Bg, int Ed, string Text)> Sentences(string input, string wav)
    {
        try
        {
            Run("ffmpeg", ["-y", "-loglevel", "error", "-i", input, "-ar", "16000", "-ac", "1", "-f", "wav", wav]);
            // Each utterance: its text, then its words with times in seconds from <s> to </s>.
            var items = new List<(int, int, string)>();
            string text = "";
            int bg = 0;
            foreach (var line in Run("pocketsphinx_continuous", ["-infile", wav, "-time", "yes", "-logfn", "/dev/null"])
                         .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var f = line.Split(' ');
                if (f[0] == "<s>") bg = Ms(f[1]);
                else if (f[0] == "</s>" && text != "")
                {
                    items.Add((bg, Ms(f[2]), text));
                    text = "";
                }
                else if (f.Length != 4 || !double.TryParse(f[1], System.Globalization.CultureInfo.InvariantCulture, out _)) text = line;
            }
            return items;
        }
        finally
        {
            File.Delete(wav);
        }
    }

    static int Ms(string seconds) => (int)(double.Parse(seconds, System.Globalization.CultureInfo.InvariantCulture) * 1000);

    internal static string Run(string program, string[] arguments)
    {
        var start = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in arguments) start.ArgumentList.Add(a);
        using var p = Process.Start(start)!;
        var errors = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new Exception($"{program} exited {p.ExitCode}: {errors.Result.Trim()}");
        return output;
    }

    async Task<IResult> Progress(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        if (!tasks.TryGetValue(form["task_id"].ToString(), out var task)) return Reply(-1, "no such task");
        return Reply(0, data: JsonSerializer.Serialize(new { status = task.Status, desc = task.Desc }));
    }

    async Task<IResult> Result(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        if (!tasks.TryGetValue(form["task_id"].ToString(), out var task)) return Reply(-1, "no such task");
        return task.Status switch
        {
            Done => Reply(0, data: task.Result!),
            Failed => Reply(-1, task.Desc),
            _ => Reply(-1, "result not ready: " + task.Desc),
        };
    }
}
