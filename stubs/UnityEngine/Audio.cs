// Stand-in for UnityEngine's AudioClip and AudioSource (Unity 4 API): state only (clip, loop, volume, whether it plays); no sound is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // No samples are loaded, so a clip lasts no time.
        public float length { get { return 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Play(ulong delay) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }
}
