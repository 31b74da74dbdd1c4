/// <summary>
/// Common contract for reference objects that can be enabled and track their visible usages
/// </summary>
public interface Ref
{
    /// <summary>
    /// Redeclared so callers holding only the interface get the enabled-aware text of each
    /// implementation.
    /// </summary>
    string ToString();

    bool Visible { get; }

    bool Enabled { get; set; }

    void IncrementVisibleCount();
    void DecrementVisibleCount();
}
