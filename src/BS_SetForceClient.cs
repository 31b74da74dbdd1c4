/*
 * On click, makes the client generator force m_Element and links the notice label's tag to a
 * shared reference holding that element.
 */
using UnityEngine;

public class BS_SetForceClient : MonoBehaviour {

    public int m_Element;

    public UILabel m_NoticeLabel;
    public string m_ElementTag = "<element>";

    /// <summary>
    /// Static, so every instance of this button writes the same reference the label is linked to.
    /// </summary>
    static IFRef<int> m_rForcedElement = new IFRef<int>(0);
    void OnClick()
    {
        GUILabelLink.SetLink(m_ElementTag, m_rForcedElement, m_NoticeLabel, false);
        m_rForcedElement.Value = m_Element;
        ClientManager.instance.Generator.m_ForceElement = m_Element;
    }
}
