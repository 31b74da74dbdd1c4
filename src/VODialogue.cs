/*
 * Voice-over system that shows the localized dialogue text of a pending event in a dialogue
 * player. OnPrepare resolves the text and fetches a player, OnPlay starts that player for the
 * active time the base class sets from Duration, and OnStop stops it.
 */
using UnityEngine;

public class VODialogue : VOSystem
{
    DialoguePlayer m_Player = null;

    bool m_bShouldPlay = false;
    string m_Text = string.Empty;
    string m_kNullTextValue = "null";

    ////////////////////////////////

    public override int ExecutePriority
    {
        get { return 1; }
    }

    ////////////////////////////////

    protected override EVOEventError OnPrepare()
    {
        if(!ClientManager.HasMainClient)
        {
            return EVOEventError.UNKNOWN;
        }

        Client client = ClientManager.MainClient;
        ClientGenerator.EClientType type = client.Definition.m_Type;
        string type_prefix = GetClientTypePrefix(type);

        // The <Type> token in the key becomes the main client's prefix; for example,
        // "VO_<Type>_Hi" for a Collie gives "VO_Col_Hi".
        string dialogueKey = PendingData.DialogueKey.Replace(m_kTypeKey, type_prefix);
        m_Text = Localization.Localize(dialogueKey);
        m_bShouldPlay = false;

        if (!string.IsNullOrEmpty(m_Text))
        {
            m_bShouldPlay = true;
        }
        else if(type != ClientGenerator.EClientType.Labrador)
        {
            // When no text exists for this client type, the Labrador key is tried as a fallback; a
            // Labrador client has nothing to fall back to.
            dialogueKey = PendingData.DialogueKey.Replace(m_kTypeKey, GetClientTypePrefix(ClientGenerator.EClientType.Labrador));
            m_Text = Localization.Localize(dialogueKey);

            if (!string.IsNullOrEmpty(m_Text))
            {
                m_bShouldPlay = true;
            }
        }

        // A localized text of "null", in any letter case, marks a line that must not be shown.
        if (m_Text.Equals(m_kNullTextValue, System.StringComparison.CurrentCultureIgnoreCase))
        {
            m_bShouldPlay = false;
        }

        if (m_bShouldPlay)
        {
            m_Player = GUIController.ActiveGroup.GetDialoguePlayer();
        }

        // Returns OK even when nothing will be shown; m_bShouldPlay then makes OnPlay do nothing.
        return EVOEventError.OK;
    }

    //------------------------------

    protected override void OnPlay()
    {
        if (m_bShouldPlay)
        {
            // A player fetched during prepare may have been deactivated since then, so an inactive
            // one is dropped and a new one is fetched.
            if (m_Player != null && !m_Player.gameObject.activeSelf)
            {
                m_Player = null;
            }

            if (m_Player == null)
            {
                m_Player = GUIController.ActiveGroup.GetDialoguePlayer();
            }

            if (m_Player != null)
            {
                m_Player.Play(m_Text, ActiveTime, false);
            }
        }
    }

    //------------------------------

    protected override void ActiveUpdate()
    {
    }

    //------------------------------

    protected override void OnStop()
    {
        if(m_Player != null)
        {
            m_Player.Stop();
        }
    }
}
