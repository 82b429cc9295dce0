// Stand-in for UnityEngine.ParticleSystem: no particles are made; a system plays when its object is
// enabled and is alive for its duration from then, or until disabled when it loops.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        [System.NonSerialized] float startTime;

        public struct MainModule { }

        public bool IsAlive() => loop || Time.time - startTime < duration;

        void OnEnable() => startTime = Time.time;
    }
}
