// Stands in for the PSN sign-in helper (PSN sign-in, friend list, gifting): a component answering one frame later, by SendMessage to its Listener, from a pretend PSN service the host or a test sets up.
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class PSNHelper : MonoBehaviour
{
    /// <summary>A PSN user as the friend list gives it.</summary>
    public class PSNUserData
    {
        public string m_OnlineId;
        public string m_AvatarUrl;
        public string m_AccountId;

        /// <summary>From one entry of the friend list JSON: {"onlineId": ..}.</summary>
        public PSNUserData(JSONNode friend)
        {
            m_OnlineId = friend != null ? friend["onlineId"].Value : "";
            m_AvatarUrl = friend != null ? friend["avatarUrl"].Value : "";
            m_AccountId = friend != null ? friend["accountId"].Value : "";
        }

        public PSNUserData(string onlineId, string avatarUrl, string accountId)
        {
            m_OnlineId = onlineId;
            m_AvatarUrl = avatarUrl;
            m_AccountId = accountId;
        }
    }

    /// <summary>A gift the pretend service accepted.</summary>
    public struct SentGift
    {
        public string ItemUID;
        public string FromId;
        public string ToId;
    }

    // ---- the pretend PSN service (not the helper's API: the host and tests set it) ----

    static string s_AccountId;
    static List<string> s_Friends = new List<string>();
    static List<SentGift> s_SentGifts = new List<SentGift>();

    /// <summary>When true, the service refuses gifts (PSN_GiftSent(false)).</summary>
    public static bool GiftsFail = false;

    /// <summary>The gifts the service accepted, oldest first.</summary>
    public static List<SentGift> SentGifts
    {
        get { return new List<SentGift>(s_SentGifts); }
    }

    /// <summary>Signs the user in to the service; friends given replace the friend list.</summary>
    public static void SetAccount(string onlineId, params string[] friends)
    {
        s_AccountId = string.IsNullOrEmpty(onlineId) ? null : onlineId;
        if (friends != null && friends.Length > 0)
        {
            SetFriends(friends);
        }
    }

    /// <summary>Replaces the signed-in user's friend list.</summary>
    public static void SetFriends(params string[] friends)
    {
        s_Friends.Clear();
        if (friends != null)
        {
            foreach (string f in friends)
            {
                if (!string.IsNullOrEmpty(f))
                {
                    s_Friends.Add(f);
                }
            }
        }
    }

    /// <summary>Signs the user out of the service.</summary>
    public static void SignOut()
    {
        s_AccountId = null;
    }

    /// <summary>Back to a signed-out service with no friends, refusing nothing, no gifts sent.</summary>
    public static void ResetService()
    {
        s_AccountId = null;
        s_Friends.Clear();
        s_SentGifts.Clear();
        GiftsFail = false;
    }

    // ---- the helper ----

    /// <summary>Gets the answers: PSN_LoggedIn(bool), PSN_ReceiveFriendsJSon(string), PSN_GiftSent(bool).</summary>
    public GameObject Listener;

    struct PendingAnswer
    {
        public string Message;
        public object Value;
        public int Frame;
    }

    List<PendingAnswer> mAnswers = new List<PendingAnswer>();

    public bool IsSignedIn()
    {
        return s_AccountId != null;
    }

    /// <summary>The signed-in user's online id; "" when signed out.</summary>
    public string GetID()
    {
        return s_AccountId ?? "";
    }

    /// <summary>Answers PSN_LoggedIn: true when the service has a user signed in.</summary>
    public void SignIn()
    {
        Answer("PSN_LoggedIn", IsSignedIn());
    }

    /// <summary>Answers PSN_LoggedIn as SignIn does, with whichever user the service now has.</summary>
    public void SignInAsDifferentUser()
    {
        Answer("PSN_LoggedIn", IsSignedIn());
    }

    /// <summary>
    /// Answers PSN_ReceiveFriendsJSon with {"friendList":[{"onlineId":..},..],"start":0,"size":N},
    /// or PSN_LoggedIn(false) when signed out.
    /// </summary>
    public void GetFriendsList()
    {
        if (!IsSignedIn())
        {
            Answer("PSN_LoggedIn", false);
            return;
        }

        JSONClass root = new JSONClass();
        JSONArray list = new JSONArray();
        foreach (string id in s_Friends)
        {
            JSONClass friend = new JSONClass();
            friend.Add("onlineId", new JSONData(id));
            list.Add(friend);
        }
        root.Add("friendList", list);
        root.Add("start", new JSONData(0));
        root.Add("size", new JSONData(s_Friends.Count));
        Answer("PSN_ReceiveFriendsJSon", root.ToString());
    }

    /// <summary>Answers PSN_GiftSent: true when signed in, the item and recipient are given and the service takes gifts.</summary>
    public void SendGift(string itemUID, string onlineId)
    {
        bool ok = IsSignedIn() && !GiftsFail && !string.IsNullOrEmpty(itemUID) && !string.IsNullOrEmpty(onlineId);
        if (ok)
        {
            SentGift gift = new SentGift();
            gift.ItemUID = itemUID;
            gift.FromId = s_AccountId;
            gift.ToId = onlineId;
            s_SentGifts.Add(gift);
        }
        Answer("PSN_GiftSent", ok);
    }

    // Answers go out on a later frame, never from inside the call.
    void Answer(string message, object value)
    {
        PendingAnswer a = new PendingAnswer();
        a.Message = message;
        a.Value = value;
        a.Frame = Time.frameCount;
        mAnswers.Add(a);
    }

    void Update()
    {
        if (mAnswers.Count == 0)
        {
            return;
        }

        List<PendingAnswer> due = new List<PendingAnswer>();
        for (int i = 0; i < mAnswers.Count; ++i)
        {
            if (mAnswers[i].Frame < Time.frameCount)
            {
                due.Add(mAnswers[i]);
                mAnswers.RemoveAt(i);
                --i;
            }
        }

        foreach (PendingAnswer a in due)
        {
            if (Listener != null)
            {
                Listener.SendMessage(a.Message, a.Value, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
