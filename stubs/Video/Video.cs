// Stand-in for Unity's video player (UnityEngine.Video): nothing is decoded; a video plays for PlayLength seconds of engine time, then ends and raises loopPointReached.
namespace UnityEngine.Video
{
    public partial class VideoClip : Object { }

    public partial class VideoPlayer : Behaviour
    {
        /// <summary>How long every video plays, in engine seconds.</summary>
        public const float PlayLength = 2f;
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public VideoClip clip;
        public string url;
        public bool playOnAwake = true, isLooping;
        int playing;
        static int plays;

        public bool isPlaying { get { return playing != 0; } }

        public void Play()
        {
            if (isPlaying) return;
            int id = playing = ++plays;
            Engine.Schedule(PlayLength, () =>
            {
                if (playing != id || destroyed) return;
                playing = 0;
                if (loopPointReached != null) loopPointReached(this);
                if (isLooping && !destroyed) Play();
            });
        }

        public void Stop() { playing = 0; }
        public void Pause() { playing = 0; }
    }
}
