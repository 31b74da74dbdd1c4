// Main scene part: the feeding and toileting chores — their stations (ChoresPart.AddStation), the food and water
// dispensers with their bowls, the back door with its animation and the dog's way out and back, the chores' extras
// (arrows) and the dog's clips they play.
using UnityEngine;

public static class FeedingToiletingPart
{
    /// <summary>Where the dispensers show in the feeding chore's view, in screen pixels (where a finger pulls them).</summary>
    static readonly Vector2 FoodDispenserOnScreen = new Vector2(239f, 309f), WaterDispenserOnScreen = new Vector2(785f, 309f);

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        Animation dog = DogAnimation(scene);
        BuildFeeding(scene, dog);
        BuildToileting(scene, dog);
    }

    /// <summary>The Animation of the dogs' animation group (one prefab the breeds share), where the chores' clips go.</summary>
    static Animation DogAnimation(MainScene scene)
    {
        ClientGenerator generator = scene.Clients.GetComponent<ClientGenerator>();
        GameObject prefab = (GameObject)generator.m_ClientDefinitions[0].m_Prefab;
        return prefab.GetComponent<DogDefinition>().m_AnimationGroupPrefab.GetComponent<Animation>();
    }

    /// <summary>
    /// The food and water station at the back of the room, on the right of the screen: the dog behind its two bowls,
    /// facing the view; a dispenser beside each bowl, the food one on the left of the screen (pulled out right and
    /// up), the water one on the right (pulled out left and up); the arrows over them in the chore's group
    /// (FeedingChoreExtras).
    /// </summary>
    static void BuildFeeding(MainScene scene, Animation dog)
    {
        Vector3 at = new Vector3(-12f, 0f, -45f);
        // The dog's spot is nearer the middle than the counter: walking back to the room's view from here, it stops
        // short of the middle (walks end short of their marker), clear of the line of sight to both stations.
        Vector3 dogSpot = new Vector3(-5f, 0f, -41f);
        ChoresPart.Station station = ChoresPart.AddStation<FeedingChoreMain>(scene, "Feeding", "ChoreFeeding", at, new Vector3(8f, 3f, 2f), dogSpot);
        // Further back than the other chores' views, so the dispensers in front of the dog are in the picture.
        station.ChoreTarget.transform.position = dogSpot + new Vector3(0f, 10f, 30f);
        station.ChoreTarget.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -9f, -30f));

        FeedingChoreMain feeding = (FeedingChoreMain)station.Main;
        Transform parent = feeding.transform;
        // Screen left is world +x in this view (it looks down -z).
        feeding.m_FoodDispenser = Dispenser(parent, "FoodDispenser", dogSpot + new Vector3(4.5f, 0f, 6f), out feeding.m_FoodDispenserIntoAnim, out feeding.m_FoodDispenserActionAnim, out feeding.m_FoodDispenserOutroAnim);
        feeding.m_WaterDispenser = Dispenser(parent, "WaterDispenser", dogSpot + new Vector3(-4.5f, 0f, 6f), out feeding.m_WaterDispenserIntoAnim, out feeding.m_WaterDispenserActionAnim, out feeding.m_WaterDispenserOutroAnim);
        feeding.m_FoodProp = Bowl(parent, "FoodBowl", dogSpot + new Vector3(1.5f, 0f, 7f), out feeding.m_FoodActionAnim);
        feeding.m_WaterProp = Bowl(parent, "WaterBowl", dogSpot + new Vector3(-1.5f, 0f, 7f), out feeding.m_WaterActionAnim);
        feeding.m_DispenserInClip = SceneBuilder.Sound("DispenserIn");
        feeding.m_DispenserSwipeClip = SceneBuilder.Sound("DispenserSwipe");
        feeding.m_DispenserOutClip = SceneBuilder.Sound("DispenserOut");

        feeding.m_ClientIdles = new[] { SceneBuilder.AddClip(dog, "feed_idle_01", 2.0f, WrapMode.Loop) };
        feeding.m_ClientEat = SceneBuilder.AddClip(dog, "feed_eat", 3.0f, WrapMode.Once);
        feeding.m_ClientDrink = SceneBuilder.AddClip(dog, "feed_drink", 3.0f, WrapMode.Once);

        GameObject extras = station.GuiObject("FeedingChoreExtras");
        Arrow(extras.transform, "FoodArrow", FoodDispenserOnScreen);
        Arrow(extras.transform, "WaterArrow", WaterDispenserOnScreen);
    }

    /// <summary>A dispenser: what the finger pulls (its collider), its intro, pull (scrubbed) and outro clips.</summary>
    static GameObject Dispenser(Transform parent, string name, Vector3 position, out AnimationClip intro, out AnimationClip action, out AnimationClip outro)
    {
        GameObject go = SceneBuilder.Obj(name, parent);
        go.transform.position = position;
        Collider collider = go.AddComponent<Collider>();
        collider.center = new Vector3(0f, 1.5f, 0f);
        collider.size = new Vector3(2f, 3f, 2f);
        Animation animation = go.AddComponent<Animation>();
        intro = SceneBuilder.AddClip(animation, name + "In", 0.5f, WrapMode.Once);
        action = SceneBuilder.AddClip(animation, name + "Pull", 1.0f, WrapMode.ClampForever);
        outro = SceneBuilder.AddClip(animation, name + "Out", 0.5f, WrapMode.Once);
        return go;
    }

    /// <summary>A bowl: its fill clip, scrubbed by the fill level (no collider: the finger reaches through it).</summary>
    static GameObject Bowl(Transform parent, string name, Vector3 position, out AnimationClip fill)
    {
        GameObject go = SceneBuilder.Obj(name, parent);
        go.transform.position = position;
        fill = SceneBuilder.AddClip(go.AddComponent<Animation>(), name + "Fill", 1.0f, WrapMode.ClampForever);
        return go;
    }

    /// <summary>
    /// An arrow (its sprite, and its hint as a label, the placeholder of the arrow's art) at a place on screen (pixels),
    /// shown and hidden by the chore.
    /// </summary>
    static void Arrow(Transform parent, string name, Vector2 onScreen)
    {
        GameObject arrow = SceneBuilder.Widget(parent, name, onScreen.x - Screen.width * 0.5f, onScreen.y - Screen.height * 0.5f);
        arrow.AddComponent<UISprite>().spriteName = name;
        SceneBuilder.Label(arrow.transform, "Label", parent.name + name);
    }

    /// <summary>
    /// The back door at the back of the room, on the left of the screen: the dog waits in front of it, facing it;
    /// swiped open it runs out to the yard, comes back in after a while and walks back to its spot; the arrows
    /// (ToiletingChoreExtras) show the swipe to make.
    /// </summary>
    static void BuildToileting(MainScene scene, Animation dog)
    {
        Vector3 at = new Vector3(12f, 0f, -45f);
        // As for feeding, the dog's spot is nearer the middle (in front of the door, a little to its side, facing it).
        Vector3 dogSpot = new Vector3(5f, 0f, -37f);
        ChoresPart.Station station = ChoresPart.AddStation<ToiletingChoreMain>(scene, "BackDoor", "ChoreToileting", at, new Vector3(4f, 7f, 1f), dogSpot, 135f);
        ToiletingChoreMain toileting = (ToiletingChoreMain)station.Main;

        GameObject door = SceneBuilder.Obj("Door", toileting.transform);
        Animation animation = door.AddComponent<Animation>();
        AnimationClip open = SceneBuilder.AddClip(animation, toileting.m_DoorOpenAnim, 1.0f, WrapMode.ClampForever);
        open.AddEvent(new AnimationEvent(0f, "OnDoorOpen"));
        AnimationClip close = SceneBuilder.AddClip(animation, toileting.m_DoorCloseAnim, 1.0f, WrapMode.Once);
        close.AddEvent(new AnimationEvent(0f, "OnDoorClose"));
        close.AddEvent(new AnimationEvent(close.length, "OnDoorClosed"));
        BackDoorAnimScript script = door.AddComponent<BackDoorAnimScript>();
        script.m_DoorOpenClip = SceneBuilder.Sound("DoorOpen");
        script.m_DoorCloseClip = SceneBuilder.Sound("DoorClose");
        // A small jolt of the view as the door bangs shut.
        script.m_DoorCloseShake.m_YCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 0.2f), new Keyframe(0.3f, 0f));
        toileting.m_Door = door;
        toileting.m_DoorSwipeSound = SceneBuilder.Sound("DoorSwipe");
        toileting.m_OutsideSound = SceneBuilder.Sound("Outside", 1.0f);
        toileting.m_OutsideTime = 2.0f;

        // The yard, out through the door; back in, the dog walks to its spot in front of the door.
        toileting.m_OutsideTargetMarker = SceneBuilder.Obj("M_BackDoorOutside", scene.World, at + new Vector3(0f, 0f, -12f));
        toileting.m_OutsideTargetMarker.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        toileting.m_InsideTargetMarker = station.ChoreTarget.m_PlayerMarker.gameObject;

        toileting.m_OnIdleAnimation = SceneBuilder.AddClip(dog, "wee_idle", 2.0f, WrapMode.Loop);
        toileting.m_RunOutAnim = SceneBuilder.AddClip(dog, "wee_run_out", 1.0f, WrapMode.Once);

        GameObject extras = station.GuiObject("ToiletingChoreExtras");
        Vector2 middle = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        Arrow(extras.transform, "OpenArrow", middle);
        Arrow(extras.transform, "CloseArrow", middle);
    }
}
