using UnityEngine;

public class BS_WebLink : MonoBehaviour
{
    public string URLKey;

    void OnClick()
    {
        // Looks up URLKey in the localization table and opens the resulting URL, trimmed of
        // surrounding whitespace, unless the lookup is empty.
        string goURL = Localization.Localize(URLKey);
        if (!string.IsNullOrEmpty(goURL))
        {
            Application.OpenURL(goURL.Trim());
        }
    }
}
