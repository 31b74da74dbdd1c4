// Stands in for NGUI's UILocalize: sets its label's text (or its sprite's name) to its key's text in the current language.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    /// <summary>The key; when empty, the label's own text is used as the key.</summary>
    public string key;

    string mLanguage;
    bool mStarted = false;

    /// <summary>Whether Start has run (it localizes then).</summary>
    public bool Started
    {
        get { return mStarted; }
    }

    /// <summary>Localizes again when the language differs from the one last applied.</summary>
    void OnLocalize(Localization loc)
    {
        if (loc != null && mLanguage != loc.currentLanguage)
        {
            Localize();
        }
    }

    /// <summary>Localizes again each time it is enabled after it has started.</summary>
    void OnEnable()
    {
        if (mStarted)
        {
            Localize();
        }
    }

    void Start()
    {
        mStarted = true;
        OnLocalize(Localization.instance);
    }

    /// <summary>Applies the key's text now, whatever the language last applied.</summary>
    public void Localize()
    {
        Localization loc = Localization.instance;
        UIWidget w = GetComponent<UIWidget>();
        UILabel lbl = w as UILabel;
        UISprite sp = w as UISprite;

        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null)
        {
            key = lbl.text;
        }

        string val = string.IsNullOrEmpty(key) ? "" : loc.Get(key);

        if (lbl != null)
        {
            lbl.text = val;
        }
        else if (sp != null)
        {
            sp.spriteName = val;
            sp.MakePixelPerfect();
        }

        mLanguage = loc.currentLanguage;
    }
}
