// Stand-in for the product's web servers (API + file host): builds the files it hosts at start-up.
// Bundles (.ab) are plain ZIP files; sounds are silent WAVs, pictures a 1x1 PNG, videos empty files.
using System.IO.Compression;
using System.Text;
using System.Text.Json;

static class Content
{
    static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
    static readonly byte[] Short = Wav(0.5);
    static readonly byte[] Long = Wav(1.5);
    static readonly Dictionary<string, byte[]> Placeholder = new()
    {
        ["readme.txt"] = Encoding.UTF8.GetBytes("Placeholder bundle of the stand-in server.\n")
    };

    public static void Build(string dataDir, string outDir, IEnumerable<string> accounts)
    {
        string tkpc = Path.Combine(outDir, "TKPC");
        string ebooks = Path.Combine(tkpc, "e_books");
        string pagesDir = Path.Combine(ebooks, "e_bookpages");
        string songs = Path.Combine(ebooks, "e_booksongs");
        Directory.CreateDirectory(pagesDir);
        Directory.CreateDirectory(songs);
        Directory.CreateDirectory(Path.Combine(outDir, "avatars"));
        foreach (string account in accounts)
        {
            File.WriteAllBytes(Path.Combine(outDir, "avatars", account + ".png"), Png);
        }

        var versions = new List<string>();
        var ebookVersions = new List<string>();
        string bookDir = Path.Combine(dataDir, "book");
        Bundle(tkpc, "book", Directory.GetFiles(bookDir).ToDictionary(Path.GetFileName, File.ReadAllBytes), versions);
        Bundle(tkpc, "word", Placeholder, versions);

        foreach ((string file, string kind) in new[] { ("book_tk.json", "tk"), ("book_tka.json", "tka"), ("book_dictionary.json", "dict") })
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(bookDir, file)));
            foreach (JsonElement level in doc.RootElement.GetProperty("Levels").EnumerateArray())
            {
                string lv = level.GetProperty("name").GetString();
                var levelFiles = new Dictionary<string, byte[]>();
                foreach (JsonElement unit in level.GetProperty("Units").EnumerateArray())
                {
                    var files = kind == "tka" ? new Dictionary<string, byte[]>() : levelFiles;
                    foreach (string word in Strings(unit, "words"))
                    {
                        files[Picture(word) + ".png"] = Png;
                        files[word + ".wav"] = Short;
                    }
                    foreach (string sentence in Strings(unit, "sentences"))
                    {
                        files[sentence + ".wav"] = Long;
                    }
                    foreach (string song in Strings(unit, "songs"))
                    {
                        File.WriteAllBytes(Path.Combine(songs, song), Array.Empty<byte>());
                    }
                    if (kind == "tka")
                    {
                        string name = "tka_book" + lv + "_" + unit.GetProperty("name").GetString();
                        Bundle(tkpc, name, files, versions);
                        Bundle(ebooks, name, Placeholder, ebookVersions);
                    }
                }
                if (kind != "tka")
                {
                    Bundle(tkpc, kind + "_" + lv, levelFiles, versions);
                }
                if (kind == "tk")
                {
                    BookPages(ebooks, pagesDir, lv, ebookVersions);
                }
                else
                {
                    if (kind == "dict")
                    {
                        Bundle(ebooks, "dict_" + lv, Placeholder, ebookVersions);
                    }
                    Bundle(pagesDir, (kind == "dict" ? "dictionary" : kind) + "_" + lv + "_pages", Placeholder, ebookVersions);
                }
            }
        }
        File.WriteAllText(Path.Combine(tkpc, "VersionData.json"), VersionList(versions, "1"));
        File.WriteAllText(Path.Combine(ebooks, "E_BookVersionData.json"), VersionList(ebookVersions, "1.0"));
    }

    // A TK level's reading bundle (page pictures and spot sounds) and pages bundle (20 page layouts).
    static void BookPages(string ebooks, string pagesDir, string lv, List<string> ebookVersions)
    {
        var reading = new Dictionary<string, byte[]>();
        var pages = new Dictionary<string, byte[]>();
        string l = lv.ToLowerInvariant();
        for (int p = 1; p <= 20; p++)
        {
            string root = "TK_" + lv + "_" + p;
            string spot = l + "_" + p + "_";
            reading[lv + "-" + p + ".png"] = Png;
            foreach (string s in new[] { "1", "2", "2a", "2b" })
            {
                reading[spot + s + ".wav"] = Short;
            }
            pages[root + ".prefab"] = Encoding.UTF8.GetBytes(
                $"{root} | Image\n{root}/Image | Image\n{root}/Sounds\n{root}/Sounds/{spot}1 | Image\n" +
                $"{root}/Sounds/{spot}2 | Image\n{root}/Sounds/{spot}2/{spot}2a\n{root}/Sounds/{spot}2/{spot}2b\n");
        }
        Bundle(ebooks, "tk_" + l, reading, ebookVersions);
        Bundle(pagesDir, "tk_" + l + "_pages", pages, ebookVersions);
    }

    static IEnumerable<string> Strings(JsonElement unit, string field)
    {
        return unit.TryGetProperty(field, out JsonElement list) ? list.EnumerateArray().Select(e => e.GetString()) : [];
    }

    // Picture asset name of a word, as the client derives it.
    static string Picture(string word)
    {
        string name = new string(word.Where(c => !":,!.?-".Contains(c)).ToArray()).Replace('/', ' ').Trim();
        return word == "March" || word == "May" ? name + "(M)" : name;
    }

    static void Bundle(string dir, string name, Dictionary<string, byte[]> files, List<string> versions)
    {
        name = name.ToLowerInvariant();
        string path = Path.Combine(dir, name + ".ab");
        File.Delete(path);
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            foreach (var file in files)
            {
                using Stream s = zip.CreateEntry(file.Key).Open();
                s.Write(file.Value);
            }
        }
        versions.Add(name);
    }

    static string VersionList(List<string> names, string version)
    {
        return JsonSerializer.Serialize(new { versions = names.Select(n => new { name = n, version }) });
    }

    // Silent 8000 Hz mono 8-bit PCM WAV.
    static byte[] Wav(double seconds)
    {
        int n = (int)(8000 * seconds);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("RIFF"u8);
        w.Write(36 + n);
        w.Write("WAVEfmt "u8);
        w.Write(16);
        w.Write((short)1);
        w.Write((short)1);
        w.Write(8000);
        w.Write(8000);
        w.Write((short)1);
        w.Write((short)8);
        w.Write("data"u8);
        w.Write(n);
        w.Write(Enumerable.Repeat((byte)128, n).ToArray());
        w.Flush();
        return ms.ToArray();
    }
}
