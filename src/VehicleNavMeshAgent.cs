/// <summary>
/// The navigation agent on a child object of a car, which its VehicleAI plans paths with.
/// </summary>
public class VehicleNavMeshAgent : DalnomexNavMeshAgent
{
}
