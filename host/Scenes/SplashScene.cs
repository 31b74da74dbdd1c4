// The splash scene: SplashScreen showing its splash objects in turn while it loads the main scene in the
// background, its error GUI, and NGUI's Localization (kept across scene loads).
using UnityEngine;

public static class SplashScene
{
    public const string Name = "Splash";

    /// <summary>How long each splash object shows.</summary>
    public const float DisplayTime = 1.5f;

    /// <summary>The scene's build action (the host registers it under Name).</summary>
    public static void Build()
    {
        SceneBuilder.Obj("Localization").AddComponent<Localization>().startingLanguage = "English";

        UIRoot root = SceneBuilder.GuiRoot(new Vector3(0f, -1000f, 0f));

        SplashScreen splash = SceneBuilder.Obj("SplashScreen").AddComponent<SplashScreen>();
        splash.m_LevelToLoad = MainScene.Name;
        // Placeholder art: each splash object is a label naming the logo it stands for.
        splash.m_Objects = new[] { Logo(root.transform, "StudioLogo"), Logo(root.transform, "GameLogo") };

        splash.m_ErrorGUI = SceneBuilder.Widget(root.transform, "ErrorGUI");
        splash.m_ErrorLabel = SceneBuilder.Label(splash.m_ErrorGUI.transform, "ErrorLabel", null, string.Empty);
        splash.m_ErrorGUI.AddComponent<DeactivateOnAwake>();

        // Android, where the expansion storage is (GAME_OBB): the expansion-file downloader, started by SplashScreen
        // once the logos are done when the main .obb is missing.
        if (GooglePlayDownloader.GetExpansionFilePath() != null)
        {
            BuildDownloader(splash.gameObject, root.transform);
        }
    }

    /// <summary>DownloadObb beside SplashScreen, its download screen (DownloadButton) and its loading screen.</summary>
    static void BuildDownloader(GameObject splash, Transform root)
    {
        DownloadObb obb = splash.AddComponent<DownloadObb>();
        obb.m_MainSceneName = MainScene.Name;
        obb.m_ActivateOnStart = false;

        obb.m_OBBDownloaderGUI = SceneBuilder.Widget(root, "OBBDownloader");
        SceneBuilder.Label(obb.m_OBBDownloaderGUI.transform, "MessageLabel", "OBBDownloadMessage", null, 0f, 100f);
        SceneBuilder.Button(obb.m_OBBDownloaderGUI.transform, "DownloadButton", splash);
        obb.m_OBBDownloaderGUI.SetActive(false);

        obb.m_OBBLoadingGUI = SceneBuilder.Widget(root, "OBBLoading");
        obb.m_OBBLoadingCountLabel = SceneBuilder.Label(obb.m_OBBLoadingGUI.transform, "CountLabel", null, "1/2", 0f, 50f);
        obb.m_ProgressBar = SceneBuilder.Slider(obb.m_OBBLoadingGUI.transform, "ProgressBar", null);
        obb.m_OBBLoadingGUI.SetActive(false);
    }

    static SplashScreen.C_SplashObject Logo(Transform parent, string name)
    {
        SplashScreen.C_SplashObject logo = new SplashScreen.C_SplashObject();
        logo.m_Object = SceneBuilder.Widget(parent, name);
        SceneBuilder.Label(logo.m_Object.transform, "Label", null, "[" + name + "]");
        logo.m_DisplayTime = DisplayTime;
        return logo;
    }
}
