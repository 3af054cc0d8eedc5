// Stand-in for UnityEngine's Screen (Unity engine), plain: the screen size in pixels, 800 x 600
// unless the host sets it (the setters are stand-in extras).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 800;

        public static int height { get; set; } = 600;
    }
}
