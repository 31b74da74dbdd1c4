/*
 * On click, returns the GUI to the previously active group via GUIController.
 */
using UnityEngine;

public class BS_SetPreviousGUIGroup : MonoBehaviour {

    void OnClick()
    {
        GUIController.SwitchToPreviousGroup();
    }
}
