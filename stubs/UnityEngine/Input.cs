// Stand-in for UnityEngine's Input (Unity engine), plain: mouse buttons and position fed by the host.
// A press or release set by the host shows as GetMouseButtonDown/Up during the next frame.
namespace UnityEngine
{
    public static class Input
    {
        private static readonly bool[] pressed = new bool[3];
        private static readonly bool[] held = new bool[3];
        private static readonly bool[] wentDown = new bool[3];
        private static readonly bool[] wentUp = new bool[3];
        private static readonly bool[] down = new bool[3];
        private static readonly bool[] up = new bool[3];

        /// <summary>In pixels, (0, 0) at the bottom left; settable by the host (stand-in extra).</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button)
        {
            return held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up[button];
        }

        /// <summary>Stand-in extra: the host presses (true) or releases (false) a mouse button.</summary>
        public static void SetMouseButton(int button, bool isPressed)
        {
            if (isPressed && !pressed[button])
            {
                wentDown[button] = true;
            }
            if (!isPressed && pressed[button])
            {
                wentUp[button] = true;
            }
            pressed[button] = isPressed;
        }

        /// <summary>Engine hook, called at the start of every frame: takes the host's input for this frame.</summary>
        public static void NextFrame()
        {
            for (int i = 0; i < pressed.Length; i++)
            {
                held[i] = pressed[i];
                down[i] = wentDown[i];
                up[i] = wentUp[i];
                wentDown[i] = false;
                wentUp[i] = false;
            }
        }

        /// <summary>Engine hook for EngineLoop.Reset: every button released, no edges, position zero.</summary>
        public static void ResetState()
        {
            System.Array.Clear(pressed, 0, 3);
            System.Array.Clear(wentDown, 0, 3);
            System.Array.Clear(wentUp, 0, 3);
            NextFrame();
            mousePosition = Vector3.zero;
        }
    }
}
