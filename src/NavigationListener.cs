using UnityEngine;

/// <summary>
/// An interface for objects that want to receive a notification when a point-to-point navigation has reached its proper target.
/// </summary>
public interface NavigationListener
{
    /// <summary>
    /// Receives the GameObject the navigation was aiming at when it reached it.
    /// </summary>
    void OnNavigationStop( GameObject target );
}
