/*
 * On click, calls LucidStaticUtils.RevertSave and then Load, in that order.
 */
using UnityEngine;

public class BS_RevertScene : MonoBehaviour {

	void OnClick()
    {
        LucidStaticUtils.RevertSave();
        LucidStaticUtils.Load();
    }
}
