/*
 * Turns a left mouse click into a world point. Each frame Update decides from eventType whether
 * the button state counts, then casts a ray from the main camera through the cursor and stores the
 * hit point, object and layer. The static properties read those results from one shared instance,
 * which is found in the scene or created on first access. On a hit, targetObject is moved to the
 * point and OnHit receives it.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickPoint : MonoBehaviour
{
    [System.Serializable]
    public class ClickPointEvent : UnityEvent<Vector3>
    {
    }

    public enum ButtonEventType
    {
        Down,
        Press,
        Up
    }

    protected static ClickPoint _instance;

    public LayerMask layerMask;
    public float rayLength = 1000;
    public bool ignoreY = true;

    public Transform targetObject;
    public float targetRadius = 0.25f;

    public ButtonEventType eventType = ButtonEventType.Up;
    public ClickPointEvent OnHit;

    protected Ray ray;
    protected RaycastHit hit;

    protected Vector3 _point;
    protected bool _hasHit;
    protected int _layer;
    protected GameObject _go;

    protected bool mustDoIt;
    protected Vector3 target;

    /// <summary>
    /// Searches the scene first; only when no ClickPoint exists does it create a bare GameObject
    /// with one, whose fields then hold their initializer values.
    /// </summary>
    protected static ClickPoint instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<ClickPoint>();
            }
            
            if(_instance == null)
            {
                GameObject go = new GameObject();
                _instance = go.AddComponent<ClickPoint>();
            }

            return _instance;
        }
    }
    /// <summary>
    /// True only in a frame where the chosen button event happened and the ray hit something; every
    /// other frame resets it to false.
    /// </summary>
    public static bool hasHit
    {
        get
        {
            return instance._hasHit;
        }
    }

    public static Vector3 point
    {
        get
        {
            return instance._point;
        }
    }

    public static int layer
    {
        get
        {
            return instance._layer;
        }
    }

    /// <summary>
    /// _go and _layer keep the last hit's values after _hasHit drops back to false.
    /// </summary>
    public static GameObject go
    {
        get
        {
            return instance._go;
        }
    }

    protected virtual void Update()
    {
        mustDoIt = false;

        switch (eventType)
        {
            case ButtonEventType.Down:
                mustDoIt = Input.GetMouseButtonDown(0);
                break;
            case ButtonEventType.Press:
                mustDoIt = Input.GetMouseButton(0);
                break;
            case ButtonEventType.Up:
                mustDoIt = Input.GetMouseButtonUp(0);
                break;
        }

        if(mustDoIt)
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if(Physics.Raycast(ray, out hit, rayLength, layerMask.value))
            {
                // With ignoreY only x and z are copied, so _point.y keeps whatever it held before,
                // which is 0 until a hit with ignoreY off sets it.
                if(ignoreY)
                {
                    _point.x = hit.point.x;
                    _point.z = hit.point.z;
                }
                else
                {
                    _point = hit.point;
                }

                _go = hit.collider.gameObject;
                _layer = hit.collider.gameObject.layer;
                _hasHit = true;                
            }
            else
            {
                _hasHit = false;
            }
        }
        else
        {
            _hasHit = false;
        }

        // Without targetObject a hit still updates the static properties but raises no OnHit.
        if(_hasHit && targetObject != null)
        {
            targetObject.transform.position = _point;
            OnHit.Invoke(_point);
        }
    }
}
