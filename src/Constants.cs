using System.IO;
using UnityEngine;

public class Constants
{

    public static readonly string TKBookPath = Path.Combine(Application.persistentDataPath, "Book");
    public static readonly string SavePath = Path.Combine(Application.persistentDataPath, "AI");
    public static readonly string DownPath = "https://files.example/TKPC";
    /// <summary>
    /// Path.Combine joins with the platform's directory separator, which on Windows is a backslash.
    /// </summary>
    public static readonly string Down_book = Path.Combine(DownPath, "book.ab");
    public static readonly string Down_word = Path.Combine(DownPath, "word.ab");
}
