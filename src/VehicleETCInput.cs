using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives the player's EVP vehicle from the Easy Touch Controls on screen: throttle, brake, steering
/// (joystick or touch pad), handbrake, the camera button and the rear view button.
/// </summary>
public class VehicleETCInput : MonoBehaviourSingleton<VehicleETCInput>
{
    #region Enums
    /// <summary>
    /// Which control steers: the "Steering" joystick axis or the "TouchPad" axis.
    /// </summary>
    public enum SteeringMode
    {
        Joystick = 0,
        TouchPad = 1
    }
    #endregion

    #region Events
    [System.Serializable]
    public class CameraChangedEvent : UnityEvent<EVP.VehicleCameraController.Mode>
    {
    }

    /// <summary>
    /// Raised with the new mode after the camera button changed the camera. Static, so listeners can
    /// be added before the input object exists.
    /// </summary>
    public static CameraChangedEvent onCameraChanged = new CameraChangedEvent();

    /// <summary>
    /// Raised when the rear view button is pressed.
    /// </summary>
    public static UnityEvent onRearViewPress = new UnityEvent();

    /// <summary>
    /// Raised when the rear view button is released.
    /// </summary>
    public static UnityEvent onRearViewUp = new UnityEvent();
    #endregion

    #region Fields
    protected static SteeringMode steeringMode;
    protected static EVP.VehicleController target;
    #endregion

    #region Methods
    public static void SetSteeringMode(SteeringMode mode)
    {
        steeringMode = mode;
    }

    /// <summary>
    /// The vehicle that receives the input from now on.
    /// </summary>
    public static void SetTarget(EVP.VehicleController controller)
    {
        target = controller;
    }

    /// <summary>
    /// Runs only while enabled, so a disabled input leaves the vehicle to whoever else drives it.
    /// </summary>
    protected virtual void Update()
    {
        if (target == null)
        {
            return;
        }

        target.throttleInput = ETCInput.GetAxis("Throttle");
        target.brakeInput = ETCInput.GetAxis("Brake");
        target.steerInput = ETCInput.GetAxis(steeringMode == SteeringMode.Joystick ? "Steering" : "TouchPad");
        target.handbrakeInput = ETCInput.GetButton("Handbrake") ? 1f : 0f;

        if (ETCInput.GetButtonDown("Camera"))
        {
            // Steps to the next camera mode, wrapping from the last one back to the first.
            var cameraController = FindObjectOfType<EVP.VehicleCameraController>();
            int modes = System.Enum.GetValues(typeof(EVP.VehicleCameraController.Mode)).Length;
            cameraController.mode = (EVP.VehicleCameraController.Mode)(((int)cameraController.mode + 1) % modes);
            onCameraChanged.Invoke(cameraController.mode);
        }

        if (ETCInput.GetButtonDown("RearView"))
        {
            onRearViewPress.Invoke();
        }

        if (ETCInput.GetButtonUp("RearView"))
        {
            onRearViewUp.Invoke();
        }
    }
    #endregion
}
