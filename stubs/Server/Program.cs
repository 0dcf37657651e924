// Stand-in for the product's web servers (API + file host): the account API, the app version check
// and the asset host (bundles, e-book files, avatars), on 127.0.0.1 only.
// Options: --urls http://127.0.0.1:PORT  --data <dir>  --out <dir>  and any setting of data/settings.json
// (--latestVersion, --lowestVersion, --link, --date, --desc, --secret).
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
builder.Configuration.AddJsonFile(Path.Combine(dataDir, "settings.json"), false, false).AddCommandLine(args);
IConfiguration cfg = builder.Configuration;
string urls = cfg["urls"] ?? "http://127.0.0.1:5080";
foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
{
    if (new Uri(url).Host != "127.0.0.1")
    {
        Console.Error.WriteLine("Only http://127.0.0.1:PORT addresses are allowed, not " + url);
        return 1;
    }
}
builder.WebHost.UseUrls(urls);
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var accounts = new List<Account>();
foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "accounts.txt")))
{
    string[] f = line.Split('|');
    if (f.Length >= 9 && !line.StartsWith('#'))
    {
        accounts.Add(new Account
        {
            Id = f[0], Password = f[1], Type = f[2], Name = f[3], Phone = f[4],
            Grade = f[5], School = f[6], ClassName = f[7], Cards = f[8]
        });
    }
}

string outDir = cfg["out"] != null ? Path.GetFullPath(cfg["out"]) : Directory.CreateTempSubdirectory("tk-server-").FullName;
Content.Build(dataDir, outDir, accounts.Select(a => a.Id));

var app = builder.Build();
if (cfg["out"] == null)
{
    app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(outDir, true));
}
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(outDir),
    ServeUnknownFileTypes = true,
    DefaultContentType = "application/octet-stream"
});

var sessions = new Dictionary<string, string>();

app.MapGet("/ai/tks/api/v1/tk_courseware_sf_ver", () => Results.Json(new
{
    data = new
    {
        latestVersion = cfg["latestVersion"],
        lowestVersion = cfg["lowestVersion"],
        link = cfg["link"],
        date = long.Parse(cfg["date"]),
        desc = cfg["desc"]
    }
}));

app.MapPost("/tk_api_ai.php", async (HttpContext ctx) =>
{
    IFormCollection form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
    string action = ctx.Request.Query["action"];
    string id = form["account"];
    int error;
    object data = null;
    if (Md5(cfg["secret"] + form["timestamp"]) != ((string)form["safekey"] ?? "").ToLowerInvariant())
    {
        error = 12;
    }
    else
    {
        lock (sessions)
        {
            (error, data) = Handle(action, form, accounts.Find(a => a.Id == id));
        }
    }
    Console.WriteLine($"{action} {id} -> {error}");
    return Results.Json(new { errorinfo = new { errorid = error, error = Message(error) }, data });
});

await app.StartAsync();
Console.WriteLine("Server listening on " + string.Join(" ", app.Urls) + " (files in " + outDir + ")");
await app.WaitForShutdownAsync();
return 0;

(int, object) Handle(string action, IFormCollection form, Account a)
{
    string device = form["deviceid"];
    switch (action)
    {
        case "userLogin":
            if (a == null || !string.Equals(Md5(a.Password), form["password"], StringComparison.OrdinalIgnoreCase))
            {
                return (21, null);
            }
            if (sessions.TryGetValue(a.Id, out string other) && other != (device ?? ""))
            {
                return (22, null);
            }
            sessions[a.Id] = device ?? "";
            return (1, UserData(a));
        case "userLogout":
            sessions.Remove(form["account"].ToString());
            return (1, null);
        case "updateUserPassword":
            if (a == null)
            {
                return (21, null);
            }
            if (string.IsNullOrEmpty(form["password"]))
            {
                return (23, null);
            }
            a.Password = form["password"];
            return (1, null);
        case "activateCard":
            return (13, null);
        default:
            return (404, null);
    }
}

object UserData(Account a)
{
    long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    var students = accounts.Where(s => s.Type == "student" && s.School == a.School);
    return new
    {
        account = a.Id,
        cellphone = a.Phone,
        username = a.Name,
        type = a.Type,
        grade = a.Grade,
        avatar = Avatar(a),
        school = a.School,
        serialnumber = Guid.NewGuid().ToString("N"),
        card = a.Cards.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split(':')).Select(c => new
        {
            id = c[0],
            endtime = c[1],
            timeleft = (int)Math.Clamp(long.Parse(c[1]) - now, 0, int.MaxValue),
            countremain = int.Parse(c[2])
        }),
        authsoft = "",
        classmate = a.Type == "student" ? students.Where(s => s.ClassName == a.ClassName && s != a).Select(Person) : [],
        classes = a.Type == "teacher"
            ? students.GroupBy(s => s.ClassName).Select(g => (object)new { classname = g.Key, student = g.Select(Person) })
            : []
    };
}

static object Person(Account s)
{
    return new { account = s.Id, username = s.Name, avatar = Avatar(s) };
}

static string Avatar(Account s)
{
    return "https://assets.example/avatars/" + s.Id + ".png";
}

static string Message(int error)
{
    return error switch
    {
        1 => "",
        12 => "bad safekey",
        13 => "wrong card code",
        21 => "wrong account or password",
        22 => "account is logged in on another device",
        23 => "empty password",
        _ => "unknown action"
    };
}

static string Md5(string text)
{
    return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text ?? "")));
}

class Account
{
    public string Id, Password, Type, Name, Phone, Grade, School, ClassName, Cards;
}
