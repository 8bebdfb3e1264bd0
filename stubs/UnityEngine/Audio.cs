// Stand-in for UnityEngine's AudioSource and AudioClip: nothing sounds; a source plays for its clip's length in real time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _started;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        public bool isPlaying => _playing && clip != null && Time.realtimeSinceStartup - _started < clip.length / System.Math.Max(System.Math.Abs(pitch), 0.01f);

        public void Play()
        {
            _playing = true;
            _started = Time.realtimeSinceStartup;
        }

        public void Stop() => _playing = false;
    }
}
