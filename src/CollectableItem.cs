using UnityEngine;
using System;

/// <summary>
/// This is a collectable item that will detect a "Collector" in the parent hierarchy to give a pick up event.
/// </summary>
[RequireComponent(typeof(Collider))]
public class CollectableItem : MonoBehaviour
{
	/// <summary>
	/// The pick up event delegate.
	/// </summary>
	public delegate void OnPickUp(CollectableItem item, Collider sender);

	/// <summary>
	/// The item's identifier.
	/// </summary>
	public int id;

	/// <summary>
	/// Occurs when on pick up.
	/// </summary>
	public OnPickUp onPickUp;

	/// <summary>
	/// The parent group.
	/// </summary>
	protected CollectableGroup group;

	/// <summary>
	/// The collider.
	/// </summary>
	protected Collider coll;

	/// <summary>
	/// The item's rotation speed.
	/// </summary>
	protected float rotationSpeed;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		coll = GetComponent<Collider>();
		// Pickup depends on trigger enter, so the collider is forced into a trigger whatever the
		// prefab has set.
		coll.isTrigger = true;

		group = GetComponentInParent<CollectableGroup>();
		if (group == null)
		{
			// An item outside any group would never be counted or saved, so it fails straight
			// away.
			throw new Exception("CollectableGroup == null");
		}
		// The speed is copied once, so changing the group's speed later has no effect on items
		// that already exist.
		rotationSpeed = group.rotationSpeed;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected virtual void Update()
	{
		// Spins about local Y at rotationSpeed degrees per second; at 120 that is a full turn
		// every 3 seconds.
		transform.rotation *= Quaternion.Euler(0, rotationSpeed * Time.deltaTime, 0);
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="coll">Coll.</param>
	protected virtual void OnTriggerEnter(Collider coll)
	{
		if (onPickUp != null)
		{
			// Every trigger is reported; deciding whether it was really the collector is left to
			// the group.
			onPickUp(this, coll);
		}
	}
}
