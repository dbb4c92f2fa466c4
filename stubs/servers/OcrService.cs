// Stand-in for iFly's OCR web API that DazzleUI2.Demo (ifly/ocr: OcrGeneralRequest, OcrHandwritingRequest) posts
// images to: POST /ocr/general and /ocr/handwriting, form field image = Base64 of the image. Runs
// Debian's tesseract on the image, in the language of the X-Param header (Base64 JSON; "en" -> eng,
// "cn|en" -> chi_sim+eng), and answers in the service's shape, a line per recognised text line:
// {"code":"0","desc":"success","data":{"block":[{"type":"text","line":[{"word":[{"content":...}]}]}]}}.
// An image tesseract can't read gets the service's error answer (code not "0", desc says why).
// Request signatures (X-Appid, X-CurTime, X-CheckSum) are not checked.
using System.Text.Json;

namespace Servers;

static class OcrService
{
    public static void Map(WebApplication app)
    {
        app.MapPost("/ocr/general", Recognise);
        app.MapPost("/ocr/handwriting", Recognise);
    }

    static IResult Reply(string code, string desc, object? data = null) =>
        Results.Text(JsonSerializer.Serialize(new { code, desc, data, sid = Guid.NewGuid().ToString("N") }), "application/json; charset=utf-8");

    static async Task<IResult> Recognise(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        string language;
        byte[] image;
        try
        {
            var param = JsonDocument.Parse(Convert.FromBase64String(request.Headers["X-Param"].ToString())).RootElement;
            language = param.TryGetProperty("language", out var l) && l.GetString() == "en" ? "eng" : "chi_sim+eng";
            image = Convert.FromBase64String(form["image"].ToString());
        }
        catch (Exception e) when (e is FormatException or JsonException)
        {
            return Reply("10106", "invalid parameter: " + e.Message);
        }
        var file = Path.GetTempFileName();
        string text;
        try
        {
            await File.WriteAllBytesAsync(file, image);
            text = LfasrService.Run("tesseract", [file, "stdout", "-l", language]);
        }
        catch (Exception e)
        {
            return Reply("10107", "image could not be read: " + e.Message);
        }
        finally
        {
            File.Delete(file);
        }
        var lines = text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(line => new { word = new[] { new { content = line } } });
        Console.WriteLine($"ocr {request.Path} {language} {image.Length} bytes");
        return Reply("0", "success", new { block = new[] { new { type = "text", line = lines.ToArray() } } });
    }
}
