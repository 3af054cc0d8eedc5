using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

/// <summary>
/// A copy of NavMeshPath that allows adding corners for a custom path.
/// </summary>
public class DalnomexNavMeshPath
{
	/// <summary>
	/// Gets or sets the corners.
	/// </summary>
	/// <value>The corners.</value>
	public List<Vector3> corners = new List<Vector3>();

	/// <summary>
	/// Gets the length.
	/// </summary>
	/// <value>The length.</value>
	public float length
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets a value indicating whether this instance has path.
	/// </summary>
	/// <value><c>true</c> if this instance has path; otherwise, <c>false</c>.</value>
	public bool hasPath
	{
		get
		{
			return (corners != null && corners.Count > 1);
		}
	}

	/// <summary>
	/// Adds the corner.
	/// </summary>
	/// <param name="corner">Corner.</param>
	public virtual void AddCorner(Vector3 corner)
	{
		corners.Add(corner);
		// The length grows by only the newest segment; with corners (0,0,0),(3,4,0) it becomes 5.
		if (corners.Count > 1)
			length += (corners[corners.Count-2] - corners[corners.Count-1]).magnitude;
		else
			length = 0;
	}

	/// <summary>
	/// Inserts a corner.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="corner">Corner.</param>
	public virtual void InsertCorner(int index, Vector3 corner)
	{
		corners.Insert(index, corner);
		if (corners.Count > 1)
		{
			// An insert can split any segment, so the whole length is worked out again.
			length = 0;
			for (int i = 1; i < corners.Count; i++)
			{
				length += (corners [i - 1] - corners [i]).magnitude;
			}
		}
		else
			length = 0;
	}

	/// <summary>
	/// Clear the corners.
	/// </summary>
	public virtual void Clear()
	{
		corners.Clear();
		length = 0;
	}

	/// <summary>
	/// Convert a NavMeshPath path into this path.
	/// </summary>
	/// <param name="navMeshPath">Path.</param>
	public virtual void NavMeshPathToPath(NavMeshPath navMeshPath)
	{
		Clear();

		// Fewer than two corners is treated as no path, leaving the list empty.
		if (navMeshPath == null || navMeshPath.corners == null || navMeshPath.corners.Length < 2)
		{
			return;
		}

		length = 0;
		foreach (Vector3 corner in navMeshPath.corners)
		{
			corners.Add(corner);
			if (corners.Count > 1)
			{
				length += (corners[corners.Count-2] - corners[corners.Count-1]).magnitude;
			}
		}
	}
}
