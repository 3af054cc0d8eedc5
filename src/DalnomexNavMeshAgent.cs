using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A NavMeshAgent wrapper that allows custom path calculation.
/// </summary>
public class DalnomexNavMeshAgent : MonoBehaviour
{
	/// <summary>
	/// The agent.
	/// </summary>
	public NavMeshAgent agent;

	/// <summary>
	/// Gets or sets the offset.
	/// </summary>
	/// <value>The offset.</value>
	public Vector3 offset
	{
		get
		{
			// The offset is the agent's local position, so the agent is expected to sit on a child
			// object.
			return agent.transform.localPosition;
		}
		set
		{
			agent.transform.localPosition = value;
		}
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <value>The height.</value>
	public float height
	{
		get
		{
			return agent.height;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance has path.
	/// </summary>
	/// <value><c>true</c> if this instance has path; otherwise, <c>false</c>.</value>
	public bool hasPath
	{
		get
		{
			// Reflects the copied corner list, not agent.hasPath, so it may differ from the
			// agent's own state.
			return path.hasPath;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is done.
	/// </summary>
	/// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
	public bool isDone
	{
		get
		{
			return NavMeshAgentHelper.IsDone(agent);
		}
	}

	/// <summary>
	/// Gets or sets the radius.
	/// </summary>
	/// <value>The radius.</value>
	public float radius
	{
		get
		{
			return agent.radius;
		}
		set
		{
			agent.radius = value;
		}
	}

	/// <summary>
	/// Gets or sets the speed.
	/// </summary>
	/// <value>The speed.</value>
	public float speed
	{
		get
		{
			return agent.speed;
		}
		set
		{
			agent.speed = value;
		}
	}

	/// <summary>
	/// Gets the destination.
	/// </summary>
	/// <value>The destination.</value>
	public Vector3 destination
	{
		get
		{
			return agent.destination;
		}
	}

	/// <summary>
	/// Gets the desired velocity.
	/// </summary>
	/// <value>The desired velocity.</value>
	public Vector3 desiredVelocity
	{
		get
		{
			return agent.desiredVelocity;
		}
	}

	/// <summary>
	/// Gets the length of the desired speed vector.
	/// </summary>
	/// <value>The desired speed.</value>
	public float desiredSpeed
	{
		get
		{
			return desiredVelocity.magnitude;
		}
	}

	/// <summary>
	/// Gets or sets the velocity.
	/// </summary>
	/// <value>The velocity.</value>
	public Vector3 velocity
	{
		get
		{
			return agent.velocity;
		}
		set
		{
			agent.velocity = value;
		}
	}

	/// <summary>
	/// Gets or sets the angular speed.
	/// </summary>
	/// <value>The angular speed.</value>
	public float angularSpeed
	{
		get
		{
			return agent.angularSpeed;
		}
		set
		{
			agent.angularSpeed = value;
		}
	}

	/// <summary>
	/// Gets or sets the stopping distance.
	/// </summary>
	/// <value>The stopping distance.</value>
	public float stoppingDistance
	{
		get
		{
			return agent.stoppingDistance;
		}
		set
		{
			agent.stoppingDistance = value;
		}
	}

	/// <summary>
	/// Gets or sets the area mask.
	/// </summary>
	/// <value>The area mask.</value>
	public int areaMask
	{
		get
		{
			return agent.areaMask;
		}
		set
		{
			agent.areaMask = value;
		}
	}

	/// <summary>
	/// Gets or sets the path.
	/// </summary>
	/// <value>The path.</value>
	public DalnomexNavMeshPath path
	{
		get;
		set;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		path = new DalnomexNavMeshPath();
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected virtual void OnEnable()
	{
		// The agent is switched on and off along with this component so it does not keep steering
		// while disabled.
		agent.enabled = true;
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	protected virtual void OnDisable()
	{
		agent.enabled = false;
	}

	/// <summary>
	/// Sets the destination.
	/// </summary>
	/// <param name="target">Target position.</param>
	/// <returns>@true if can move to target position</returns>
	public virtual bool SetDestination(Vector3 target)
	{
		bool result = true;

		// Vector3.zero means "no new target": no destination is set, and the current agent path is
		// copied again.
		if (target != Vector3.zero)
		{
			result = agent.SetDestination(target);
		}

		if (result)
		{
			// The path is copied right after SetDestination; if the agent computes paths
			// asynchronously it may still be empty here.
			path.NavMeshPathToPath(agent.path);
		}

		return result;
	}

	/// <summary>
	/// Pause this instance.
	/// </summary>
	public virtual void Pause()
	{
		agent.Stop();
	}

	/// <summary>
	/// Resume this instance.
	/// </summary>
	public virtual void Resume()
	{
		agent.Resume();
	}

	/// <summary>
	/// Stops moving and sets destination to the transform.position.
	/// </summary>
	public virtual void Stop()
	{
		agent.Stop();
		// Stop alone only halts movement; ResetPath and Clear also drop the route, so hasPath
		// turns false.
		agent.ResetPath();
		path.Clear();
	}

	/// <summary>
	/// Quickly check how long it will take to reach target position.
	/// </summary>
	/// <returns>@true if there path isn't blocked</returns>
	/// <param name="targetPosition">Target position.</param>
	/// <param name="point">Point.</param>
	public virtual bool Raycast(Vector3 targetPosition, out Vector3 point)
	{
		bool result;
		NavMeshHit hit;
		result = agent.Raycast(targetPosition, out hit);

		// NavMeshAgent.Raycast returns true when the straight line is blocked; point is then the
		// hit spot, otherwise zero.
		if (result)
		{
			point = hit.position;
		}
		else
		{
			point = Vector3.zero;
		}

		return result;
	}

	/// <summary>
	/// Sample a specific position.
	/// </summary>
	/// <returns>@true if the position is walkable</returns>
	/// <param name="sourcePosition">Source position.</param>
	/// <param name="maxDistance">Max distance.</param>
	/// <param name="areaMask">Area mask.</param>
	/// <param name="point">Point.</param>
	public virtual bool Sample(Vector3 sourcePosition, float maxDistance, int areaMask, out Vector3 point)
	{
		bool result;
		NavMeshHit hit;
		// Returns false when no navmesh lies within maxDistance; point is then zero, which the
		// caller cannot tell apart from a real origin.
		result = NavMesh.SamplePosition(sourcePosition, out hit, maxDistance, areaMask);
		if (result)
		{
			point = hit.position;
		}
		else
		{
			point = Vector3.zero;
		}

		return result;
	}
}
