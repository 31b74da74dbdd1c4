/*
 * Builds a dog's visible model at runtime and dresses it in shop items per clothing category.
 * OnEnable runs CreateInstance once: it moves the parts of a loaded model prefab under an
 * instantiated animation group, finds the outfit slot renderers by mesh name and applies any
 * inspector-preset outfits. Start takes the main client and Load re-applies saved items through
 * the ShopItemInfo overload of SetOutfit. That overload resolves a breed-specific resource and
 * hands it to the GameObject overload, which swaps mesh and material on the slot renderer.
 * m_EquipedItems is the shared per-slot state behind saving, closet equip marks and the Husky ear
 * fix.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

//=========================================================================================================
public class DogDefinition : SerializableObject {
    //=========================================================================================================

    public string m_ModelPrefabName  = "fill";
    public string m_LowResModelPrefabName = "fill";
    public string m_EarFixHeadModelPrefabName = string.Empty;
    public string m_EarFixLODModelPrefabName = string.Empty;
    public GameObject m_AnimationGroupPrefab  = null;

    public string m_OutfitNodeName = "Outfits";
    [HideInInspector] public GameObject m_GlassesPrefab  = null;
    [HideInInspector] public GameObject m_CollarPrefab = null;
    [HideInInspector] public GameObject m_HatPrefab = null;
    [HideInInspector] public GameObject m_JacketPrefab = null;
    [HideInInspector] public GameObject m_CostumePrefab = null;

    private GameObject m_ModelInstance = null;
    private GameObject m_AnimationGroupInstance = null;

    /// <summary>
    /// One entry per slot, indexed by CategoryTypeToSlotIndex (0 to 4); null means the slot is
    /// empty.
    /// </summary>
    private ShopItem.ShopItemInfo[] m_EquipedItems = new ShopItem.ShopItemInfo[ShopMain.NumCategories];
    
    private SkinnedMeshRenderer m_GlassesRenderer = null;
    private SkinnedMeshRenderer m_CollarRenderer = null;
    private SkinnedMeshRenderer m_HatRenderer = null;
    private SkinnedMeshRenderer m_JacketRenderer = null;
    private SkinnedMeshRenderer m_CostumeRenderer = null;

    private bool m_HasBeenInstanced = false;

    private Client m_Client = null;

    private bool m_EarFixEnabled = false;

    private SkinnedMeshRenderer m_DogBoundsRenderer = null;
    private Bounds m_DogBounds = new Bounds();

    private bool m_UseLowResModels = false;

    /// <summary>
    /// Callers index m_EquipedItems with this result without checking it, so only these five
    /// categories may be passed; any other category gives -1.
    /// </summary>
    private int CategoryTypeToSlotIndex(ShopMain.ECategories category)
    {
        switch (category)
        {
            case ShopMain.ECategories.Collars: return 0;
            case ShopMain.ECategories.Costumes: return 1;
            case ShopMain.ECategories.Glasses: return 2;
            case ShopMain.ECategories.Hats: return 3;
            case ShopMain.ECategories.Jackets: return 4;
        }
        return -1;
    }

    /// <summary>
    /// Inverse of CategoryTypeToSlotIndex, used to build PlayerPrefs keys; for example, slot 3
    /// gives Hats and the key "ClientEquiped_Hats".
    /// </summary>
    private ShopMain.ECategories SlotIndexToCategoryType(int idx)
    {
        switch (idx)
        {
            case 0: return ShopMain.ECategories.Collars;
            case 1: return ShopMain.ECategories.Costumes;
            case 2: return ShopMain.ECategories.Glasses;
            case 3: return ShopMain.ECategories.Hats;
            case 4: return ShopMain.ECategories.Jackets;
        }
        return ShopMain.ECategories.None;
    }

    /// <summary>
    /// Deletes the saved keys and empties the slots but leaves the renderers alone; ClearOutfit
    /// removes the meshes before calling this.
    /// </summary>
    public override void RevertSave()
    {
        for (int i = 0; i < m_EquipedItems.Length; ++i)
        {
            string key = "ClientEquiped_" + SlotIndexToCategoryType(i).ToString();
            PlayerPrefs.DeleteKey(key);
            m_EquipedItems[i] = null;
        }
    }

    public override void Save()
    {
        for (int i = 0; i < m_EquipedItems.Length; ++i)
        {
            string key = "ClientEquiped_" + SlotIndexToCategoryType(i).ToString();
            // Empty slots are stored as the literal text "null", which Load treats the same as a
            // missing key.
            string val = m_EquipedItems[i] != null ? m_EquipedItems[i].UID : "null";
            PlayerPrefs.SetString(key, val);
        }
    }

    /// <summary>
    /// Needs m_Client set, so it runs after Start assigns it. bSave is false so that re-applying
    /// saved items does not rewrite the keys being read.
    /// </summary>
    public override void Load()
    {
        for (int i = 0; i < m_EquipedItems.Length; ++i)
        {
            string key = "ClientEquiped_" + SlotIndexToCategoryType(i).ToString();
            string val = PlayerPrefs.GetString(key, "null");
            if (val != "null")
            {
                m_EquipedItems[i] = ShopMain.GetItemInfo(val);
                SetOutfit(m_EquipedItems[i], m_Client.Definition, false);
            }
        }
    }

    void OnEnable()
    {
        // A dog whose hierarchy already has children counts as built, so re-enabling it never
        // builds a second model.
        if (!HasBeenInstantiated())
        {
            CreateInstance();
        }
        // The AI controller is initialised only after the model exists, because CreateInstance may
        // have just built it.
        DogAIController aiController = GetComponentInChildren<DogAIController>();
        if (aiController)
        {
            aiController.InitController();
        }
    }


    void Start() {
        m_Client = ClientManager.MainClient;
        Load();
    }

    bool HasBeenInstantiated() {
        if (m_HasBeenInstanced) {
            return true;
        }

        // Caches the result so later calls skip the child check.
        if (transform.childCount > 0) {
            m_HasBeenInstanced = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns live renderer bounds once the model is built; before that it returns the last cached
    /// value, which starts as an empty Bounds.
    /// </summary>
    public Bounds GetDogBounds()
    {
        if (m_AnimationGroupInstance != null && m_DogBoundsRenderer != null)
        {
                m_DogBounds = m_DogBoundsRenderer.bounds;
        }

        return m_DogBounds;
    }

    private void CreateInstance()
    {
        m_AnimationGroupInstance = Instantiate( m_AnimationGroupPrefab, transform.position, transform.rotation ) as GameObject;

        // The low-res choice is fixed here, and later SetOutfit and EnableEarFix calls follow it.
        m_UseLowResModels = DetailAdjuster.Instance.CurrentDetailSetting != null && DetailAdjuster.Instance.CurrentDetailSetting.m_UseLowResDogModel;

        UnityEngine.Object modelPrefab = Resources.Load( m_UseLowResModels ? m_LowResModelPrefabName : m_ModelPrefabName, typeof( GameObject ) );

        if ( modelPrefab != null)
        {
            m_ModelInstance = Instantiate( modelPrefab, transform.position, transform.rotation ) as GameObject;
            //Transfer the visual parts of the model into the animation group
            Transform parentNode = m_ModelInstance.transform.GetChild( 0 );
            // Reparenting child 0 removes it from parentNode, so childCount falls by one each pass
            // until the node is empty.
            while (parentNode.childCount > 0)
            {
                parentNode.GetChild(0).parent = m_AnimationGroupInstance.transform;
            }

            // Copies the pose of the model's first child so the moved parts keep their rotation
            // and scale.
            m_AnimationGroupInstance.transform.rotation = parentNode.rotation;
            m_AnimationGroupInstance.transform.localScale = parentNode.localScale;

            //Destory the old shell we brought the model prefab instance in
            Destroy( m_ModelInstance );
        }

        // The animation group's child 1 is expected to hold the outfit node; the alternate
        // spelling is tried if the configured name is not found.
        Transform outfitsTransform = m_AnimationGroupInstance.transform.GetChild( 1 ).Find( m_OutfitNodeName );

        if ( outfitsTransform == null )
        {
            outfitsTransform = m_AnimationGroupInstance.transform.GetChild( 1 ).Find( "OutFits" );
        }

        if( outfitsTransform)
        {
            SkinnedMeshRenderer[] clothes = outfitsTransform.GetComponentsInChildren<SkinnedMeshRenderer>();
            for ( int i=0,count=clothes.Length; i<count; ++i )
            {
                SkinnedMeshRenderer item = clothes[i];
                // Slot renderers are recognised by their mesh name. A slot whose mesh is absent
                // keeps a null renderer, and SetOutfit then returns false for that category.
                switch( item.sharedMesh.name )
                {
                    case "Glasses":
                    {
                        m_GlassesRenderer = item;
                    } break;
                    case "Collar":
                    {
                        m_CollarRenderer = item;
                    } break;
                    case "Hat":
                    {
                        m_HatRenderer = item;
                    } break;
                    // Jacket and costume share one renderer, so a costume and a jacket cannot be
                    // shown together.
                    case "Jacket":
                    {
                        m_JacketRenderer = item;
                        m_CostumeRenderer = item;
                    } break;
                    default:
                    {
                        //ignore other meshes;
                    } break;
                }
            }
        }
        else
        {
            Debug.LogWarning( "Could not find 'Outfits' transform in the dog model, so couldn't apply costumes :(" );
        }

        // A preset costume takes precedence and skips the other presets. These calls go through
        // the GameObject overload, which never records an item in m_EquipedItems, so presets are
        // not saved.
        if (!ClientManager.instance.m_DisableOutfitsOnCreation)
        {
            if (m_CostumePrefab)
            {
                SetOutfit(m_CostumePrefab, ShopMain.ECategories.Costumes, false);
            }
            else
            {
                if (m_GlassesPrefab)
                {
                    SetOutfit(m_GlassesPrefab, ShopMain.ECategories.Glasses, false);
                }

                if (m_CollarPrefab)
                {
                    SetOutfit(m_CollarPrefab, ShopMain.ECategories.Collars, false);
                }

                if (m_HatPrefab)
                {
                    SetOutfit(m_HatPrefab, ShopMain.ECategories.Hats, false);
                }

                if (m_JacketPrefab)
                {
                    SetOutfit(m_JacketPrefab, ShopMain.ECategories.Jackets, false);
                }
            }
        }

        // Parented only after setup, and GetDogBounds uses the first skinned renderer found under
        // the group.
        m_AnimationGroupInstance.transform.parent = transform;

        m_DogBoundsRenderer = m_AnimationGroupInstance.GetComponentInChildren<SkinnedMeshRenderer>();

        m_HasBeenInstanced = true;
    }



    public void EnableEarFix( bool inEnable )
    {
        // Returns when the state already matches. A failed swap leaves m_EarFixEnabled unchanged,
        // so a later call tries again.
        if (inEnable == m_EarFixEnabled)
        {
            return;
        }

        bool succeeded = true;

        //swap out the head mesh for an ear fix mesh, if it exists
        if (!m_UseLowResModels)
        {
            // The high-res model keeps its head meshes under a "Head" node; the low-res branch
            // below uses "Whole" instead.
            Transform headModelTransform = m_AnimationGroupInstance.transform.GetChild(1).Find("Head");
            Transform faceFixTransform = null;
            if (inEnable)
            {
                if (string.IsNullOrEmpty(m_EarFixHeadModelPrefabName))
                {
                    Debug.LogWarning("Tried to enable ear fix model, but m_EarFixHeadModelPrefabName was empty!");
                    return;
                }

                // The ear-fix prefab's own children are the replacement parts, matched to the live
                // head children by index.
                GameObject faceFixPrefab = Resources.Load(m_EarFixHeadModelPrefabName, typeof(GameObject)) as GameObject;

                faceFixTransform = faceFixPrefab.transform;
            }
            else
            {
                if (string.IsNullOrEmpty(m_ModelPrefabName))
                {
                    Debug.LogWarning("Tried to enable ear fix model, but m_ModelPrefabName was empty!");
                    return;
                }

                GameObject modelPrefab = Resources.Load(m_ModelPrefabName, typeof(GameObject)) as GameObject;

                // Follows the same path CreateInstance used (the first child, then child 1) to
                // reach the original head meshes and restore them.
                faceFixTransform = modelPrefab.transform.GetChild(0).GetChild(1).Find("Head");
            }

            // Meshes pair up by child index, so both hierarchies must have the same count and
            // order. A missing renderer on either side marks failure, but pairs swapped earlier in
            // the loop stay swapped.
            if (headModelTransform != null && faceFixTransform != null && headModelTransform.childCount == faceFixTransform.childCount)
            {
                for (int i = 0; i < headModelTransform.childCount; ++i)
                {
                    SkinnedMeshRenderer childBodyPart = headModelTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    SkinnedMeshRenderer childBodyPartFix = faceFixTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    if (childBodyPart != null && childBodyPartFix != null)
                    {
                        childBodyPart.sharedMesh = childBodyPartFix.sharedMesh;
                    }
                    else
                    {
                        succeeded = false;
                    }
                }
            }
            else
            {
                succeeded = false;
            }

            // Frees the prefab that was loaded only for its meshes.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            // Do the same thing for low res!
            Transform headModelTransform = m_AnimationGroupInstance.transform.GetChild(1).Find("Whole");
            Transform faceFixTransform = null;
            if (inEnable)
            {
                if (string.IsNullOrEmpty(m_EarFixLODModelPrefabName))
                {
                    Debug.LogWarning("Tried to enable ear fix model, but m_EarFixLODModelPrefabName was empty!");
                    return;
                }

                GameObject faceFixPrefab = Resources.Load(m_EarFixLODModelPrefabName, typeof(GameObject)) as GameObject;

                faceFixTransform = faceFixPrefab.transform;
            }
            else
            {
                if (string.IsNullOrEmpty(m_LowResModelPrefabName))
                {
                    Debug.LogWarning("Tried to enable ear fix model, but m_LowResModelPrefabName was empty!");
                    return;
                }

                GameObject modelPrefab = Resources.Load(m_LowResModelPrefabName, typeof(GameObject)) as GameObject;

                // Restores from the low-res model prefab, through the same path as the high-res
                // branch.
                faceFixTransform = modelPrefab.transform.GetChild(0).GetChild(1).Find("Whole");
            }

            if (headModelTransform != null && faceFixTransform != null && headModelTransform.childCount == faceFixTransform.childCount)
            {
                for (int i = 0; i < headModelTransform.childCount; ++i)
                {
                    SkinnedMeshRenderer childBodyPart = headModelTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    SkinnedMeshRenderer childBodyPartFix = faceFixTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    if (childBodyPart != null && childBodyPartFix != null)
                    {
                        childBodyPart.sharedMesh = childBodyPartFix.sharedMesh;
                    }
                    else
                    {
                        succeeded = false;
                    }
                }
            }
            else
            {
                succeeded = false;
            }

        }

        if (succeeded)
        {
            m_EarFixEnabled = inEnable;
        }
    }

    public void ShowClothes()
    {
        m_GlassesRenderer.enabled = true;
        m_CollarRenderer.enabled = true;
        m_HatRenderer.enabled = true;
        m_JacketRenderer.enabled = true;
        m_CostumeRenderer.enabled = true;

        // Re-enabling clothes recomputes the Husky ear fix from the equipped items; HideClothes
        // below simply turns it off.
        if (m_Client != null && m_Client.Definition.m_Type == ClientGenerator.EClientType.Husky )
        {
            UpdateEarFix();
        }
    }

    public void HideClothes()
    {
        m_GlassesRenderer.enabled = false;
        m_CollarRenderer.enabled = false;
        m_HatRenderer.enabled = false;
        m_JacketRenderer.enabled = false;
        m_CostumeRenderer.enabled = false;

        if (m_Client != null && m_Client.Definition.m_Type == ClientGenerator.EClientType.Husky )
        {
            EnableEarFix( false );
        }
    }

    public bool SetOutfit( ShopItem.ShopItemInfo itemInfo, ClientGenerator.C_ClientDef clientDef, bool bSave = true, bool bPlayVO = false )
    {
        // Builds a breed-specific path: UID "Hat01" on a Husky gives "Hat01_Husky", and other
        // breeds not listed get "Hat01_Default". itemInfo must not be null.
        string resourcesPath = itemInfo.UID;
        switch( clientDef.m_Type )
        {
            case ClientGenerator.EClientType.Collie:
            {
                resourcesPath += "_Collie";
            } break;
            case ClientGenerator.EClientType.Dalmatian:
            {
                resourcesPath += "_Dalmatian";
            } break;
            case ClientGenerator.EClientType.Husky:
            {
                resourcesPath += "_Husky";
            } break;
            case ClientGenerator.EClientType.Labrador:
            {
                resourcesPath += "_Labrador";
            } break;
            default:
            {
                resourcesPath += "_Default";
            } break;
        }


        GameObject inOutfit = Resources.Load( resourcesPath, typeof( GameObject ) ) as GameObject;
        if ( inOutfit == null )
        {
            // try the default version
            inOutfit = Resources.Load( itemInfo.UID+"_Default", typeof( GameObject ) ) as GameObject;
        }
        // Neither the breed-specific nor the default resource exists, so nothing has changed.
        if ( inOutfit == null )
        {
            return false;
        }

        // The slot and closet marks change only after the visual swap succeeds. The GameObject
        // overload has already unequipped the old item's closet entries, and doing it again here
        // is harmless.
        if ( SetOutfit(inOutfit, itemInfo.m_Type, bPlayVO ) ) {
            // Read after the visual swap, because for a costume that call may have cleared other
            // slots and the costume slot itself.
            int categoryIndex = CategoryTypeToSlotIndex( itemInfo.m_Type );
            //Unequip old item
            ShopItem.ShopItemInfo oldEquipedItem = m_EquipedItems[ categoryIndex ];
            if (oldEquipedItem != null)
            {
                foreach( DragPanelItem node in oldEquipedItem.LinkedComponents)
                {
                    if (node is ClosetItem)
                    {
                        ( node as ClosetItem ).Unequip( );
                    }
                }
            }

            //Equip new item
            m_EquipedItems[ categoryIndex ] = itemInfo;
            if (m_EquipedItems[ categoryIndex ] != null)
            {
                foreach ( DragPanelItem node in m_EquipedItems[ categoryIndex ].LinkedComponents)
                {
                    if (node is ClosetItem)
                    {
                        ( node as ClosetItem ).SetEquip( true );
                    }
                }
            }

            // Recomputed after the slot update, so the new item's m_RequiresEarFix is taken into
            // account.
            UpdateEarFix();
            if ( bSave )
            {
                Save();
            }

            return true;
        }else
        {
            return false;
        }

    }

    public void UpdateEarFix()
    {
        if (m_Client != null && m_Client.Definition.m_Type == ClientGenerator.EClientType.Husky)
        {
            // True as soon as any equipped item needs the fix; the loop stops at the first one.
            bool needsEarFix = false;

            foreach (ShopItem.ShopItemInfo item in m_EquipedItems)
            {
                if (item != null)
                {
                    if (item.m_RequiresEarFix)
                    {
                        needsEarFix = true;
                        break;
                    }
                }
            }

            EnableEarFix(needsEarFix);
        }
    }

    public void ClearOutfit( )
    {
        // On an empty slot each call returns early and changes nothing. On a filled slot it clears
        // the mesh and sets the slot to null.
        SetOutfit( null, ShopMain.ECategories.Collars, false );
        SetOutfit( null, ShopMain.ECategories.Costumes, false );
        SetOutfit( null, ShopMain.ECategories.Glasses, false );
        SetOutfit( null, ShopMain.ECategories.Hats, false );
        SetOutfit( null, ShopMain.ECategories.Jackets, false );
        // Every slot is now empty, so this turns the Husky ear fix off.
        UpdateEarFix();
        // Deletes the saved keys too, so a later Load restores nothing.
        RevertSave();
    }

    public bool SetOutfit( GameObject inOutfit, ShopMain.ECategories inType, bool bPlayVO = true )
    {
        GameObject clothesNodeInstance = null;
        Mesh meshData = null;
        Material material = null;

        // Passing a null inOutfit removes the item in that category.
        int categoryIndex = CategoryTypeToSlotIndex( inType );

        ShopItem.ShopItemInfo oldEquipedItem = m_EquipedItems[categoryIndex];

        // Nothing to remove and nothing to add.
        if (oldEquipedItem == null && inOutfit == null)
        {
            return false;
        }

        if ( oldEquipedItem != null )
        {
            foreach( DragPanelItem node in oldEquipedItem.LinkedComponents)
            {
                if (node is ClosetItem)
                {
                    ( node as ClosetItem ).Unequip( );
                }
            }
        }

        // The outfit prefab carries the full-res variant as child 0 and an optional low-res
        // variant as child 1. The chosen child is instantiated only to read its mesh and material.
        if ( inOutfit != null )
        {
            if ( m_UseLowResModels && inOutfit.transform.childCount > 1)
            {
                //if we're using the low-res model for children, and low-res model is available
                clothesNodeInstance = Instantiate( inOutfit.transform.GetChild( 1 ).gameObject, transform.position, transform.rotation ) as GameObject;
            }
            else
            {
                //we either don't want low-res, or there is no low-res mesh available
                clothesNodeInstance = Instantiate( inOutfit.transform.GetChild( 0 ).gameObject, transform.position, transform.rotation ) as GameObject;
            }

            //resources are already stored on a per client basis so no need for clientDef to return themselves
            meshData = clothesNodeInstance.GetComponent<SkinnedMeshRenderer>().sharedMesh;
            // Stays null when removing, so the slot renderer is cleared.
            material = clothesNodeInstance.GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        }

        // Each single-item category first removes any costume, because the costume shares the
        // jacket renderer and the two are not worn together.
        switch ( inType )
        {
            case ShopMain.ECategories.Glasses:
            {
                RemoveCostume();
                if ( m_GlassesRenderer )
                {
                    //Apply changes to the dog's skinned mesh
                    m_GlassesRenderer.sharedMesh = meshData;
                    m_GlassesRenderer.sharedMaterial = material;

                    if ( inOutfit && bPlayVO)
                    {
                        VOEventManager.PlayEvent("DressupGlasses");
                    }
                }
                else
                {
                    // The slot renderer was not found at build time, so the temporary copy is
                    // discarded and the call reports failure.
                    Destroy( clothesNodeInstance );
                    return false;
                }
            }
            break;
            case ShopMain.ECategories.Collars:
            {
                RemoveCostume();
                if ( m_CollarRenderer )
                {
                    //Apply changes to the dog's skinned mesh
                    m_CollarRenderer.sharedMesh = meshData;
                    m_CollarRenderer.sharedMaterial = material;

                    if ( inOutfit && bPlayVO)
                    {
                        VOEventManager.PlayEvent("DressupCollar");
                    }
                }
                else
                {
                    Destroy( clothesNodeInstance );
                    return false;
                }
            }
            break;
            case ShopMain.ECategories.Hats:
            {
                RemoveCostume();
                if ( m_HatRenderer )
                {
                    //Apply changes to the dog's skinned mesh
                    m_HatRenderer.sharedMesh = meshData;
                    m_HatRenderer.sharedMaterial = material;
                 
                    if ( inOutfit && bPlayVO)
                    {
                        VOEventManager.PlayEvent("DressupHat");
                    }
                }
                else
                {
                    Destroy( clothesNodeInstance );
                    return false;
                }
            }
            break;
            case ShopMain.ECategories.Jackets:
            {
                RemoveCostume();
                if ( m_JacketRenderer )
                 {
                    //Apply changes to the dog's skinned mesh
                    m_JacketRenderer.sharedMesh = meshData;
                    m_JacketRenderer.sharedMaterial = material;

                    if ( inOutfit && bPlayVO)
                    {
                        VOEventManager.PlayEvent("DressupJacket");
                    }
                }
                else
                {
                    Destroy( clothesNodeInstance );
                    return false;
                }
            }
            break;
            case ShopMain.ECategories.Costumes:
            {
                //currently we don't support other categories at the same time as costumes
                SetOutfit( null, ShopMain.ECategories.Glasses, false );
                // Each clear of a filled slot also calls RemoveCostume. The new costume mesh is
                // assigned afterwards, so it is not wiped.
                SetOutfit( null, ShopMain.ECategories.Collars, false );
                SetOutfit( null, ShopMain.ECategories.Hats, false );
                SetOutfit( null, ShopMain.ECategories.Jackets, false );

                // This is the jacket renderer as well, so the costume replaces any jacket mesh.
                m_CostumeRenderer.sharedMesh = meshData;
                m_CostumeRenderer.sharedMaterial = material;

                // Voice lines play only when an item is added and bPlayVO is set.
                if ( inOutfit && bPlayVO)
                {
                    VOEventManager.PlayEvent("DressupCostume");
                }
            }
            break;
        }

        // When adding, the slot is left for the ShopItemInfo overload to fill; when removing, it
        // is cleared here.
        if ( inOutfit != null )
        {
            //remove temp equip objects
            Destroy( clothesNodeInstance );
            Resources.UnloadUnusedAssets();
        }else
        {
            m_EquipedItems[ categoryIndex ] = null;
        }

        return true;
    }

    void RemoveCostume()
    {
        // Does anything only when a costume is recorded in its slot; clearing that renderer also
        // blanks the jacket mesh.
        int categoryIndex = CategoryTypeToSlotIndex( ShopMain.ECategories.Costumes );

        if ( m_EquipedItems[ categoryIndex ] != null )
        {
            m_CostumeRenderer.sharedMesh = null;
            m_CostumeRenderer.sharedMaterial = null;
            foreach( DragPanelItem node in m_EquipedItems[ categoryIndex ].LinkedComponents)
            {
                if (node is ClosetItem)
                {
                    ( node as ClosetItem ).Unequip( );
                }
            }

            m_EquipedItems[ categoryIndex ] = null;
        }
    }

    public void CleanUp()
    {
        // ClearOutfit also deletes the saved outfit, so a dog that is cleaned up comes back
        // undressed on its next Load.
        ClearOutfit();
    }
};
