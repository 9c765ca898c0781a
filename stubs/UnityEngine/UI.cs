// Stand-in for Unity's UI (UnityEngine.UI): Slider and Image. Nothing is drawn; the slider keeps its
// value clamped to minValue (0) and maxValue (1) by default, as Unity's does.
using System;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public RectTransform fillRect;
        private float min;
        private float max = 1f;
        private float current;

        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                this.value = current;
            }
        }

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
            set { current = Math.Clamp(value, min, Math.Max(min, max)); }
        }

        public float normalizedValue => max == min ? 0f : (current - min) / (max - min);
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
