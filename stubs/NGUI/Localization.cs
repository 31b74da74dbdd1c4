// Stands in for NGUI's Localization: the current language's "key = value" table, loaded from Resources by the language's name.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInst;

    /// <summary>The one Localization; made on its own object when there is none.</summary>
    public static Localization instance
    {
        get
        {
            if (mInst == null)
            {
                mInst = Object.FindObjectOfType(typeof(Localization)) as Localization;

                if (mInst == null)
                {
                    GameObject go = new GameObject("_Localization");
                    Object.DontDestroyOnLoad(go);
                    mInst = go.AddComponent<Localization>();
                }
            }
            return mInst;
        }
    }

    /// <summary>Used when no language was saved in PlayerPrefs ("Language").</summary>
    public string startingLanguage = "English";

    Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    string mLanguage;

    /// <summary>
    /// The language's name. Setting it loads the file of that name (Resources.Load(name)), saves
    /// the choice, and sends OnLocalize(this) to every UI root. A language without a file leaves
    /// an empty table, so every key reads as itself.
    /// </summary>
    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (mLanguage == value)
            {
                return;
            }

            startingLanguage = value;

            if (!string.IsNullOrEmpty(value))
            {
                TextAsset txt = Resources.Load(value, typeof(TextAsset)) as TextAsset;
                if (txt != null)
                {
                    Load(value, txt);
                    return;
                }

                Debug.LogWarning("Localization: no language file for '" + value + "'");
            }

            mDictionary.Clear();
            mLanguage = value;
            PlayerPrefs.DeleteKey("Language");
            UIRoot.Broadcast("OnLocalize", this);
        }
    }

    void Awake()
    {
        if (mInst == null || mInst == this)
        {
            mInst = this;
            DontDestroyOnLoad(gameObject);

            currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        if (mInst == null)
        {
            mInst = this;
        }
    }

    void OnDestroy()
    {
        if (mInst == this)
        {
            mInst = null;
        }
    }

    void Load(string language, TextAsset asset)
    {
        mLanguage = language;
        PlayerPrefs.SetString("Language", mLanguage);
        ByteReader reader = new ByteReader(asset);
        mDictionary = reader.ReadDictionary();
        UIRoot.Broadcast("OnLocalize", this);
    }

    /// <summary>The text for the key in the current language, or the key itself when it has none.</summary>
    public string Get(string key)
    {
        if (key == null)
        {
            return null;
        }
        string val;
        return mDictionary.TryGetValue(key, out val) ? val : key;
    }

    /// <summary>Localization.instance.Get(key).</summary>
    public static string Localize(string key)
    {
        return (instance != null) ? instance.Get(key) : key;
    }
}
