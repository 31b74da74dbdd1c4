/*
 * Gates debug logging behind flags on a singleton instance and keeps a bounded list of
 * timestamped, colored animation messages. Every static method goes through
 * SingletonClass<CustomLog>.Instance and does nothing, or returns null, zero or false, when no
 * instance exists. LogAnim appends messages and counts them as pending, and GetPendingAnimMessages
 * returns only those added since its last call and then resets the count, so a reader polling it
 * sees each retained message once. A separate set of state names can be toggled and queried,
 * independent of the messages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CustomLog : SingletonClass<CustomLog>
{
    /// <summary>
    /// Capacity of the animation message list; once it is exceeded, the oldest message is removed.
    /// </summary>
    public const int MAX_ANIM_MESSAGES = 128;

    public bool m_LogEnabled = false;
    public bool m_AnimLogEnabled = true;

    private List<sAnimMessage> m_AnimMessages = new List<sAnimMessage>();
    /// <summary>
    /// Number of messages at the tail of m_AnimMessages not yet returned by GetPendingAnimMessages;
    /// LogAnim, ClearAnimMessages and GetPendingAnimMessages keep it no larger than the list count.
    /// </summary>
    private int m_PendingAnimMessagesCount = 0;
    /// <summary>
    /// Names currently marked expanded; ToggleExpandState keeps each name in the list at most once.
    /// </summary>
    private List<string> m_ExpandedStates = new List<string>();

    public struct sAnimMessage
    {
        public string messageString;
        public Color messageColor;
    }

    void Start () {
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Prints out a log message.
    /// </summary>
    public static void Log(string inMessage)
    {
        // Nothing is printed when there is no instance or m_LogEnabled is false.
        if( SingletonClass<CustomLog>.Instance != null && SingletonClass<CustomLog>.Instance.m_LogEnabled )
        {
            Debug.Log(inMessage);
        }
    }

    /// <summary>
    /// Prints out a warning log message.
    /// </summary>
    public static void Warn(string inMessage)
    {
        if( SingletonClass<CustomLog>.Instance != null && SingletonClass<CustomLog>.Instance.m_LogEnabled )
        {
            Debug.LogWarning(inMessage);
        }
    }

    /// <summary>
    /// Logs an anim message with color inColor, defaults to white.
    /// An animation allows for 128 log entries by default
    /// It only logs if anim logging is enabled
    /// </summary>
    public static void LogAnim(string inMessage, Color? inColor = null)
    {
        if( SingletonClass<CustomLog>.Instance != null && SingletonClass<CustomLog>.Instance.m_AnimLogEnabled )
        {
            sAnimMessage message = new sAnimMessage();
            // Prefixes the game time with two decimals, e.g. at 3.5 seconds the text starts with
            // "3.50s:" followed by two tabs and the message.
            message.messageString = string.Empty + Time.time.ToString("F2") + "s:\t\t " + inMessage;
            // A null color falls back to white.
            message.messageColor = inColor == null ? Color.white : (Color)inColor;

            SingletonClass<CustomLog>.Instance.m_AnimMessages.Add(message);
            SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount++;

            // Keeps at most 128 messages by dropping the oldest; the pending count is kept within them.
            if( SingletonClass<CustomLog>.Instance.m_AnimMessages.Count > MAX_ANIM_MESSAGES )
            {
                SingletonClass<CustomLog>.Instance.m_AnimMessages.RemoveAt(0);
                SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount = Mathf.Min(SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount, MAX_ANIM_MESSAGES);
            }
        }
    }

    public static List<sAnimMessage> GetPendingAnimMessages()
    {
        if( SingletonClass<CustomLog>.Instance != null && SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount > 0 )
        {
            // Guards the GetRange below against a negative start index; after clearing, the
            // pending count is zero and the call returns an empty list.
            if( SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount > SingletonClass<CustomLog>.Instance.m_AnimMessages.Count )
            {
                // sanity failsafe to clear all
                ClearAnimMessages();
            }

            // Copies the newest pending messages from the list's end, e.g. with 10 stored and 3
            // pending it copies indices 7 to 9.
            List<sAnimMessage> messages = SingletonClass<CustomLog>.Instance.m_AnimMessages.GetRange(SingletonClass<CustomLog>.Instance.m_AnimMessages.Count - SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount, SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount);

            // Marks everything as read, so the next call returns null until LogAnim adds more.
            SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount = 0;

            return messages;
        }
        // Null, not an empty list, when there is no instance or nothing is pending.
        return null;
    }

    public static int GetAnimMessagesCount()
    {
        if( SingletonClass<CustomLog>.Instance != null )
        {
            return SingletonClass<CustomLog>.Instance.m_AnimMessages.Count;
        }

        return 0;
    }

    public static void ClearAnimMessages()
    {
        if( SingletonClass<CustomLog>.Instance != null )
        {
            // Drops both stored and pending messages; the expanded state names are kept.
            SingletonClass<CustomLog>.Instance.m_AnimMessages.Clear();
            SingletonClass<CustomLog>.Instance.m_PendingAnimMessagesCount = 0;
        }
    }

    public static void ToggleExpandState(string inStateName)
    {
        if( SingletonClass<CustomLog>.Instance != null )
        {
            // Flips membership, so two calls with the same name restore the earlier state.
            if( SingletonClass<CustomLog>.Instance.m_ExpandedStates.Contains(inStateName) )
            {
                SingletonClass<CustomLog>.Instance.m_ExpandedStates.Remove(inStateName);
            }
            else
            {
                SingletonClass<CustomLog>.Instance.m_ExpandedStates.Add(inStateName);
            }
        }
    }

    public static bool IsExpandedState(string inStateName)
    {
        if( SingletonClass<CustomLog>.Instance != null )
        {
            return SingletonClass<CustomLog>.Instance.m_ExpandedStates.Contains(inStateName);
        }

        return false;
    }
}
