using UnityEngine;

/// <summary>
/// An icon on the minimap that follows this car: a copy of the marker template, placed under the
/// template's parent at the car's world x/z times scale.
/// </summary>
public class MapMarker : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// The player's icon is drawn above the others.
    /// </summary>
    public bool isPlayer;

    /// <summary>
    /// The icon template; the copy is made on the first frame shown with a template set.
    /// </summary>
    public RectTransform marker;

    /// <summary>
    /// Minimap units per world metre.
    /// </summary>
    public float scale = 0.1f;

    protected RectTransform icon;
    protected bool visible;
    #endregion

    #region Methods
    public virtual void Show()
    {
        visible = true;
    }

    public virtual void Hide()
    {
        visible = false;
        if (icon != null)
        {
            icon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs after the car moved this frame.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (!visible || marker == null)
        {
            return;
        }

        if (icon == null)
        {
            icon = Instantiate(marker, marker.parent);
            icon.name = string.Format("{0}_{1}", marker.name, name);
        }

        if (!icon.gameObject.activeSelf)
        {
            icon.gameObject.SetActive(true);
        }

        if (isPlayer)
        {
            icon.SetAsLastSibling();
        }

        icon.localPosition = new Vector3(transform.position.x * scale, transform.position.z * scale, 0f);
    }

    protected virtual void OnDestroy()
    {
        if (icon != null)
        {
            Destroy(icon.gameObject);
        }
    }
    #endregion
}
