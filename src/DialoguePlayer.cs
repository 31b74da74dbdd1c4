using UnityEngine;

/// <summary>
/// Shows a line of text in a label, with an optional background, for a set number of seconds. Play
/// stores the text and starts a countdown, and Update shows the widgets while the countdown is
/// positive and hides them once it runs out. A new line is refused while one is playing unless
/// bOverride is set.
/// </summary>
public class DialoguePlayer : MonoBehaviour
{
    public UILabel m_Label = null;
    public GameObject m_Background = null;

    private float m_DisplayTime = 0;

    public bool Playing { get { return m_DisplayTime > 0; } }

    public void Start()
    {
        Hide();
    }

    public bool Play(string text, float duration, bool bOverride = false)
    {
        // Null or empty text is rejected without touching the current line.
        if (string.IsNullOrEmpty(text) || (Playing && !bOverride))
        {
            return false;
        }

        Init(text, duration);
        return true;
    }

    /// <summary>
    /// Only zeroes the countdown; the widgets are hidden on the next Update.
    /// </summary>
    public void Stop()
    {
        m_DisplayTime = 0;
    }

    private void Init(string text, float duration)
    {
        m_DisplayTime = duration;

        //if this script is attached to the same thing as the label then this may be slightly redundant.
        if (m_Label != null)
        {
            m_Label.text = text;
        }
    }

    public void Update()
    {
        // E.g. duration 2 with 0.5 s frames: shown on four frames, hidden on the fifth.
        if (m_DisplayTime > 0)
        {
            m_DisplayTime -= Time.deltaTime;
            Show();
        }
        else
        {
            // Clamps the negative overshoot left by the last subtraction back to zero.
            m_DisplayTime = 0;
            Hide();
        }
    }

    private void Show()
    {
        if (m_Label != null)
        {
            m_Label.enabled = true;
        }

        if (m_Background != null)
        {
            m_Background.SetActive(true);
        }
    }

    private void Hide()
    {
        if (m_Label != null)
        {
            m_Label.enabled = false;
        }

        if (m_Background != null)
        {
            m_Background.SetActive(false);
        }
    }
}
