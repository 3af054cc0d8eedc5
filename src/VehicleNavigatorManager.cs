using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plans the paths of the registered AI vehicles, a few per frame, so the planning cost is spread
/// over frames.
/// </summary>
public class VehicleNavigatorManager : MonoBehaviour
{
    /// <summary>
    /// How many vehicles get their path planned each frame.
    /// </summary>
    public int vehiclesPerFrame = 2;

    protected static VehicleNavigatorManager instance;
    protected List<VehicleAI> vehicles = new List<VehicleAI>();
    protected int nextIndex;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Registers an AI vehicle with the scene's manager.
    /// </summary>
    public static void AddVehicle(VehicleAI ai)
    {
        if (instance != null && !instance.vehicles.Contains(ai))
            instance.vehicles.Add(ai);
    }

    /// <summary>
    /// Plans the paths of the next vehicles in turn; destroyed vehicles are dropped.
    /// </summary>
    protected virtual void Update()
    {
        vehicles.RemoveAll(ai => ai == null);

        for (int i = 0; i < vehiclesPerFrame && i < vehicles.Count; i++)
        {
            if (nextIndex >= vehicles.Count)
                nextIndex = 0;

            VehicleAI ai = vehicles[nextIndex++];
            if (ai.useNavigatorManager && ai.isActiveAndEnabled)
                ai.UpdateDestination();
        }
    }
}
