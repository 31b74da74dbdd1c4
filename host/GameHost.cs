// The host's commands: what a user does to the running game (see README), shared by the start and the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class GameHost
{
    /// <summary>How long click and drop wait for a widget that is not showing yet, as a user waits for a button.</summary>
    public const float WidgetWait = 10f;

    /// <summary>What a tap, a drop or a stroke takes: the frames after it (a label set then shows on the next frame).</summary>
    public const float InputSettle = 0.1f;

    /// <summary>Frames run since the last scene load (a scene's scripts start on its first frame).</summary>
    static int s_FramesSinceLoad;

    /// <summary>Set by the quit command: the start reads no more commands.</summary>
    public static bool Quitting { get; private set; }

    /// <summary>Starts the engine afresh.</summary>
    public static void Start()
    {
        Engine.Reset();
        Resources.Fallback = null;
        Engine.Step();
    }

    /// <summary>
    /// Starts the game as the device does: the engine afresh, the scenes registered, placeholder assets for
    /// what Resources has no file for, the splash scene loaded and its first frame run.
    /// </summary>
    public static void Launch()
    {
        Engine.Reset();
        Quitting = false;
        Resources.Fallback = SceneBuilder.PlaceholderAsset;
        // Project setting: the GUI groups are put away once every script in them has started (the options apply their saved choices).
        Engine.ExecutionOrder[typeof(GUIController)] = 100;
        // The checked tabs send their state once the shop's listeners have started.
        Engine.ExecutionOrder[typeof(UICheckbox)] = 50;
        RegisterScene(SplashScene.Name, SplashScene.Build);
        RegisterScene(MainScene.Name, MainScene.Build);
        Engine.LoadSceneNow(SplashScene.Name);
        Frame();
    }

    /// <summary>Carries out one command line; returns what it shows.</summary>
    public static string Do(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        try
        {
            switch (w[0])
            {
                case "click":
                    // The rest of the line: names may hold spaces (shop items, friends).
                    Arg(w, 1);
                    return Click(string.Join(" ", w, 1, w.Length - 1));
                case "drop":
                    // The target is the last word, the dragged widget's name (spaces and all) the words before it.
                    Arg(w, 2);
                    return Drop(string.Join(" ", w, 1, w.Length - 2), w[w.Length - 1]);
                case "tap":
                    return Tap(Arg(w, 1));
                case "drag":
                    float x1;
                    if (!float.TryParse(Arg(w, 1), NumberStyles.Float, CultureInfo.InvariantCulture, out x1))
                        return DragWidget(w[1], new Vector2(Num(w, 2), Num(w, 3)), Num(w, 4));
                    return Drag(new Vector2(x1, Num(w, 2)), new Vector2(Num(w, 3), Num(w, 4)), Num(w, 5));
                case "swipe":
                    return Swipe(Arg(w, 1));
                case "tilt":
                    Input.acceleration = new Vector3(Num(w, 1), Num(w, 2), Num(w, 3));
                    Frame();
                    return "";
                case "wait":
                    Wait(Num(w, 1));
                    return "";
                case "pause":
                    Engine.ApplicationPause(true);
                    return "";
                case "resume":
                    Engine.ApplicationPause(false);
                    Frame();
                    return "";
                case "screen":
                    return Screen();
                case "psn":
                    return Psn(w);
                case "quit":
                    Quitting = true;
                    return "";
                default:
                    return "unknown command: " + w[0];
            }
        }
        catch (UsageException e)
        {
            return e.Message;
        }
    }

    /// <summary>A command line that cannot be carried out as written.</summary>
    class UsageException : Exception
    {
        public UsageException(string message) : base(message) { }
    }

    static string Arg(string[] w, int i)
    {
        if (i >= w.Length) throw new UsageException(w[0] + ": argument " + i + " missing");
        return w[i];
    }

    static float Num(string[] w, int i)
    {
        float value;
        if (!float.TryParse(Arg(w, i), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            throw new UsageException(w[0] + ": '" + w[i] + "' is not a number");
        return value;
    }

    // ---- Time ----

    /// <summary>One frame at the fixed step.</summary>
    static void Frame()
    {
        s_FramesSinceLoad++;
        Engine.Step();
    }

    /// <summary>Registers a scene whose load is noted, so input waits for the frame its scripts start in.</summary>
    static void RegisterScene(string name, Action build)
    {
        Engine.RegisterScene(name, () =>
        {
            s_FramesSinceLoad = 0;
            build();
        });
    }

    static void Wait(float seconds)
    {
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameStep));
        for (int i = 0; i < frames; i++) Frame();
    }

    // ---- Widgets (NGUI) ----

    /// <summary>
    /// The active object named so (or whose path ends so, "Group/Name"), waiting up to WidgetWait for it to
    /// show; once found, the scene has run at least one frame (input comes in a frame, after the scripts start).
    /// </summary>
    static GameObject WaitForWidget(string nameOrPath, out float waited)
    {
        waited = 0f;
        GameObject found = FindActive(nameOrPath);
        while (found == null && waited < WidgetWait)
        {
            Frame();
            waited += Engine.FrameStep;
            found = FindActive(nameOrPath);
        }
        if (found != null && s_FramesSinceLoad == 0)
        {
            Frame();
            waited += Engine.FrameStep;
            found = FindActive(nameOrPath);
        }
        return found;
    }

    /// <summary>The first active object by name or path suffix; UI widgets first.</summary>
    public static GameObject FindActive(string nameOrPath)
    {
        GameObject best = null;
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            string path = Path(go);
            if (go.name != nameOrPath && path != nameOrPath && !path.EndsWith("/" + nameOrPath)) continue;
            if (NGUITools.FindInParents<UIRoot>(go) != null) return go;
            if (best == null) best = go;
        }
        return best;
    }

    static string Path(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    /// <summary>The path below its UI root (the whole path outside the UI).</summary>
    static string UiPath(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null && t.GetComponent<UIRoot>() == null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    static string Waited(float waited)
    {
        return waited > 0f ? " (after " + waited.ToString("0.00", CultureInfo.InvariantCulture) + " s)" : "";
    }

    /// <summary>UICamera's raycast meets only enabled colliders (a widget without one gets one on its tap).</summary>
    static bool TakesTouches(GameObject go)
    {
        Collider col = go.GetComponent<Collider>();
        return col == null || col.enabled;
    }

    static string Click(string name)
    {
        float waited;
        GameObject widget = WaitForWidget(name, out waited);
        if (widget == null) return "click: no active " + name;
        if (!TakesTouches(widget)) return "click: " + UiPath(widget) + " takes no touches (its collider is off)";
        NGUIEvents.Tap(widget);
        Wait(InputSettle);
        return "clicked " + UiPath(widget) + Waited(waited);
    }

    static string Drop(string draggedName, string targetName)
    {
        float waited;
        GameObject dragged = WaitForWidget(draggedName, out waited);
        if (dragged == null) return "drop: no active " + draggedName;
        GameObject target = FindActive(targetName);
        if (target == null) return "drop: no active " + targetName;
        if (!TakesTouches(dragged)) return "drop: " + UiPath(dragged) + " takes no touches (its collider is off)";
        if (!TakesTouches(target)) return "drop: " + UiPath(target) + " takes no drops (its collider is off)";
        NGUIEvents.DragDrop(dragged, target);
        Wait(InputSettle);
        return "dropped " + UiPath(dragged) + " on " + UiPath(target) + Waited(waited);
    }

    // ---- Touches (MobileInput) ----

    /// <summary>A finger down and up at the object's point on screen, through the camera that shows its layer (a widget there is clicked).</summary>
    static string Tap(string name)
    {
        Vector2 at;
        string missing = OnScreen("tap", name, out at);
        if (missing != null) return missing;
        Stroke(at, at, 0);
        return "tapped " + name + " at " + (int)at.x + "," + (int)at.y;
    }

    /// <summary>The object's point on screen, through the camera that shows its layer; else what stops the command.</summary>
    static string OnScreen(string command, string name, out Vector2 at)
    {
        at = Vector2.zero;
        GameObject go = FindActive(name);
        if (go == null) return command + ": no active " + name;
        Camera cam = CameraFor(go);
        if (cam == null) return command + ": no camera shows " + name;
        Collider col = go.GetComponent<Collider>();
        Vector3 p = cam.WorldToScreenPoint(col != null ? col.bounds.center : go.transform.position);
        if (p.z < cam.nearClipPlane || p.x < 0f || p.y < 0f || p.x > UnityEngine.Screen.width || p.y > UnityEngine.Screen.height)
            return command + ": " + name + " is not on screen";
        at = new Vector2(p.x, p.y);
        return null;
    }

    static Camera CameraFor(GameObject go)
    {
        foreach (Camera c in Camera.allCameras)
        {
            if (c.GetComponent<UICamera>() != null && (c.cullingMask & (1 << go.layer)) != 0 && NGUITools.FindInParents<UIRoot>(go) != null) return c;
        }
        return Camera.main;
    }

    /// <summary>A finger dragged from one screen point to another (pixels) over the seconds.</summary>
    static string Drag(Vector2 from, Vector2 to, float seconds)
    {
        int steps = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameStep));
        Stroke(from, to, steps);
        return "";
    }

    /// <summary>A finger put on the object (a slider's thumb, say) and dragged by the pixels over the seconds.</summary>
    static string DragWidget(string name, Vector2 by, float seconds)
    {
        Vector2 from;
        string missing = OnScreen("drag", name, out from);
        if (missing != null) return missing;
        return Drag(from, from + by, seconds);
    }

    /// <summary>A quick stroke of 300 pixels from the middle of the screen, in the finger's direction.</summary>
    static string Swipe(string direction)
    {
        Vector2 dir;
        switch (direction)
        {
            case "left": dir = new Vector2(-1f, 0f); break;
            case "right": dir = new Vector2(1f, 0f); break;
            case "up": dir = new Vector2(0f, 1f); break;
            case "down": dir = new Vector2(0f, -1f); break;
            default: return "swipe: left, right, up or down";
        }
        Vector2 middle = new Vector2(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f);
        Stroke(middle - dir * 150f, middle + dir * 150f, 6);
        return "";
    }

    /// <summary>The finger's stroke, to MobileInput and, as UICamera does, to the widget it went down on (press, drag when it moves, release; a click if it did not).</summary>
    static void Stroke(Vector2 from, Vector2 to, int steps)
    {
        GameObject widget = WidgetAt(from);
        if (widget != null) NGUIEvents.Press(widget, true);
        Touch(from, Vector2.zero, TouchPhase.Began);
        Vector2 at = from;
        for (int i = 1; i <= steps; i++)
        {
            Vector2 next = from + (to - from) * ((float)i / steps);
            if (widget != null && next != at) NGUIEvents.Drag(widget, next - at);
            Touch(next, next - at, TouchPhase.Moved);
            at = next;
        }
        if (widget != null) NGUIEvents.Press(widget, false);
        Touch(at, Vector2.zero, TouchPhase.Ended);
        Input.SetTouches();
        Wait(InputSettle);
    }

    /// <summary>The widget a UI camera's ray meets at the screen point, or null.</summary>
    static GameObject WidgetAt(Vector2 point)
    {
        foreach (UICamera ui in UnityEngine.Object.FindObjectsOfType<UICamera>())
        {
            RaycastHit hit;
            if (ui.enabled && Physics.Raycast(ui.cachedCamera.ScreenPointToRay(point), out hit, float.MaxValue, ui.eventReceiverMask))
                return hit.collider.gameObject;
        }
        return null;
    }

    /// <summary>One frame with the finger (id 0) at the point.</summary>
    static void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
    {
        Input.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta, deltaTime = Engine.FrameStep, tapCount = 1, phase = phase });
        Input.mousePosition = new Vector3(position.x, position.y, 0f);
        Input.SetMouseButton(0, phase != TouchPhase.Ended);
        Frame();
    }

    // ---- What shows ----

    /// <summary>
    /// The scene, the active GUI group and the camera's target, what the dog is doing (its body animation state and
    /// clip), every active label's text, slider values and active buttons.
    /// </summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        GUIController gui = UnityEngine.Object.FindObjectOfType<GUIController>();
        string group = gui != null && GUIController.ActiveGroup != null ? GUIController.ActiveGroup.m_Name : "-";
        sb.Append("scene ").Append(Application.loadedLevelName).Append(", group ").Append(group);
        CameraTargetController view = UnityEngine.Object.FindObjectOfType<CameraTargetController>();
        if (view != null && view.CurrentTarget != null)
            sb.Append("\n  camera ").Append(view.CurrentTarget.name).Append(view.bIsTransitioning ? ", moving to " + view.NextTarget.name : "");
        // Found, not asked for: ClientManager.instance would add one to a scene without it.
        ClientManager clients = UnityEngine.Object.FindObjectOfType<ClientManager>();
        DogAIController dog = clients != null && clients._HasMainClient ? ClientManager.MainClient.GetComponent<DogAIController>() : null;
        if (dog != null && dog.BodyAnimSM != null && dog.BodyAnimSM.CurrentState != null)
            sb.Append("\n  dog ").Append(dog.name).Append(": ").Append(dog.BodyAnimSM.CurrentState.m_StateName).Append(" (").Append(dog.BodyAnimSM.CurrentState.m_CurrentAnimClipName).Append(")");

        foreach (GameObject go in UiObjects())
        {
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.enabled)
                sb.Append("\n  label ").Append(UiPath(go)).Append(": ").Append(label.text.Replace("\n", "\\n"));
            UISlider slider = go.GetComponent<UISlider>();
            if (slider != null && slider.enabled)
                sb.Append("\n  slider ").Append(UiPath(go)).Append(": ").Append(slider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
            else if (go.GetComponent<Collider>() != null && label == null)
                sb.Append("\n  button ").Append(UiPath(go));
        }
        return sb.ToString();
    }

    /// <summary>The active objects under the UI roots, in hierarchy order.</summary>
    static IEnumerable<GameObject> UiObjects()
    {
        foreach (UIRoot root in UnityEngine.Object.FindObjectsOfType<UIRoot>())
        {
            foreach (GameObject go in Walk(root.transform))
            {
                yield return go;
            }
        }
    }

    static IEnumerable<GameObject> Walk(Transform t)
    {
        if (!t.gameObject.activeInHierarchy) yield break;
        yield return t.gameObject;
        foreach (Transform child in t)
        {
            foreach (GameObject go in Walk(child)) yield return go;
        }
    }

    // ---- PSN ----

    static string Psn(string[] w)
    {
        switch (Arg(w, 1))
        {
            case "signin":
                PSNHelper.SetAccount(Arg(w, 2), w.Skip(3).ToArray());
                break;
            case "friends":
                PSNHelper.SetFriends(w.Skip(2).ToArray());
                break;
            case "signout":
                PSNHelper.SignOut();
                break;
            default:
                return "psn: signin ID [FRIEND...] | friends ID... | signout";
        }
        Frame();
        return "";
    }
}
