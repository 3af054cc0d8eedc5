using UnityEngine.AI;

/// <summary>
/// Helpers for Unity's NavMeshAgent.
/// </summary>
public static class NavMeshAgentHelper
{
    /// <summary>
    /// True once the path is planned and the distance left is within the stopping distance (also
    /// true with no path at all).
    /// </summary>
    public static bool IsDone(NavMeshAgent agent)
    {
        return !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance;
    }
}
