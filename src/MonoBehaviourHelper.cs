using UnityEngine;

/// <summary>
/// Helpers that run on a MonoBehaviour's coroutines.
/// </summary>
public static class MonoBehaviourHelper
{
    /// <summary>
    /// Calls action after seconds of scaled time, on the owner's coroutines, so it never runs if
    /// the owner is disabled or destroyed first.
    /// </summary>
    public static Coroutine SetTimeout(MonoBehaviour owner, System.Action action, float seconds)
    {
        return owner.StartCoroutine(CommonHelper.SetTimeout(action, seconds));
    }
}
