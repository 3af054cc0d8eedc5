/*
 * Generic base for scene singletons. The instance getter finds an existing T, and TryAddToScene
 * creates one on a new GameObject. SetInstance claims the slot and destroys duplicates. OnDestroy
 * clears the slot only for the live instance.
 */
using UnityEngine;

public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;

	public static T instance
	{
		get
		{
			return GetInstance();
		}
	}

	/// <summary>
	/// Without forceInstanciate, a missing T logs an error and null is returned; instantiated reads
	/// instance too, so it logs the same error.
	/// </summary>
	protected static T GetInstance(bool forceInstanciate = false)
	{
		if (_instance == null)
		{
			_instance = (T)FindObjectOfType(typeof(T));

			if (_instance == null)
			{
				if (forceInstanciate)
				{
					var obj = new GameObject();
					_instance = obj.AddComponent<T>();
					obj.name = typeof(T).ToString();
					obj.transform.SetAsLastSibling();
				}
				else
				{
					Debug.LogError("There needs to be one active MyClass script on a GameObject in your scene.");
				}
			}
		}

		return _instance;
	}

	public static bool instantiated
	{
		get
		{
			return instance != null;
		}
	}

	public static void TryAddToScene()
	{
		GetInstance(true);
	}

	public static bool isDestroyed { get; protected set; }

	protected void SetInstance(T obj)
	{
		if (_instance != null && _instance != obj)
		{
			// Destroy here removes only the duplicate component, not its GameObject.
			Destroy(obj);
			return;
		}

		if (_instance != obj)
		{
			_instance = obj;
		}

		isDestroyed = false;
	}

	protected virtual void OnDestroy()
	{
		// A duplicate that SetInstance destroyed leaves the live instance as it is.
		if (_instance != null && _instance != this)
		{
			return;
		}

		_instance = null;
		isDestroyed = true;
	}
}
