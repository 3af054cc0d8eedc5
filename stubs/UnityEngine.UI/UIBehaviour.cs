// Stand-in for UnityEngine.EventSystems' UIBehaviour (Unity UI), plain: the base of UI components, a
// MonoBehaviour whose messages are protected virtual so subclasses override them.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
