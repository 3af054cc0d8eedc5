// Stand-in for UnityEngine.AI's NavMeshAgent (Unity AI), plain: a planner with no obstacles. A
// destination gives a straight path (the agent's position, then the destination) and the desired
// velocity points along it at speed. The agent never moves its transform: whoever drives the object
// (a car) follows desiredVelocity.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private NavMeshPath m_Path = new NavMeshPath();
        private Vector3 m_Destination;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public int areaMask = NavMesh.AllAreas;
        public bool isStopped;

        /// <summary>Not simulated: the value last set (zero at first).</summary>
        public Vector3 velocity { get; set; }

        public bool hasPath { get; private set; }

        /// <summary>Paths are planned at once.</summary>
        public bool pathPending { get { return false; } }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath copy = new NavMeshPath();
                copy.corners = m_Path.corners;
                return copy;
            }
        }

        /// <summary>The destination last set; setting one plans a path to it.</summary>
        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        /// <summary>The straight distance left to the destination; 0 without a path.</summary>
        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
        }

        /// <summary>Toward the next corner at speed; zero without a path, when stopped, or within stoppingDistance.</summary>
        public Vector3 desiredVelocity
        {
            get
            {
                Vector3 toTarget = m_Destination - transform.position;
                if (!hasPath || isStopped || toTarget.magnitude <= Mathf.Max(stoppingDistance, 0.001f))
                {
                    return Vector3.zero;
                }
                return toTarget.normalized * speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_Path.corners = new Vector3[] { transform.position, target };
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_Path.ClearCorners();
            hasPath = false;
        }

        /// <summary>Obsolete in Unity (isStopped = true).</summary>
        public void Stop()
        {
            isStopped = true;
        }

        /// <summary>Obsolete in Unity (isStopped = false).</summary>
        public void Resume()
        {
            isStopped = false;
        }

        /// <summary>Nothing blocks the line: false, and hit.position is the target.</summary>
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            hit = new NavMeshHit { position = targetPosition, distance = Vector3.Distance(transform.position, targetPosition), mask = areaMask };
            return false;
        }
    }
}
