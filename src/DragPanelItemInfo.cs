/*
 * Data for one list entry, keyed by UID, filled from a JSON node by Init and saved or reverted by
 * its manager; LinkedComponents holds the display items to refresh.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public abstract class DragPanelItemInfo
{
    public string UID { get; set; }
    public List<DragPanelItem> LinkedComponents = new List<DragPanelItem>();

    public abstract string GenerateName();
    public abstract void Revert();
    public abstract void Save();
    public abstract void Init(JSONNode data);
}
