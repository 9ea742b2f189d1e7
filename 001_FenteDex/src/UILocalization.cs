/*
 * Texts of the interface in each loaded language. AddLanguage reads a language file of
 * "key = value" lines; currentLanguage picks the language Get answers from. A key that the
 * current language lacks is returned as it is. Windows receive the instance in an
 * "OnLocalizeEX" message when they are created, to translate their labels.
 */
using System.Collections.Generic;

public class UILocalization
{
    private static UILocalization mInstance = new UILocalization();

    public static UILocalization instance
    {
        get { return mInstance; }
    }

    private Dictionary<string, Dictionary<string, string>> mLanguages = new Dictionary<string, Dictionary<string, string>>();
    private Dictionary<string, string> mCurrent = null;
    private string mCurrentLanguage = string.Empty;

    public string currentLanguage
    {
        get { return mCurrentLanguage; }
        set
        {
            mCurrentLanguage = value == null ? string.Empty : value;
            mLanguages.TryGetValue(mCurrentLanguage, out mCurrent);
        }
    }

    public void Init()
    {
        Clear();
    }

    public void Clear()
    {
        mLanguages.Clear();
        mCurrent = null;
        mCurrentLanguage = string.Empty;
    }

    public void AddLanguage(string languageName, byte[] data)
    {
        if (string.IsNullOrEmpty(languageName) || data == null)
        {
            return;
        }

        ByteReader reader = new ByteReader(data);
        mLanguages[languageName] = reader.ReadDictionary();
        if (languageName == mCurrentLanguage)
        {
            currentLanguage = languageName;
        }
    }

    public string Get(string key)
    {
        string value;
        if (mCurrent != null && key != null && mCurrent.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }
}
