// Stand-in for UnityEngine.AudioSource: nothing is heard; a source plays for its clip's length
// (divided by its pitch), or loops until Stop.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        [System.NonSerialized] bool playing;
        [System.NonSerialized] float startTime;

        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length / Mathf.Abs(pitch));

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop() => playing = false;
    }
}
