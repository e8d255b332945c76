// Stand-in for the AR glasses and wand's Unity plug-in (TiltFive): whether the glasses and the wand
// are there, the wand's buttons, trigger and stick. The host sets the device's state; both devices
// are present at the start.
using UnityEngine;

namespace TiltFive
{
    public enum ControllerIndex { Right }

    public static class Glasses
    {
        public static bool glassesAvailable = true;
    }

    public static class Input
    {
        public enum WandButton { T5, One, Two, A, B, X, Y }

        static readonly Presses<WandButton> buttons = new Presses<WandButton>();

        /// <summary>Host side: the wand's presence, trigger (0 to 1) and stick tilt.</summary>
        public static bool wandAvailable = true;
        public static float trigger;
        public static Vector2 stickTilt;

        public static bool GetWandAvailability() => wandAvailable;
        public static bool GetButtonDown(WandButton button) => buttons.down.Contains(button);
        public static float GetTrigger() => trigger;
        public static Vector2 GetStickTilt(ControllerIndex controller) => stickTilt;

        /// <summary>Host side: a button goes down or up; GetButtonDown is true in the frame it went down.</summary>
        public static void SetButton(WandButton button, bool pressed) => buttons.Set(button, pressed);

        internal static void EndFrame() => buttons.down.Clear();

        internal static void Reset()
        {
            buttons.Clear();
            wandAvailable = true;
            trigger = 0;
            stickTilt = new Vector2(0, 0);
        }
    }
}
