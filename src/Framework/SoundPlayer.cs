/*
 * Plays a sound from the AudioSource on the same GameObject. Play looks up loop and volume by
 * sound id in the "sound" config. Pause and Resume are gated by a shared paused flag. Each
 * UpdateLogic call watches for playback stopping and destroys the GameObject when AutoDestroy is
 * set. On removal it tells App.Sound that the source is going away.
 */
using UnityEngine;
using LitJson;

namespace Framework
{
    public class SoundPlayer : BaseScript
    {
        public string id = string.Empty;

        private AudioSource audioSource;
        private bool lastPlaying = false;
        private bool paused = false;

        public AudioSource Source
        {
            // The component is looked up once and cached, and looked up again if the cached
            // reference no longer tests true.
            get {
                if (!audioSource) {
                    audioSource = GetComponent<AudioSource> ();
                }
                return audioSource;
            }
        }

        public bool AutoDestroy { get; set; }

        public bool IsPlaying {
            get {
                return Source.isPlaying;
            }
        }

        public void Play(string id)
        {
            paused = false;
            JsonObject cfg = App.Config.GetJson ("sound", id);
            AudioSource source = Source;
            // Only a loop value of 1 loops; any other value plays once.
            bool loop = cfg ["loop"].AsInt () == 1;
            float volume = cfg ["volume"].AsFloat ();

            source.loop = loop;
            source.volume = volume;
            source.Play ();
        }

        public void Play()
        {
            Play (id);
        }

        public void Stop()
        {
            Source.Stop ();            
        }

        public void Pause()
        {
            // Pause acts only once, and Resume only undoes a pause made here.
            if (paused == false) {
                paused = true;
                Source.Pause ();                
            }
        }

        public void Resume()
        {
            if (paused == true) {
                paused = false;
                Source.UnPause ();
            }
        }

        protected override void Remove ()
        {
            base.Remove ();
            if (App.Instance)
            {
                App.Sound.OnAudioSourceDestroy(Source);
            }
        }

        protected override void UpdateLogic ()
        {
            base.UpdateLogic ();
            // A paused source reports isPlaying false, so skipping this check keeps a pause from
            // being read as the end of playback.
            if (!paused)
            {
                bool playing = IsPlaying;
                // This acts only on a change. A true-to-false change with AutoDestroy set destroys
                // the object, while false-to-false before the first Play does nothing.
                if (playing != lastPlaying) {
                    lastPlaying = playing;
                    if (!playing && AutoDestroy) {
                        Destroy (gameObject);
                    }
                }
            }
        }
    }
}
