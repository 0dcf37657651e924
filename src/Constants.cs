/*
 * Holds static storage paths under Unity's persistent data folder and the download addresses for
 * two asset bundles built from one base address.
 */
using System.IO;
using UnityEngine;

public class Constants
{

    public static readonly string TKBookPath = Path.Combine(Application.persistentDataPath, "Book");
    public static readonly string SavePath = Path.Combine(Application.persistentDataPath, "AI");
    public static readonly string DownPath = "https://files.example/TKPC";
    public static readonly string Down_book = DownPath + "/book.ab";
    public static readonly string Down_word = DownPath + "/word.ab";
}
