/*
 * Holds the localized strings. Init parses a text table into a key-to-MulitLang dictionary, and
 * GetLang returns the Chinese or English text for the active language. That language comes from
 * the saved language preference, then osNative, then the first line of the table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MulitLang {
    public string key;
    public string chinese;
    public string english;
}
public class Language{
    public static string osNative = string.Empty;
    public static string native = "english";

    public static Language inst;

    public Dictionary<string, MulitLang> dict = new Dictionary<string, MulitLang>();
    public static void Init(string text) {
        inst = new Language();
        string[] lines = text.Split("\n".ToCharArray());
        native = lines[0];
        native = native.Trim();


        for (int i = 1; i < lines.Length; i++)
        {
            string s = lines[i];
            s = s.Replace("$#", "\n");
            string[] modules = s.Split('\t');
            if (modules.Length < 3)
            {
                continue;
            }
            string key = modules[0];
            MulitLang ml = new MulitLang();
            ml.key = key;
            ml.chinese = modules[1];
            ml.english = modules[2];

            inst.dict.Add(key, ml);
        }
    }

    /// <summary>
    /// Checked on each lookup, so changing the saved language takes effect without calling Init
    /// again.
    /// </summary>
    private string GetNative() {
        if (PlayerPrefs.GetString("language", string.Empty).Length > 0) {
            return PlayerPrefs.GetString("language");
        } else if (osNative.Length >0) {
            return osNative;
        } else {
            return native;
        }
    }

    /// <summary>
    /// An unknown key returns the key itself, and any language other than chinese falls back to
    /// English.
    /// </summary>
    public string GetLang(string txt) {
        if (dict.ContainsKey(txt)) {
            switch (GetNative())
            {
                case "english":
                    return dict[txt].english;
                case "chinese":
                    return dict[txt].chinese;
                default:
                    return dict[txt].english;
            }
        }
        return txt;

    }

    /// <summary>
    /// For any language other than english or chinese, the sprite is left unchanged.
    /// </summary>
    public void SetLogo(Image img) {
        switch (GetNative())
        {
            case "english":
                 img.sprite = Resources.Load("logo_en", typeof(Sprite)) as Sprite;
                break;
            case "chinese":
                 img.sprite = Resources.Load("ch_logo", typeof(Sprite)) as Sprite;
                break;
        }
    }

}
