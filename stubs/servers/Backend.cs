// Stand-in for the program's own backend (registration, verification codes, version, recharge
// cards, signing, usage log) under /backend/*, GET and POST. That backend is a licence, billing
// and sign-in service, so this stand-in always refuses: every answer is "fail: <path> refused",
// never "success", never a card, a signature or a registration.
namespace Servers;

static class Backend
{
    public static void Map(WebApplication app) =>
        app.MapMethods("/backend/{**path}", ["GET", "POST"], (string? path) =>
            Results.Text($"fail: /{path} refused by the stand-in backend", "text/plain; charset=utf-8"));
}
