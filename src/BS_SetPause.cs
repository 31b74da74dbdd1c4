/*
 * On click, sets GameState.Paused according to m_Type: forced on, forced off, or flipped from its
 * current value.
 */
using UnityEngine;

public class BS_SetPause : MonoBehaviour {

    public enum ESetType
    {
        Toggle,
        Pause,
        UnPause,
    }

    public ESetType m_Type;

    void OnClick()
    {
        switch (m_Type)
        {
            case ESetType.Pause:
                GameState.Paused = true;
                break;
            case ESetType.UnPause:
                GameState.Paused = false;
                break;
            case ESetType.Toggle:
                // Toggle reads the current state, so two clicks return the game to where it
                // started.
                GameState.Paused = !GameState.Paused;
                break;
        }

    }

}
