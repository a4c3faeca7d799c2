// Stand-in for Unity's VideoPlayer: a video that exists plays for 1 s of player time, nothing is decoded.
using System;
using System.IO;
using UnityEngine.Networking;
using UnityHost;

namespace UnityEngine.Video
{
    /// <summary>
    /// The url names a local file (a path or a file:// URL) or an http(s) URL, fetched as UnityWebRequest does. Preparing
    /// checks that it exists: a local file in the next frame, a URL when its GET answers. A video that exists is 1 s long
    /// (30 frames at 30 fps); playing advances time with player time while the component is active and enabled, and at
    /// the end raises loopPointReached (and starts over when isLooping). One that doesn't exist logs an error.
    /// Play on an unprepared player prepares it first, as Unity's does. The target texture is a blank RenderTexture, as
    /// the scene's player would have.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        const double Length = 1.0;
        const ulong Frames = 30;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted { add { Own(); onPrepared += value; } remove { Own(); onPrepared -= value; } }
        public event EventHandler loopPointReached { add { Own(); onLoopPoint += value; } remove { Own(); onLoopPoint -= value; } }

        // Playback state and handlers; owner tells whether they are this instance's (a copy made by Instantiate starts
        // unprepared, with no handlers).
        VideoPlayer owner;
        EventHandler onPrepared, onLoopPoint;
        string urlValue;
        bool prepared, preparing, playing, playWhenPrepared, ticking;
        double position;
        float last;
        int generation;

        public RenderTexture targetTexture { get; set; } = new RenderTexture { name = "targetTexture" };
        public bool isLooping { get; set; }

        public string url
        {
            get => urlValue;
            set
            {
                Own();
                if (urlValue == value) return;
                Stop();
                urlValue = value;
            }
        }

        public bool isPrepared { get { Own(); return prepared; } }
        public bool isPlaying { get { Own(); return playing; } }
        public double length => isPrepared ? Length : 0;
        public ulong frameCount => isPrepared ? Frames : 0;
        public float frameRate => isPrepared ? (float)(Frames / Length) : 0f;

        public double time
        {
            get { Own(); return position; }
            set { Own(); position = Math.Max(0, Math.Min(value, Length)); }
        }

        void Own()
        {
            if (ReferenceEquals(owner, this)) return;
            owner = this;
            prepared = preparing = playing = playWhenPrepared = ticking = false;
            position = 0;
            generation = 0;
            onPrepared = onLoopPoint = null;
        }

        public void Prepare()
        {
            Own();
            if (prepared || preparing) return;
            preparing = true;
            int g = ++generation;
            string source = urlValue;

            if (Uri.TryCreate(source ?? "", UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                var request = new UnityWebRequest(source);
                request.SendWebRequest().completed += _ =>
                {
                    bool ok = request.result == UnityWebRequest.Result.Success;
                    string error = request.error;
                    request.Dispose();
                    Prepared(g, ok, error);
                };
            }
            else
            {
                int frame = Player.frameCount;
                Player.WaitFor(() => Player.frameCount > frame, () => Prepared(g, LocalFileExists(source), "Cannot read file."));
            }
        }

        static bool LocalFileExists(string source)
        {
            if (string.IsNullOrEmpty(source)) return false;
            if (Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.IsFile) source = uri.LocalPath;
            return File.Exists(source);
        }

        void Prepared(int g, bool exists, string error)
        {
            if (g != generation || !this) return;
            preparing = false;
            if (!exists)
            {
                playWhenPrepared = false;
                Debug.LogError($"VideoPlayer cannot play url {urlValue}: {error}");
                return;
            }
            prepared = true;
            Raise(() => onPrepared?.Invoke(this));
            if (playWhenPrepared && g == generation) Play();
        }

        public void Play()
        {
            Own();
            if (!prepared)
            {
                playWhenPrepared = true;
                Prepare();
                return;
            }
            playWhenPrepared = false;
            if (position >= Length) position = 0;
            playing = true;
            last = Player.time;
            if (ticking) return;
            ticking = true;
            EveryFrame(Advance);
        }

        public void Pause()
        {
            Own();
            playing = playWhenPrepared = false;
        }

        /// <summary>As Unity's: stops, goes back to the start and drops the preparation.</summary>
        public void Stop()
        {
            Own();
            playing = prepared = preparing = playWhenPrepared = false;
            position = 0;
            generation++;
        }

        static void EveryFrame(Func<bool> step) => Player.WaitFor(() => true, () => { if (step()) EveryFrame(step); });

        /// <summary>One frame of playback; false once playing has stopped.</summary>
        bool Advance()
        {
            if (!this || !playing)
            {
                ticking = false;
                return false;
            }
            if (isActiveAndEnabled) position += Player.time - last;
            last = Player.time;
            if (position < Length - 1e-4) return true;

            bool more = isLooping;
            if (more) position = Math.Max(0, position - Length);
            else
            {
                position = Length;
                playing = ticking = false;
            }
            Raise(() => onLoopPoint?.Invoke(this));
            return more;
        }

        static void Raise(Action raise)
        {
            try { raise(); }
            catch (Exception e) { Player.Report(e); }
        }
    }
}
