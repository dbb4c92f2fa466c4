// Stand-in for the object storage (Aliyun OSS bucket) that DazzleUI2.Demo's recording transcription 2 uploads to,
// under /oss/<object name>: PUT stores the body as <folder>/<object name>, GET (the presigned link)
// returns it, DELETE removes it. Signatures, expiry and x-oss-meta-* headers are not checked.
sealed class ObjectStorage(string folder)
{
    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(folder);
        app.MapPut("/oss/{name}", Put);
        app.MapGet("/oss/{name}", (string name) =>
            IsName(name) && File.Exists(Path.Combine(folder, name)) ? Results.File(Path.Combine(folder, name), "application/octet-stream") : Results.NotFound());
        app.MapDelete("/oss/{name}", (string name) =>
        {
            if (IsName(name)) File.Delete(Path.Combine(folder, name));
            Console.WriteLine($"oss delete {name}");
            return Results.NoContent();
        });
    }

    // An object name names a file, so it must be a plain file name.
    static bool IsName(string s) => Path.GetFileName(s) == s && s != "." && s != "..";

    async Task<IResult> Put(string name, HttpRequest request)
    {
        if (!IsName(name)) return Results.BadRequest();
        await using (var file = File.Create(Path.Combine(folder, name)))
            await request.Body.CopyToAsync(file);
        Console.WriteLine($"oss put {name}");
        return Results.Ok();
    }
}
