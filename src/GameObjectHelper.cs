using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains common logic such as gameobject that functions similar to ros library
/// </summary>
public static class GameObjectHelper
{
    /// <summary>
    /// Combines the bounds of all child renderers, inactive ones included. The box is seeded at the
    /// average renderer center and grown with Encapsulate.
    /// </summary>
    public static Bounds ComputeBounds(this GameObject go)
    {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        Vector3 center = Vector3.zero;
        foreach (Renderer renderer in renderers)
        {
            center += renderer.bounds.center;
        }
        // With no renderer the box stays empty at the origin.
        if (renderers.Length > 0)
        {
            center /= renderers.Length;
        }
        
        Bounds bounds = new Bounds(center, Vector3.zero);

        foreach (Renderer renderer in renderers)
        {            
            bounds.Encapsulate(renderer.bounds);
        }

        return bounds;
    }
    
    /// <summary>
    ///  from Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public static bool IsNotCulled (this Bounds bounds, Camera camera)
    {
        return !IsCulled(bounds, camera);
    }

    /// <summary>
    /// from Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public static bool IsCulled (this Bounds bounds, Camera camera)
    {
        // The frustum planes are recomputed on every call. The test is against the axis-aligned
        // box, so it can report visible when only the box corners are in view.
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);

        if (GeometryUtility.TestPlanesAABB(planes, bounds))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    ///  from Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public static bool IsNotCulled (this Collider collider, Camera camera)
    {
        return IsNotCulled(collider.bounds, camera);
    }

    /// <summary>
    /// from Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public static bool IsCulled (this Collider collider, Camera camera)
    {
        return IsCulled(collider.bounds, camera);
    }

    /// <summary>
    /// Using predefined layer name string. Not recommended to use this function, instead use NotInLayer(LayerMask) always\
    /// </summary>
    /// <param name="go"></param>
    /// <param name="layerNames"></param>
    /// <returns></returns>
    public static bool NotInMask(this GameObject go, params string[] layerNames)
    {
        return !InMask(go, layerNames);
    }

    /// <summary>
    /// Return true if item layer is not in mask
    /// </summary>
    /// <param name="go"></param>
    /// <param name="mask"></param>
    /// <returns></returns>
    public static bool NotInMask(this GameObject go, LayerMask mask)
    {
        return !InMask(go, mask);
    }

    /// <summary>
    /// Using predefined layer name string. Not recommended to use this function, instead use NotInLayer(LayerMask) always\
    /// </summary>
    /// <param name="go"></param>
    /// <param name="layerNames"></param>
    /// <returns></returns>
    public static bool InMask(this GameObject go, params string[] layerNames)
    {
        // Layer names that do not exist add nothing to the mask.
        return (LayerMask.GetMask(layerNames) & (1 << go.layer)) != 0;
    }

    /// <summary>
    /// Return true if item layer is inside mask
    /// </summary>
    /// <param name="go"></param>
    /// <param name="mask"></param>
    /// <returns></returns>
    public static bool InMask(this GameObject go, LayerMask mask)
    {
        // go.layer is 0 to 31, so the shift selects exactly one bit.
        return (mask & (1 << go.layer)) != 0;
    }

    /// <summary>
    /// Get Last RectTransform component
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public static RectTransform rectTransform(this Transform t)
    {
        return t.GetComponent<RectTransform>();
    }

    public static bool IsPrefab(this GameObject go)
    {
        // Prefab assets belong to no scene, so their scene name is empty. Scene instances, even
        // ones spawned from a prefab, return false.
        return string.IsNullOrEmpty(go.scene.name);
    }

    public static bool IsPrefab(this Component c)
    {
        return string.IsNullOrEmpty(c.gameObject.scene.name);
    }

    public static void RemoveCloneInName(this Component c)
    {        
        // Removes every "(Clone)" in the name and trims spaces at either end, so "Car(Clone)"
        // becomes "Car".
        c.name = c.name.Replace("(Clone)", string.Empty).Trim();
    }
    
    /// <summary>
    /// Sets the LOD levels. Keeps only the listed LODs with their transition heights
    /// and disables the renderers of the others.
    /// </summary>
    /// <param name="indexLODs">Array of level detail index.</param>
    /// <param name="screenRelativeTransitionHeights">Array of level detail heights.</param>
    public static void SetLODs(LODGroup lodGroup, int[] indexLODs, float[] screenRelativeTransitionHeights)
    {
        // indexLODs[k] pairs with screenRelativeTransitionHeights[k]. LODs that are not listed are
        // dropped from the group and their renderers are disabled. Kept LODs stay in their
        // original order, so heights must decrease along that order.
        LOD[] lods = lodGroup.GetLODs();

        List<LOD> newLodList = new List<LOD>();
        for (int i = 0; i < lods.Length; i++)
        {
            LOD lod = lods[i];
            int index = System.Array.IndexOf(indexLODs, i);
            if (index > -1)
            {
                lod.screenRelativeTransitionHeight = screenRelativeTransitionHeights[index];
                newLodList.Add(lod);
            }

            for (int j = 0; j < lod.renderers.Length; j++)
            {
                lod.renderers[j].enabled = index > -1;
            }
        }

        lodGroup.SetLODs(newLodList.ToArray());
    }

    /// <summary>
    /// gets the component. If the component doesn't exist it will add a new one.
    /// https://forum.unity.com/threads/addcomponent-or-getcomponent.390663/
    /// </summary>
    public static T AddOrGetComponent<T>(this GameObject go) where T : Component
    {
        var component = go.GetComponent<T>();
        // Uses Unity's overloaded == so a destroyed component also counts as missing.
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary> converts the given end effector position to a world position </summary>
    /// <param name="v">          The end effector position </param>
    /// <returns>   The end effector position converted to a world position </returns>
    public static Vector3 ToWorldPosition(this Component c, Vector3 v)
    {
        return c.transform.TransformPoint(v);
    }

    /// <summary> converts the given world position to its corresponding transform-local position </summary>
    /// <param name="v">          A world position </param>
    /// <returns>   The world position converted to its corresponding transform-local position </returns>
    public static Vector3 ToLocalPosition(this Component c, Vector3 v)
    {
        return c.transform.InverseTransformPoint(v);
    }

    /// <summary> converts the given end effector direction to its corresponding world position </summary>
    /// <param name="v">          The end effector direction </param>
    /// <returns>   The end effector direction converted to its corresponding world position </returns>
    public static Vector3 ToWorldDirection(this Component c, Vector3 v)
    {
        return c.transform.TransformDirection(v);
    }

    /// <summary> converts the given world direction to its corresponding transform-local direction </summary>
    /// <param name="v">          A world direction </param>
    /// <returns>   The world direction converted to its corresponding transform-local direction </returns>
    public static Vector3 ToLocalDirection(this Component c, Vector3 v)
    {
        return c.transform.InverseTransformDirection(v);
    }
}
