// Main scene part: the room's views a swipe goes between (CameraTarget neighbours, each with the marker the dog walks
// to), the dog's bark, and the touch forwarding of the dog bed's models (TouchForwardEvent) to the bed they belong to.
using UnityEngine;

public static class CameraInputDogPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        BuildRoomViews(scene);
        // The bark a tap on the dog plays (VO event "Barking"): a short sound effect each breed has, in the folder all
        // languages share.
        foreach (string breed in new[] { "Col", "Dal", "Hus", "Lab" })
        {
            Resources.Register("SFX/" + breed + "/SFX_Barking", SceneBuilder.Sound("SFX_Barking", 0.6f));
        }
        ForwardTouchesToParent(scene.World.Find("DogBed").GetComponent<InspectableObjectInfo>(), new Vector3(4.4f, 1.8f, 3.4f), new Vector3(0f, 0.9f, 0f));
    }

    /// <summary>
    /// The room's first view with a view to either side: a swipe moves the camera to the neighbour (CameraTarget's
    /// m_LeftNeighbour / m_RightNeighbour) and the dog walks over to the neighbour's marker. The markers lie 45° off
    /// the room's, a long walk end away (DogAIController.m_WalkEndLongDistance), as the walk clips are made for.
    /// </summary>
    static void BuildRoomViews(MainScene scene)
    {
        CameraTarget left = RoomView(scene, "RoomLeft", new Vector3(-9.45f, 0f, 9.45f));
        CameraTarget right = RoomView(scene, "RoomRight", new Vector3(9.45f, 0f, 9.45f));
        scene.RoomTarget.m_LeftNeighbour = left;
        scene.RoomTarget.m_RightNeighbour = right;
        left.m_RightNeighbour = scene.RoomTarget;
        right.m_LeftNeighbour = scene.RoomTarget;
    }

    /// <summary>A view of the room looking at the dog's spot from the front, its marker facing the camera, with the room's idle lines.</summary>
    static CameraTarget RoomView(MainScene scene, string name, Vector3 dogSpot)
    {
        CameraTarget view = scene.AddCameraTarget("CT_" + name, dogSpot + new Vector3(0f, 10f, 26f), dogSpot + new Vector3(0f, 2f, 0f));
        SceneBuilder.Marker(view, "M_" + name, dogSpot, 0f);
        OptionsPart.BuildIdleLines(view);
        return view;
    }

    /// <summary>
    /// Each level model of the room object gets a collider of its own shape (size and centre, local; the bed's
    /// cushions stand a little proud of its base) that forwards its touches to the object (TouchForwardEvent linked
    /// to its parent), so tapping the model opens the object.
    /// </summary>
    static void ForwardTouchesToParent(InspectableObjectInfo info, Vector3 size, Vector3 center)
    {
        foreach (InspectableObjectInfo.ObjectData level in info.Objects)
        {
            Collider shape = level.m_Object.AddComponent<Collider>();
            shape.size = size;
            shape.center = center;
            TouchForwardEvent forward = level.m_Object.AddComponent<TouchForwardEvent>();
            forward.m_TargetType = TouchForwardEvent.ETargetType.Linked;
            forward.m_LinkedTarget = info.gameObject;
            forward.m_ForwardOnTouch = true;
        }
    }
}
