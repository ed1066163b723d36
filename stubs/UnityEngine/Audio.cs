// Stand-in for UnityEngine's AudioClip and AudioSource (Unity 4 API): state only, no sound is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get { return false; } }

        public void Play() { }
        public void Play(ulong delay) { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }
}
