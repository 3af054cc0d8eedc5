using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A radar around the player's car: each marker shows where its target is, seen from the player
/// (ahead is up), range world metres reaching the radar's edge at radius.
/// </summary>
public class Radar : MonoBehaviour
{
    #region Classes
    /// <summary>
    /// One target on the radar and the icon that shows it.
    /// </summary>
    public class RadarMarker
    {
        public Transform target;
        public RectTransform marker;
    }
    #endregion

    #region Fields
    /// <summary>
    /// The icon template; each marker is a copy of it under the radar.
    /// </summary>
    public RectTransform markerTemplate;

    /// <summary>
    /// World metres shown from the centre to the edge.
    /// </summary>
    public float range = 200f;

    /// <summary>
    /// Radar units from the centre to the edge; farther targets stay on the edge.
    /// </summary>
    public float radius = 100f;

    protected List<RadarMarker> markers = new List<RadarMarker>();
    #endregion

    #region Methods
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds a marker for the target and hands it to the target's Car, which shows and hides it with
    /// itself.
    /// </summary>
    public virtual RadarMarker AddMarker(Transform target)
    {
        var radarMarker = new RadarMarker();
        radarMarker.target = target;
        radarMarker.marker = Instantiate(markerTemplate, transform);
        radarMarker.marker.gameObject.SetActive(true);
        markers.Add(radarMarker);

        var car = target.GetComponent<Car>();
        if (car != null)
        {
            car.radarMarker = radarMarker;
        }

        return radarMarker;
    }

    protected virtual void Update()
    {
        Car playerCar = Gameplay.instance.playerCar;
        if (playerCar == null)
        {
            return;
        }

        for (int i = markers.Count - 1; i >= 0; i--)
        {
            // A destroyed target takes its marker with it.
            if (markers[i].target == null)
            {
                Destroy(markers[i].marker.gameObject);
                markers.RemoveAt(i);
                continue;
            }

            Vector3 local = playerCar.transform.InverseTransformPoint(markers[i].target.position);
            Vector3 position = new Vector3(local.x, local.z, 0f) * (radius / range);
            if (position.magnitude > radius)
            {
                position = position.normalized * radius;
            }
            markers[i].marker.localPosition = position;
        }
    }
    #endregion
}
