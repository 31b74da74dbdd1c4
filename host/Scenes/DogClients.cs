// The dog clients ClientGenerator spawns: one placeholder prefab per breed (DogDefinition, DogAIController and its
// states), the animation group they share (the Animation with the clips DogAIController's states and VOAnimation
// play, the body and face AnimStateMachines), and the model prefabs DogDefinition loads from Resources (the
// skeleton and meshes it moves into the animation group, with the Head, Whole and Outfits nodes it looks up; the
// husky's ear-fix heads it swaps in under a hat).
using System.Collections.Generic;
using UnityEngine;

public static class DogClients
{
    /// <summary>Resources path of a breed's model prefab (DogDefinition.m_ModelPrefabName); "_LOD" ends the low-res one's.</summary>
    public static string ModelPath(ClientGenerator.EClientType type) { return "Dogs/" + type; }

    /// <summary>Bones below the model's first child, moved into the animation group; minigames and VO search them by name.</summary>
    static readonly string[] s_Bones =
    {
        "CAT_Root/CAT_Pelvis/CAT_Spine/CAT_Neck/CAT_Head/CAT_HEAD_PROP",
        "CAT_Root/CAT_Pelvis/CAT_Spine/CAT_Neck/CAT_Head/CAT_Nose",
        "CAT_Root/CAT_Pelvis/CAT_Tail1",
        "CAT_Root/CAT_Pelvis/CAT_LHip/CAT_LKnee/CAT_LAnkle",
        "CAT_Root/CAT_Pelvis/CAT_RHip/CAT_RKnee/CAT_RAnkle",
    };

    /// <summary>The head's meshes, in the order the ear fix pairs them with its own.</summary>
    static readonly string[] s_HeadMeshes = { "HeadMesh", "EarsMesh" };

    /// <summary>The clips VOAnimation picks for a "GENERIC" line.</summary>
    static readonly string[] s_GenericSpeech = { "sp_lab_gen_speech_01", "sp_lab_gen_speech_03", "sp_lab_gen_speech_04", "sp_lab_gen_speech_05" };

    /// <summary>
    /// Fills the generator's definitions (every breed from level 0, either gender) and registers the model
    /// prefabs in Resources, with the husky's ear-fix ones.
    /// </summary>
    public static void Build(ClientGenerator generator)
    {
        GameObject animationGroup = AnimationGroupPrefab();
        DogAIController walker = null;
        foreach (ClientGenerator.EClientType type in System.Enum.GetValues(typeof(ClientGenerator.EClientType)))
        {
            Resources.Register(ModelPath(type), ModelPrefab(type.ToString(), false));
            Resources.Register(ModelPath(type) + "_LOD", ModelPrefab(type + "_LOD", true));
            GameObject prefab = ClientPrefab(type, animationGroup);
            if (type == ClientGenerator.EClientType.Husky)
            {
                // Only a husky's ears need the fix under a hat (DogDefinition.UpdateEarFix).
                DogDefinition definition = prefab.GetComponent<DogDefinition>();
                definition.m_EarFixHeadModelPrefabName = ModelPath(type) + "_EarFix";
                definition.m_EarFixLODModelPrefabName = ModelPath(type) + "_LOD_EarFix";
                Resources.Register(definition.m_EarFixHeadModelPrefabName, EarFixPrefab(type + "_EarFix", s_HeadMeshes));
                Resources.Register(definition.m_EarFixLODModelPrefabName, EarFixPrefab(type + "_LOD_EarFix", "Body"));
            }
            generator.m_ClientDefinitions.Add(new ClientGenerator.C_ClientDef(0, prefab, type, Client.EGenderType.Any));
            walker = prefab.GetComponent<DogAIController>();
        }
        // Every breed walks with the same controller distances.
        RootMotion(animationGroup.GetComponent<AnimStateMachine>(), walker);
    }

    static GameObject ClientPrefab(ClientGenerator.EClientType type, GameObject animationGroup)
    {
        GameObject dog = SceneBuilder.Prefab("Client_" + type);
        // What a touch on the dog hits (DogAIController takes a touch on any collider of its object).
        Collider touch = dog.AddComponent<Collider>();
        touch.center = new Vector3(0f, 4f, 0f);
        touch.size = new Vector3(6f, 8f, 12f);
        DogDefinition definition = dog.AddComponent<DogDefinition>();
        definition.m_ModelPrefabName = ModelPath(type);
        definition.m_LowResModelPrefabName = ModelPath(type) + "_LOD";
        definition.m_AnimationGroupPrefab = animationGroup;

        DogAIController ai = dog.AddComponent<DogAIController>();
        ai.m_DogStateIdle = dog.AddComponent<DogAIStateIdle>();
        ai.m_DogStateDisabled = dog.AddComponent<DogAIStateDisabled>();
        ai.m_DogStateSleepStart = dog.AddComponent<DogAIStateSleepStart>();
        ai.m_DogStateSleeping = dog.AddComponent<DogAIStateSleeping>();
        ai.m_DogStateSleepEnd = dog.AddComponent<DogAIStateSleepEnd>();
        ai.m_DogStateWalkStart = dog.AddComponent<DogAIStateWalkStart>();
        ai.m_DogStateWalking = dog.AddComponent<DogAIStateWalking>();
        ai.m_DogStateWalkEnd = dog.AddComponent<DogAIStateWalkEnd>();
        ai.m_DogStateWalkUpdateTarget = dog.AddComponent<DogAIStateWalkUpdateTarget>();
        ai.m_DogStateTurnOnSpot = dog.AddComponent<DogAIStateTurnOnSpot>();
        return dog;
    }

    /// <summary>
    /// The animation group: the Animation and both state machines on its root; the model's skeleton becomes its
    /// first child (root motion mixes from the first grandchild), the model's mesh node its second.
    /// </summary>
    static GameObject AnimationGroupPrefab()
    {
        GameObject group = SceneBuilder.Prefab("DogAnimationGroup");
        Animation animation = group.AddComponent<Animation>();
        // One-shot body clips hold their last frame (ClampForever) so the states see them reach their end.
        foreach (string pose in new[] { "DOG_STAND_STATIC", "DOG_WALK_STATIC", "DOG_SITTING_STATIC" })
        {
            SceneBuilder.AddClip(animation, pose, 1.0f, WrapMode.Loop);
        }
        foreach (string speech in s_GenericSpeech)
        {
            SceneBuilder.AddClip(animation, speech, 1.5f, WrapMode.Once);
        }

        AnimStateMachine body = group.AddComponent<AnimStateMachine>();
        body.m_StateMachineType = AnimStateMachine.eStateMachineType.Body;
        AnimState idle = State<AnimStateRandom>(body, "Idle", animation, WrapMode.Loop, 3.0f, "idle_01");
        State<AnimStateRandom>(body, "DressingUpIdle", animation, WrapMode.Loop, 3.0f, "dressup_idle_01");
        State<AnimStateNormal>(body, "Walking", animation, WrapMode.Loop, 1.0f, "walk_FAST");
        State<AnimStateNormal>(body, "WalkStart", animation, WrapMode.ClampForever, 1.0f, Numbered("walk_start_", 9));
        State<AnimStateNormal>(body, "WalkUpdateTarget", animation, WrapMode.ClampForever, 1.0f, Numbered("walk_turn_", 9));
        State<AnimStateNormal>(body, "WalkEnd", animation, WrapMode.ClampForever, 1.0f, Numbered("walk_end_", 9));
        State<AnimStateNormal>(body, "WalkEndLong", animation, WrapMode.ClampForever, 1.5f, Numbered("walk_end_long_", 9));
        State<AnimStateNormal>(body, "TurnOnSpot", animation, WrapMode.ClampForever, 1.0f, "turn_on_spot_pos", "turn_on_spot_neg");
        State<AnimStateNormal>(body, "SleepStart", animation, WrapMode.ClampForever, 2.0f, "sleep_start");
        State<AnimStateRandom>(body, "Sleeping", animation, WrapMode.Loop, 3.0f, "sleeping_01");
        State<AnimStateNormal>(body, "SleepEnd", animation, WrapMode.ClampForever, 2.0f, "sleep_end");
        Disabled(body);
        body.m_IdleState = idle;
        body.m_DefaultAnimState = idle;

        AnimStateMachine face = group.AddComponent<AnimStateMachine>();
        face.m_StateMachineType = AnimStateMachine.eStateMachineType.Face;
        AnimState faceIdle = State<AnimStateRandom>(face, "FaceIdle", animation, WrapMode.Loop, 2.0f, "face_idle_01");
        // The face's clip ends are not the AI's business (it reads the body's).
        faceIdle.m_CallbackOnAnimClipAtEnd = false;
        Disabled(face);
        face.m_IdleState = faceIdle;
        face.m_DefaultAnimState = faceIdle;
        return group;
    }

    static string[] Numbered(string prefix, int count)
    {
        string[] names = new string[count];
        for (int i = 0; i < count; i++) names[i] = prefix + i;
        return names;
    }

    /// <summary>A state of the machine playing the clips (added to the Animation) in data order.</summary>
    static T State<T>(AnimStateMachine machine, string name, Animation animation, WrapMode wrapMode, float length, params string[] clips) where T : AnimState
    {
        T state = machine.gameObject.AddComponent<T>();
        state.m_StateName = name;
        foreach (string clip in clips)
        {
            AnimData data = new AnimData();
            data.m_AnimClip = SceneBuilder.AddClip(animation, clip, length, wrapMode);
            state.m_Data.Add(data);
        }
        machine.m_AnimStates.Add(state);
        return state;
    }

    /// <summary>The walk clips' yaw by data index: 0 straight on, 1 to 4 right by 45° a step, 5 to 8 left.</summary>
    static readonly float[] s_WalkAngles = { 0f, 45f, 90f, 135f, 180f, -45f, -90f, -135f, -180f };

    /// <summary>
    /// The root motion of the body clips that move the dog, as baked from the root bone into AnimData's curves.
    /// The ends cover the controller's distances, the walk's last stretch (the walk stops that far short of its
    /// target) — the transition distance, the long end a half step more — and turn the dog to the marker's facing
    /// by the clip's angle. Walk start and the turn mid-walk turn the dog by theirs: what follows them measures
    /// the whole way from where they leave it. The turns on the spot take 22.5° either way (the state fixes the rest).
    /// </summary>
    static void RootMotion(AnimStateMachine body, DogAIController ai)
    {
        foreach (AnimState state in body.m_AnimStates)
        {
            switch (state.m_StateName)
            {
                case "WalkStart": RootMotion(state, s_WalkAngles, 0f); break;
                case "WalkUpdateTarget": RootMotion(state, s_WalkAngles, 0f); break;
                case "WalkEnd": RootMotion(state, s_WalkAngles, ai.m_WalkTransitionDistance); break;
                case "WalkEndLong": RootMotion(state, s_WalkAngles, ai.m_WalkEndLongDistance); break;
                case "TurnOnSpot": RootMotion(state, new[] { 22.5f, -22.5f }, 0f); break;
            }
        }
    }

    /// <summary>
    /// Curves over each clip's length, keyed in steps (piecewise linear): the yaw turning evenly to the clip's angle,
    /// the root going the distance straight on, along -z (DogAIController.ApplyRootMotion flips x and z into the
    /// dog's frame).
    /// </summary>
    static void RootMotion(AnimState state, float[] angles, float distance)
    {
        const int steps = 10;
        for (int i = 0; i < state.m_Data.Count; i++)
        {
            float[][] values = new float[7][];
            for (int c = 0; c < 7; c++) values[c] = new float[steps + 1];
            for (int k = 0; k <= steps; k++)
            {
                float s = (float)k / steps;
                Quaternion yaw = Quaternion.Euler(0f, angles[i] * s, 0f);
                values[2][k] = -distance * s;
                values[3][k] = yaw.x;
                values[4][k] = yaw.y;
                values[5][k] = yaw.z;
                values[6][k] = yaw.w;
            }
            AnimData data = state.m_Data[i];
            float length = data.m_AnimClip.length;
            data.m_RootMotionPositionX = Curve(values[0], length);
            data.m_RootMotionPositionY = Curve(values[1], length);
            data.m_RootMotionPositionZ = Curve(values[2], length);
            data.m_RootMotionRotationX = Curve(values[3], length);
            data.m_RootMotionRotationY = Curve(values[4], length);
            data.m_RootMotionRotationZ = Curve(values[5], length);
            data.m_RootMotionRotationW = Curve(values[6], length);
            data.m_UsesRootMotion = true;
            data.m_RootMotionCurvesReady = true;
        }
    }

    static AnimationCurve Curve(float[] values, float length)
    {
        int steps = values.Length - 1;
        float dt = length / steps;
        Keyframe[] keys = new Keyframe[values.Length];
        for (int k = 0; k <= steps; k++)
        {
            float slopeIn = k > 0 ? (values[k] - values[k - 1]) / dt : 0f;
            float slopeOut = k < steps ? (values[k + 1] - values[k]) / dt : 0f;
            keys[k] = new Keyframe(k * dt, values[k], slopeIn, slopeOut);
        }
        return new AnimationCurve(keys);
    }

    static void Disabled(AnimStateMachine machine)
    {
        AnimStateDisabled state = machine.gameObject.AddComponent<AnimStateDisabled>();
        state.m_StateName = "Disabled";
        state.m_CallbackOnAnimClipAtEnd = false;
        machine.m_AnimStates.Add(state);
    }

    /// <summary>
    /// A model prefab as DogDefinition takes it apart: its first child holds the parts moved into the animation
    /// group, the skeleton then the mesh node (the second child, where the ear fix looks), holding the body (in
    /// Whole on the low-res model, the node its ear fix swaps), Head (its meshes) and Outfits (one skinned mesh
    /// per outfit slot, named as the slot).
    /// </summary>
    static GameObject ModelPrefab(string name, bool lowRes)
    {
        GameObject model = SceneBuilder.Prefab(name);
        Transform parts = SceneBuilder.Obj(name + "_Model", model.transform).transform;
        foreach (string bone in s_Bones)
        {
            SceneBuilder.Chain(parts, bone);
        }
        Transform meshes = SceneBuilder.Obj("Meshes", parts).transform;
        // The body comes first: DogDefinition takes the first skinned mesh for the dog's bounds.
        Transform whole = lowRes ? SceneBuilder.Obj("Whole", meshes).transform : meshes;
        SkinnedMesh(whole, "Body").localBounds = new Bounds(new Vector3(0f, 4f, 0f), new Vector3(6f, 8f, 12f));
        Transform head = SceneBuilder.Obj("Head", meshes).transform;
        foreach (string mesh in s_HeadMeshes)
        {
            SkinnedMesh(head, mesh);
        }
        Transform outfits = SceneBuilder.Obj("Outfits", meshes).transform;
        foreach (string slot in new[] { "Glasses", "Collar", "Hat", "Jacket" })
        {
            SkinnedMesh(outfits, slot);
        }
        return model;
    }

    /// <summary>
    /// An ear-fix model prefab (DogDefinition.EnableEarFix): below its root, a blank mesh for each of the meshes it
    /// stands in for, in their order, named as they are with "_EarFix".
    /// </summary>
    static GameObject EarFixPrefab(string name, params string[] meshes)
    {
        GameObject fix = SceneBuilder.Prefab(name);
        foreach (string mesh in meshes)
        {
            SkinnedMesh(fix.transform, mesh + "_EarFix");
        }
        return fix;
    }

    static SkinnedMeshRenderer SkinnedMesh(Transform parent, string name)
    {
        SkinnedMeshRenderer renderer = SceneBuilder.Obj(name, parent).AddComponent<SkinnedMeshRenderer>();
        renderer.sharedMesh = new Mesh { name = name };
        return renderer;
    }
}
