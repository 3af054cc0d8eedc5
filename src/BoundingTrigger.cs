using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A trigger volume around the playable area: reports the colliders that enter, stay in or leave it,
/// for the event type it is set to.
/// </summary>
[RequireComponent(typeof(Collider))]
public class BoundingTrigger : MonoBehaviour
{
    #region Enums
    public enum Type
    {
        Enter,
        Stay,
        Exit
    }
    #endregion

    #region Events
    [System.Serializable]
    public class BoundingTriggerEvent : UnityEvent<BoundingTrigger, Type, Collider>
    {
    }

    /// <summary>
    /// Raised with this trigger, the event type and the other collider.
    /// </summary>
    public BoundingTriggerEvent onTrigger = new BoundingTriggerEvent();
    #endregion

    #region Fields
    /// <summary>
    /// The event type reported; Exit reports what leaves the bounds.
    /// </summary>
    public Type type = Type.Exit;
    #endregion

    #region Methods
    protected virtual void Awake()
    {
        GetComponent<Collider>().isTrigger = true;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        Report(Type.Enter, other);
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        Report(Type.Stay, other);
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        Report(Type.Exit, other);
    }

    protected virtual void Report(Type eventType, Collider other)
    {
        if (eventType == type)
        {
            onTrigger.Invoke(this, eventType, other);
        }
    }
    #endregion
}
