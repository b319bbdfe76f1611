// Stand-in for the Unity engine (not Unity's code): audio sources write what they play to the
// engine's speaker log; a clip counts as playing until its length has run out.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public float spatialBlend;
        public bool playOnAwake = true;
        public bool loop;
        public float volume = 1f;
        public AudioClip clip;

        float busyUntil = -1f;

        public bool isPlaying => Time.time < busyUntil;

        public void Play()
        {
            if (clip == null) return;
            Engine.SpeakerLog.Add((clip.name, volume));
            busyUntil = loop ? float.PositiveInfinity : Time.time + clip.length;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            Engine.SpeakerLog.Add((clip.name, volume * volumeScale));
            busyUntil = Mathf.Max(busyUntil, Time.time + clip.length);
        }
    }
}
