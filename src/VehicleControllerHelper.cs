/// <summary>
/// Contains common logic for EVP vehicle controllers
/// </summary>
public static class VehicleControllerHelper
{
    /// <summary>
    /// Switches the ground material handling (grip and tyre/ground effects per surface) of the
    /// vehicle on or off.
    /// </summary>
    public static void SetGroundMaterialManager(EVP.VehicleController controller, bool enabled)
    {
        controller.useGroundMaterials = enabled;
    }
}
