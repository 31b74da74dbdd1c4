/*
 * Loads item definitions from a JSON asset into a dictionary keyed by UID, then fills an NGUI grid
 * inside a draggable panel with one prefab instance per entry. A manager can instead point at
 * another through m_ContentBasedOn, in which case it reads and writes that manager's dictionary
 * and loads nothing itself. Awake runs Load and then GenerateItems once. Save, RevertSave and
 * RefreshContent are forwarded to every item info or its linked display components. The item and
 * info types are chosen from the prefab's name.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class DragPanelContentManager : SerializableObject
{
    public UIGrid m_Grid = null;
    public UIDraggablePanel m_DragPannel = null;

    public Object ItemPrefab = null;

    public TextAsset m_ContentJSONFile = null;

    public DragPanelContentManager m_ContentBasedOn = null;

    /// <summary>
    /// Picks the item component type from the prefab name: a name containing Closet wins over Shop.
    /// Any other name, or no prefab, gives null, which makes Load stop early.
    /// </summary>
    public System.Type GetItemClassType()
    {
        if (ItemPrefab != null)
        {
            //HORRIBLE HACK
            if (ItemPrefab.name.Contains("Closet"))
            {
                return typeof(ClosetItem);
            }

            if (ItemPrefab.name.Contains("Shop"))
            {
                return typeof(ShopItem);
            }
        }

        return null;
    }

    /// <summary>
    /// Own storage, used only when m_ContentBasedOn is null.
    /// </summary>
    private Dictionary<string, DragPanelItemInfo> m_ItemsInfo = null;
    /// <summary>
    /// Follows m_ContentBasedOn to the manager that owns the dictionary; two managers pointing at
    /// each other are reported and yield null.
    /// </summary>
    public Dictionary<string, DragPanelItemInfo> ItemsInfo
    {
        get 
        { 
            if(m_ContentBasedOn != null)
            {
                if (m_ContentBasedOn.m_ContentBasedOn == this)
                {
                    Debug.LogError("LINK ERROR: DragPanelContentManagers linked to each other.");
                    Debug.DebugBreak();
                    return null;
                }            
            }

            return m_ContentBasedOn != null ? m_ContentBasedOn.ItemsInfo : m_ItemsInfo;
        }
        // Mirrors the getter: writes to the owning manager, or to m_ItemsInfo when there is no
        // link; a two-way link drops the value.
        set
        {
            if (m_ContentBasedOn != null)
            {
                if (m_ContentBasedOn.m_ContentBasedOn == this)
                {
                    Debug.LogError("LINK ERROR: DragPanelContentManagers linked to each other.");
                    Debug.DebugBreak();
                    return;
                }
            }

            if (m_ContentBasedOn != null)
            {
                m_ContentBasedOn.ItemsInfo = value;
            }
            else
            {
                m_ItemsInfo = value;
            }
        }
    }

    /// <summary>
    /// Set after the first setup so a second Awake call, such as one made by GenerateItems on a
    /// linked manager, does nothing.
    /// </summary>
    private bool m_bAwoken = false;
    void Awake()
    {
        if (!m_bAwoken)
        {
            Load();
            GenerateItems();
            m_bAwoken = true;
        }
    }

    /// <summary>
    /// When true, GenerateItems deletes the grid's existing children before creating new ones.
    /// </summary>
    public bool m_RemoveCurrentItems = true;

    /// <summary>
    /// Calls Refresh on each display component registered with each item info; does nothing when
    /// there is no dictionary.
    /// </summary>
    public void RefreshContent()   
    {
        if (ItemsInfo == null)
            return;

        foreach (KeyValuePair<string, DragPanelItemInfo> entry in ItemsInfo)
        {
            foreach (DragPanelItem comp in entry.Value.LinkedComponents)
            {
                comp.Refresh();
            }
        }
    }

    /// <summary>
    /// Re-lays out the grid and resets the panel scroll; m_Grid must be set whenever m_DragPannel
    /// is.
    /// </summary>
    public void RefreshDragPannel()
    {
        if (m_DragPannel != null)
        {
            m_Grid.Reposition();
            m_DragPannel.ResetPosition();
        }
    }

    /// <summary>
    /// Reverts each non-null item info; Save below walks the same entries and calls Save instead.
    /// </summary>
    public override void RevertSave()
    {
        if (ItemsInfo != null)
        {
            foreach (KeyValuePair<string, DragPanelItemInfo> entry in ItemsInfo)
            {
                if (entry.Value != null)
                {
                    entry.Value.Revert();
                }
            }
        }
    }

    public override void Save()
    {
        if (ItemsInfo != null)
        {
            foreach (KeyValuePair<string, DragPanelItemInfo> entry in ItemsInfo)
            {
                if (entry.Value != null)
                {
                    entry.Value.Save();
                }
            }
        }
    }

    public override void Load()
    {
        // Linked managers skip loading because their dictionary belongs to the manager they point
        // at.
        if (m_ContentBasedOn != null)
        {
            return;
        }

        if (m_ContentJSONFile == null)
        {
            Debug.LogWarning("Shop Content Manager has no JSON file to load");
            return;
        }

        // An existing dictionary is kept and merged into, so repeated loads update entries instead
        // of rebuilding them.
        if (m_ItemsInfo == null)
        {
            m_ItemsInfo = new Dictionary<string, DragPanelItemInfo>();
        }

        JSONNode doc = JSON.Parse(m_ContentJSONFile.text);
        JSONArray itemsArray = null;

        System.Type itemClassType = GetItemClassType();
        if (itemClassType == null)
        {
            return;
        }

        // Reads the static InfoType field on the item class to learn which info type to create, so
        // the item class must declare that field.
        System.Type itemInfoClassType = (System.Type)itemClassType.GetField("InfoType").GetValue(null);

        //Load stuffs here:
        if (doc != null)
        {
            if ((itemsArray = doc["Items"].AsArray) != null)
            {
                // Copy of the current entries; each UID seen in the JSON is removed from it,
                // leaving only entries missing from the file. E.g. existing {a, b} and JSON items
                // a and c: a is re-initialised, c is added, b is removed.
                Dictionary<string, DragPanelItemInfo> unprocessedItems = new Dictionary<string, DragPanelItemInfo>(ItemsInfo);
                DragPanelItemInfo itemInfo = null;
                foreach (JSONNode item in itemsArray)
                {
                    // Existing entries are re-initialised in place, so the same info object and
                    // its LinkedComponents list carry over.
                    if (ItemsInfo.ContainsKey(item["UID"].Value))
                    {
                        itemInfo = ItemsInfo[item["UID"].Value];
                        itemInfo.Init(item);
                    }
                    else //create new item
                    {
                        // New info object of the InfoType class, added under the UID that Init
                        // assigns to it.
                        itemInfo = (DragPanelItemInfo)LucidStaticUtils.GetNewObject(itemInfoClassType);
                        itemInfo.Init(item);
                        ItemsInfo.Add(itemInfo.UID, itemInfo);
                    }
                    unprocessedItems.Remove(itemInfo.UID);
                }

                // Removal happens after the loop because ItemsInfo cannot change while it is being
                // enumerated.
                foreach (KeyValuePair<string, DragPanelItemInfo> entry in unprocessedItems)
                {
                    ItemsInfo.Remove(entry.Key);
                }
            }
        }
    }

    private void GenerateItems()
    {
        // A linked source manager is set up first, since ItemsInfo reads through to its
        // dictionary.
        if (m_ContentBasedOn != null && !m_ContentBasedOn.m_bAwoken)
        {
            m_ContentBasedOn.Awake();
        }

        // Without a grid and a panel there is nowhere to place items, and this is not treated as
        // an error.
        if (m_Grid == null || m_DragPannel == null)
            return;

        if (ItemsInfo == null )
        {
            Debug.LogError("ItemsInfo is null in " + gameObject.name + " - failed to generate items in DragPanelContentManager");
            return;
        }

        if (m_RemoveCurrentItems)
        {
            LucidStaticUtils.RemoveChildren(m_Grid.gameObject, false);
        }
        {
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            Vector3 scale = Vector3.one;

            GameObject clone = null;
            DragPanelItem item = null;
            UIDragPanelContents contents = null;
            foreach (KeyValuePair<string, DragPanelItemInfo> entry in ItemsInfo)
            {
                // One prefab instance per dictionary entry, in the dictionary's enumeration order;
                // Reposition afterwards lays them out.
                clone = Object.Instantiate(ItemPrefab) as GameObject;
                if (clone != null)
                {
                    // DontSave keeps these generated objects out of saved scenes.
                    clone.hideFlags = HideFlags.DontSave;
                    clone.name = entry.Value.GenerateName();

                    // Setting parent keeps world values and so changes local ones, so the prefab's
                    // local values are saved here and restored after.
                    pos = clone.transform.localPosition;
                    rot = clone.transform.localRotation;
                    scale = clone.transform.localScale;

                    clone.transform.parent = m_Grid.gameObject.transform;

                    //setup pos,rot,scale, and parent before NGUI gets involved to make it show in the correct position
                    clone.transform.localPosition = pos;
                    clone.transform.localRotation = rot;
                    clone.transform.localScale = scale;

                    // The item component receives the entry's info object, the same instance
                    // shared with anything else built from that entry.
                    item = clone.GetComponent<DragPanelItem>();
                    if (item != null)
                    {
                        item.Initialise(entry.Value);
                    }

                    contents = clone.GetComponent<UIDragPanelContents>();
                    if (contents != null)
                    {
                        // Points the drag handler at this panel so that dragging an item scrolls
                        // the list.
                        contents.draggablePanel = m_DragPannel;
                    }
                }
            }

            //This updates the positions as if item was toggled.
            m_Grid.Reposition();
        }
    }
}
