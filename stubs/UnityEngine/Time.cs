// Stand-in for Unity's time and coroutine types (UnityEngine): Time, Coroutine, WaitForSeconds
// (scaled time) and WaitForSecondsRealtime (unscaled). Every frame lasts 0.02 s; the frame loop in
// Engine.cs advances the clocks and resumes coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        internal static float unscaledTime;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal float resumeAt;
        internal bool realtime;
        internal int lastFrame;

        internal bool Due => lastFrame != Engine.frameCount && (realtime ? Time.unscaledTime : Time.time) >= resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }
}
