using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This is a group of collectable items that can be collected individually and have a global effect when complete the group.
/// </summary>
public class CollectableGroup : MonoBehaviour
{
	/// <summary>
	/// The event.
	/// </summary>
	[Serializable]
	public class CollectableGroupEvent : UnityEngine.Events.UnityEvent<CollectableGroup, CollectableItem>
	{
	}

	/// <summary>
	/// The collectable group identifier.
	/// </summary>
	[Serializable]
	[Flags]
	public enum CollectableGroupId
	{
		/// <summary>
		/// Values run 0 to 6 under [Flags], so they are not distinct bits; each name is used only
		/// through ToString() as part of the saved key.
		/// </summary>
		CollectableGroup_0,
		CollectableGroup_1,
		CollectableGroup_2,
		CollectableGroup_3,
		CollectableGroup_4,
		CollectableGroup_5,
		CollectableGroup_6
	}

	/// <summary>
	/// The player prefs collectable group.
	/// </summary>
	[Serializable]
	protected class PlayerPrefsCollectableGroup
	{
		/// <summary>
		/// The is complete.
		/// </summary>
		public bool isDone;

		/// <summary>
		/// The total number of items in the group.
		/// </summary>
		public int totalItems;

		/// <summary>
		/// The picked up items.
		/// </summary>
		public List<int> pickedUpItems = new List<int>();

		/// <summary>
		/// Add the specified id.
		/// </summary>
		/// <param name="id">Identifier.</param>
		public virtual void Add(int id)
		{
			// Picked-up ids are kept unique, so pickedUpItems.Count can serve as the number of
			// items taken.
			if (!Exists(id))
			{
				pickedUpItems.Add(id);
			}
		}

		/// <summary>
		/// Exists the specified id.
		/// </summary>
		/// <returns>
		/// @true if the specified id contains an item
		/// </returns>
		/// <param name="id">Identifier.</param>
		public virtual bool Exists(int id)
		{
			return pickedUpItems.Exists(i => i == id);
		}
	}

	/// <summary>
	/// The collectable group identifier.
	/// </summary>
	public CollectableGroupId collectableGroupId;

	/// <summary>
	/// The collector. Who can collect the group.
	/// </summary>
	public Transform collector;

	/// <summary>
	/// Occurs when on pick up.
	/// </summary>
	public CollectableGroupEvent onPickUp;

	/// <summary>
	/// Occurs when on complete.
	/// </summary>
	public CollectableGroupEvent onDone;

	/// <summary>
	/// The item's rotation speed.
	/// </summary>
	public float rotationSpeed = 120;

	/// <summary>
	/// The items.
	/// </summary>
	protected List<CollectableItem> items;

	/// <summary>
	/// The picking sound.
	/// </summary>
	protected AudioSource pickupSound;

	/// <summary>
	/// The player prefs collectable group.
	/// </summary>
	protected PlayerPrefsCollectableGroup ppCollectableGroup;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake()
	{
		// Only children present at Awake are tracked; items added later never get the pick-up
		// handler.
		items = new List<CollectableItem>(GetComponentsInChildren<CollectableItem>());
		pickupSound = GetComponent<AudioSource>();
		if (pickupSound != null)
		{
			pickupSound.playOnAwake = false;
		}

		// Saved state must load before items are filtered, because already-picked items are
		// removed from the scene here.
		LoadPlayerPrefs();
		if (!ppCollectableGroup.isDone)
		{
			// The saved total follows the current child count, so the status query reflects the
			// scene as it is now.
			if (ppCollectableGroup.totalItems != items.Count)
			{
				ppCollectableGroup.totalItems = items.Count;
				SavePlayerPrefs();
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (ppCollectableGroup.Exists(items[i].id))
				{
					Destroy(items[i].gameObject);
					// Step the index back after RemoveAt so the element shifted into slot i is
					// still checked.
					items.RemoveAt(i);
					i--;
				}
			}
		}
		else
		{
			// A finished group removes itself whole, so none of its items appear again in later
			// sessions.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected virtual void OnEnable()
	{
		foreach (CollectableItem item in items)
		{
			item.onPickUp += Item_OnPickUp;
		}
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	protected virtual void OnDisable()
	{
		foreach (CollectableItem item in items)
		{
			item.onPickUp -= Item_OnPickUp;
		}
	}

	/// <summary>
	/// Item_s the on pick up.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="sender">Sender.</param>
	protected virtual void Item_OnPickUp(CollectableItem item, Collider sender)
	{
		// The collider may sit deep under the collector, so every parent up the chain is compared
		// with it.
		Transform[] tr = sender.GetComponentsInParent<Transform>();
		foreach (Transform t in tr)
		{
			if (t == collector)
			{
				ppCollectableGroup.Add(item.id);
				// Removing before the count check lets the last pickup drive items.Count to 0 and
				// mark the group done.
				items.Remove(item);
				if (onPickUp != null)
				{
					onPickUp.Invoke(this, item);
				}
				Destroy(item.gameObject);
				if (items.Count == 0)
				{
					ppCollectableGroup.isDone = true;
				}
				// Progress is saved on every pickup, so quitting partway keeps the items already
				// taken.
				SavePlayerPrefs();
				if (ppCollectableGroup.isDone && onDone != null)
				{
					onDone.Invoke(this, item);
				}

				if (pickupSound != null && !pickupSound.isPlaying)
				{
					if (ppCollectableGroup.isDone)
					{
						// The completing pickup plays at half pitch; the pitch is never restored,
						// but the group is finished by then.
						pickupSound.pitch = 0.5f;
					}
					pickupSound.Play();
				}

				// Stop after the first match so one pickup is not counted twice by the same chain.
				break;
			}
		}
	}

	/// <summary>
	/// Loads the player prefs.
	/// </summary>
	protected void LoadPlayerPrefs()
	{
		ppCollectableGroup = PlayerPrefsHelper.GetObject<PlayerPrefsCollectableGroup>(PlayerPrefsObject.FormatKey(collectableGroupId.ToString()), new PlayerPrefsCollectableGroup());
	}

	/// <summary>
	/// Saves the player prefs.
	/// </summary>
	protected void SavePlayerPrefs()
	{
		PlayerPrefsHelper.SetObject<PlayerPrefsCollectableGroup>(PlayerPrefsObject.FormatKey(collectableGroupId.ToString()), ppCollectableGroup);
	}

	/// <summary>
	/// Gets the collectable group progress.
	/// </summary>
	/// <param name="collectableGroupId">Collectable group identifier.</param>
	/// <param name="remainingItems">Remaining items.</param>
	/// <param name="totalItems">Total items.</param>
	/// <param name="isDone">@true if it's done.</param>
	public static void GetCollectableGroupStatus(CollectableGroupId collectableGroupId, out int remainingItems, out int totalItems, out bool isDone)
	{
		PlayerPrefsCollectableGroup ppGroup = PlayerPrefsHelper.GetObject<PlayerPrefsCollectableGroup>(PlayerPrefsObject.FormatKey(collectableGroupId.ToString()), new PlayerPrefsCollectableGroup());
		isDone = ppGroup.isDone;
		if (ppGroup.isDone)
		{
			totalItems = ppGroup.totalItems;
			remainingItems = 0;
		}
		else
		{
			totalItems = ppGroup.totalItems;
			// Clamped so ids that no longer match any item cannot push the count below 0; for
			// example 5 total with 7 stored ids gives 0.
			remainingItems = Mathf.Clamp(totalItems - ppGroup.pickedUpItems.Count, 0, totalItems);
		}
	}
}
