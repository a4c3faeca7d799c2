// Stand-in for Unity's audio playback: AudioSource and AudioListener (no sound; a clip plays for its length of player time).
using System;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
    /// <summary>The global listener: volume and pause, as plain values. Pause holds every source that doesn't ignore it.</summary>
    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>
    /// A source plays its clip (and any one-shots) for the clip's length of player time: isPlaying holds that long after
    /// Play, or for ever with loop. Pause and AudioListener.pause (unless ignoreListenerPause) hold the play position.
    /// As Unity's, a source that is destroyed, disabled or on an inactive object stops, and Play on one only warns.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        sealed class Voice
        {
            public AudioClip clip;
            public float position, last = Player.time;

            /// <summary>Moves on by the player time since the last frame (none while held); true when the clip is done.</summary>
            public bool Advance(bool held)
            {
                if (!held) position += Player.time - last;
                last = Player.time;
                return position >= clip.length - 1e-4f;
            }
        }

        // Playback state; owner tells whether it is this instance's (a copy made by Instantiate starts silent).
        AudioSource owner;
        Voice main;
        List<Voice> shots;
        bool paused, ticking;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool ignoreListenerPause { get; set; }

        public bool isPlaying { get { Own(); return !paused && (main != null || shots.Count > 0); } }

        void Own()
        {
            if (ReferenceEquals(owner, this)) return;
            owner = this;
            main = null;
            shots = new List<Voice>();
            paused = ticking = false;
        }

        /// <summary>Plays the clip from its start; on a paused source, resumes it as Unity does.</summary>
        public void Play()
        {
            Own();
            if (!CanPlay()) return;
            if (paused && main != null && main.clip == clip)
            {
                paused = false;
                return;
            }
            paused = false;
            main = clip == null ? null : new Voice { clip = clip };
            Tick();
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Own();
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay()) return;
            shots.Add(new Voice { clip = clip });
            Tick();
        }

        public void Stop()
        {
            Own();
            main = null;
            shots.Clear();
            paused = false;
        }

        public void Pause() { Own(); if (main != null || shots.Count > 0) paused = true; }
        public void UnPause() { Own(); paused = false; }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        /// <summary>Starts the per-frame advance of this source's voices, unless it is already running.</summary>
        void Tick()
        {
            if (ticking || (main == null && shots.Count == 0)) return;
            ticking = true;
            EveryFrame(Advance);
        }

        static void EveryFrame(Func<bool> step) => Player.WaitFor(() => true, () => { if (step()) EveryFrame(step); });

        /// <summary>One frame of playback; false once nothing is left to play.</summary>
        bool Advance()
        {
            if (!this || !isActiveAndEnabled) Stop();
            else
            {
                bool held = paused || (AudioListener.pause && !ignoreListenerPause);
                if (main != null && main.Advance(held))
                {
                    if (!loop) main = null;
                    else if (main.clip.length > 0) main.position %= main.clip.length;
                }
                shots.RemoveAll(v => v.Advance(held));
            }
            if (main != null || shots.Count > 0) return true;
            paused = ticking = false;
            return false;
        }
    }
}
