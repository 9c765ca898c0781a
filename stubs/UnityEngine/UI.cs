// Stand-in for Unity's UI (UnityEngine.UI): Slider and Image. Nothing is drawn; the slider keeps its
// value clamped to 0 and maxValue (1 by default), as Unity's does with its default minValue.
using System;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public RectTransform fillRect;
        private float max = 1f;
        private float current;

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                this.value = current;
            }
        }

        public float value
        {
            get { return current; }
            set { current = Math.Clamp(value, 0f, Math.Max(0f, max)); }
        }

        public float normalizedValue => max == 0f ? 0f : current / max;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
