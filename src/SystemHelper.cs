/// <summary>
/// Small extensions over the .NET base types.
/// </summary>
public static class SystemHelper
{
    /// <summary>
    /// True when the string is null or "". Callable as an extension or statically.
    /// </summary>
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }
}
