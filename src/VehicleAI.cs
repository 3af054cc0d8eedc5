using EVP;
using FluffyUnderware.Curvy;
using UnityEngine;

/// <summary>
/// Base of the AI drivers. While started, it drives the car's VehicleController toward
/// destination along the path of the car's navigation agent.
/// </summary>
public class VehicleAI : MonoBehaviour
{
    [Header("AI Settings")]
    public Transform target;
    public CurvySpline spline;
    /// <summary>
    /// When set, VehicleNavigatorManager plans the agent's path; otherwise the AI does it every
    /// frame.
    /// </summary>
    public bool useNavigatorManager = true;
    /// <summary>
    /// Speed in m/s the AI keeps on its way.
    /// </summary>
    public float cruiseSpeed = 14f;
    /// <summary>
    /// Speed in m/s for a corner 90 degrees or more off the car's heading; smaller angles blend
    /// toward the cruise speed.
    /// </summary>
    public float turnSpeed = 6f;
    /// <summary>
    /// The AI brakes when it goes this much faster than the speed it aims for.
    /// </summary>
    public float brakeSpeedMargin = 5f;
    /// <summary>
    /// Angle in degrees to the next corner that gives full steering.
    /// </summary>
    public float maxSteerAngle = 35f;
    /// <summary>
    /// Within this distance of the destination the AI stops.
    /// </summary>
    public float stoppingDistance = 4f;

    /// <summary>
    /// When set, tireFriction, forceCurveShape and antiRoll are copied onto the controller.
    /// </summary>
    [Header("Controller Setup")]
    public bool overrideControllerSetup;
    public float tireFriction = 1f;
    public float forceCurveShape = 0.5f;
    public float antiRoll = 0.3f;

    /// <summary>
    /// Gets or sets the point the AI drives to.
    /// </summary>
    public Vector3 destination { get; set; }

    protected bool start;
    protected VehicleController controller;
    protected VehicleNavMeshAgent agent;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        controller = GetComponent<VehicleController>();
        agent = GetComponentInChildren<VehicleNavMeshAgent>();
    }

    /// <summary>
    /// Raises the enable event. Subclasses hook their listeners here.
    /// </summary>
    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Drives toward destination while the AI is started.
    /// </summary>
    protected virtual void Update()
    {
        if (!start) return;

        if (overrideControllerSetup)
        {
            controller.tireFriction = tireFriction;
            controller.forceCurveShape = forceCurveShape;
            controller.antiRoll = antiRoll;
        }

        if (!useNavigatorManager) UpdateDestination();

        if (FlatDistance(destination) <= stoppingDistance)
        {
            Brake();
            return;
        }

        // The signed angle from the car's forward to the next corner, in degrees (right positive).
        Vector3 toCorner = transform.InverseTransformDirection(GetNextCorner() - transform.position);
        float angle = Mathf.Atan2(toCorner.x, toCorner.z) * Mathf.Rad2Deg;
        float speed = controller.speed;
        float cruise = Mathf.Lerp(GetCruiseSpeed(), turnSpeed, Mathf.Abs(angle) / 90f);

        controller.steerInput = Mathf.Clamp(angle / maxSteerAngle, -1f, 1f);
        controller.throttleInput = speed < cruise ? 1f : 0f;
        controller.brakeInput = speed > cruise + brakeSpeedMargin ? 1f : 0f;
        controller.handbrakeInput = 0f;
    }

    /// <summary>
    /// Starts driving.
    /// </summary>
    public virtual void StartAI()
    {
        start = true;
    }

    /// <summary>
    /// Stops driving: the inputs are released and the handbrake holds the car.
    /// </summary>
    public virtual void StopAI()
    {
        start = false;
        Brake();
    }

    /// <summary>
    /// Plans the agent's path to destination.
    /// </summary>
    public virtual void UpdateDestination()
    {
        agent.SetDestination(destination);
    }

    /// <summary>
    /// Gets the speed in m/s the AI drives at now.
    /// </summary>
    protected virtual float GetCruiseSpeed()
    {
        return cruiseSpeed;
    }

    /// <summary>
    /// Gets the first corner of the agent's path still farther than stoppingDistance, else the
    /// destination. A path planned for an earlier destination is not used.
    /// </summary>
    protected virtual Vector3 GetNextCorner()
    {
        // Corner 0 is where the agent stood when the path was planned.
        if (agent.hasPath && agent.path.corners[agent.path.corners.Count - 1] == destination)
        {
            for (int i = 1; i < agent.path.corners.Count; i++)
            {
                if (FlatDistance(agent.path.corners[i]) > stoppingDistance)
                    return agent.path.corners[i];
            }
        }

        return destination;
    }

    /// <summary>
    /// Gets the point lookAhead metres along spline from the car's nearest point, moving in
    /// direction (1 or -1) and looping past the ends.
    /// </summary>
    protected virtual Vector3 GetSplinePointAhead(float lookAhead, int direction)
    {
        Vector3 nearest;
        float tf = spline.GetNearestPointTF(spline.ToLocalPosition(transform.position), out nearest);

        return spline.ToWorldPosition(spline.MoveByLengthFast(ref tf, ref direction, lookAhead, CurvyClamping.Loop));
    }

    /// <summary>
    /// Gets the distance from the car to point on the ground plane.
    /// </summary>
    protected virtual float FlatDistance(Vector3 point)
    {
        Vector3 d = point - transform.position;
        d.y = 0f;

        return d.magnitude;
    }

    /// <summary>
    /// Releases throttle, steering and brake and holds the car with the handbrake, which stops it
    /// without backing up as the brake does at a standstill.
    /// </summary>
    protected virtual void Brake()
    {
        controller.throttleInput = 0f;
        controller.steerInput = 0f;
        controller.brakeInput = 0f;
        controller.handbrakeInput = 1f;
    }
}
