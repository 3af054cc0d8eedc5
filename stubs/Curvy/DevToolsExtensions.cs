// Stand-in for Curvy's DevTools extension namespace (FluffyUnderware.DevTools.Extensions): the game
// imports the namespace but calls nothing from it; a namespace needs one type to exist.
namespace FluffyUnderware.DevTools.Extensions
{
    internal static class DevToolsExtensions
    {
    }
}
