/// <summary>
/// Result codes, with implicit values from OK_DISABLED at 0 up to UNKNOWN at 6.
/// </summary>
public enum EVOEventError
{
    OK_DISABLED,
    OK,
    QUEUED,
    BLOCKED,
    FAILED_TO_FIND,
    DATA_IS_NULL,
    UNKNOWN,
}
