// Stand-in for Unity's input (UnityEngine): Input and KeyCode. The host sets each frame's input
// with SetFrame; axes and the mouse position keep their values until changed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space,
        Escape,
        Alpha1,
        Alpha2,
        E,
        F,
        M,
        N,
        Q,
        R,
        Mouse0,
        Mouse1,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        // Host: the keys pressed this frame; an axis or the mouse is changed only when given.
        public static void SetFrame(IEnumerable<KeyCode> keys, float? horizontal = null, float? vertical = null, Vector3? mouse = null)
        {
            keysDown.Clear();
            keysDown.UnionWith(keys);
            if (horizontal.HasValue)
            {
                axes["Horizontal"] = horizontal.Value;
            }
            if (vertical.HasValue)
            {
                axes["Vertical"] = vertical.Value;
            }
            mousePosition = mouse ?? mousePosition;
        }
    }
}
