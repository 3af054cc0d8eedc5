using UnityEngine;

/// <summary>
/// The health of a vehicle, from maxHealth down to 0.
/// </summary>
public class VehicleHealth : MonoBehaviour
{
    public delegate void OnDecreaseEvent(VehicleHealth health);
    public event OnDecreaseEvent onDecrease;

    public float maxHealth = 100f;

    /// <summary>
    /// Gets the current health, 0 to maxHealth.
    /// </summary>
    public float currentHealth { get; protected set; }

    /// <summary>
    /// Gets the current health as a part of maxHealth, 0 to 1.
    /// </summary>
    public float currentNormalizedHealth
    {
        get
        {
            return currentHealth / maxHealth;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        Reset();
    }

    /// <summary>
    /// Takes amount times maxHealth off the health, down to 0, and raises onDecrease.
    /// </summary>
    /// <returns>@true when the health has reached 0</returns>
    /// <param name="amount">Part of maxHealth to take, e.g. 0.25.</param>
    public virtual bool NormalizedDecrease(float amount)
    {
        currentHealth = Mathf.Max(0f, currentHealth - amount * maxHealth);

        if (onDecrease != null)
            onDecrease(this);

        return currentHealth <= 0f;
    }

    /// <summary>
    /// Restores full health.
    /// </summary>
    public virtual void Reset()
    {
        currentHealth = maxHealth;
    }
}
