using UnityEngine;
using System;

/// <summary>
/// Animator controller - a basic animator controller for third person controllers.
/// </summary>
public class DalnomexAnimatorController : MonoBehaviour
{
	/// <summary>
	/// The animator controller event.
	/// </summary>
	[Serializable]
	public class AnimatorControllerEvent : UnityEngine.Events.UnityEvent
	{
	}
	

	/// <summary>
	/// The animator.
	/// </summary>
	public Animator animator;

	/// <summary>
	/// Occurs when on move usually this is when you need to move position.
	/// </summary>
	public AnimatorControllerEvent onMove;

	/// <summary>
	/// The animator speed multiplier.
	/// </summary>
	public float animatorSpeed = 1f;

	/// <summary>
	/// The speed multiplier hash.
	/// </summary>
	private int speedMultiplierHash = Animator.StringToHash("speedMultiplier");

	/// <summary>
	/// Gets or sets the speed multiplier.
	/// </summary>
	/// <value>The speed multiplier.</value>
	public float speedMultiplier
	{
		get
		{
			// Reads and writes an Animator float parameter, so the controller asset must define
			// "speedMultiplier".
			return animator.GetFloat(speedMultiplierHash);
		}
		set
		{
			animator.SetFloat(speedMultiplierHash, value);
		}
	}

	/// <summary>
	/// Gets the delta position.
	/// </summary>
	/// <value>The delta position.</value>
	public Vector3 deltaPosition
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the delta rotation.
	/// </summary>
	/// <value>The delta rotation.</value>
	public Quaternion deltaRotation
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the root position.
	/// </summary>
	/// <value>The root position.</value>
	public Vector3 rootPosition
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the root rotation.
	/// </summary>
	/// <value>The root rotation.</value>
	public Quaternion rootRotation
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets or sets the tr.
	/// </summary>
	/// <value>The tr.</value>
	protected Transform tr
	{
		get;
		set;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected virtual void Start()
	{
		tr = GetComponent<Transform>();
		// Applied once at Start; later changes to animatorSpeed are not picked up.
		animator.speed = animatorSpeed;
	}

	/// <summary>
	/// Raises the animator move event.
	/// </summary>
	protected virtual void OnAnimatorMove()
	{
		// Having OnAnimatorMove stops the Animator moving the transform itself; root motion is
		// stored here for onMove listeners to apply.
		deltaPosition = animator.deltaPosition;
		deltaRotation = animator.deltaRotation;
		rootPosition = animator.rootPosition;
		rootRotation = animator.rootRotation;

		// onMove must be assigned (serialized) or this call throws.
		onMove.Invoke();
	}
}
