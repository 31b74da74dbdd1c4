/// <summary>
/// Fire-and-forget front of VOEventController for game code: play an event now or after a delay,
/// and ask whether a line is playing.
/// </summary>
public static class VOEventManager
{
    public static bool Playing
    {
        get { return VOEventController.IsPlaying; }
    }

    ////////////////////////////////

    public static EVOEventError PlayEvent(string uid, bool bOverride = false, int dataIdx = VOEventContainer.kNEXT_RANDOM_DATA)
    {
        return VOEventController.PlayEvent(uid, bOverride, dataIdx);
    }

    //------------------------------

    /// <summary>
    /// QUEUED when the event exists; it is then tried once when the delay (game time) has passed,
    /// and dropped if it is blocked then.
    /// </summary>
    public static EVOEventError PlayEventAfterDelay(string uid, float delay, bool bOverride = false)
    {
        return VOEventController.QueueEvent(uid, delay, bOverride);
    }
}
