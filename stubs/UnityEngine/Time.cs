// Stand-in for UnityEngine.Time, the yield instructions of coroutines, and QualitySettings. Time
// is game time on the host's fixed frames, scaled by timeScale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        static bool inFixedStep;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledTime += unscaled;
            // The frame's time is not capped, unlike Unity, which limits deltaTime to
            // maximumDeltaTime after a long frame.
            frameDelta = unscaled * timeScale;
            time += frameDelta;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep() => inFixedStep = false;

        internal static void Reset()
        {
            time = unscaledTime = fixedTime = frameDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Only held; setting it changes nothing here, unlike Unity, where it ties frames to the
        /// display's refresh.
        /// </summary>
        public static int vSyncCount { get; set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool finished;
        internal System.Type waitKind;
        internal int resumeFrame;
        internal float resumeTime;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Loads here finish at once, so an operation is done when it is handed back.</summary>
    public class AsyncOperation : YieldInstruction { }
}
