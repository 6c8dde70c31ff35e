/*
 * Plays configured sounds through AudioSource objects. Prepare loads the saved music and effect
 * switches and the source prefab. Play looks up a sound id in the "sound" config, gets the clip by
 * its path, and either reuses a scene source whose name starts with the given prefix or
 * instantiates a new one. The category letter appended to each source name ("m" for music, "e" for
 * effects) is what the stop methods later match with EndsWith. Sources created by Play are tracked
 * in playingSounds, and only tracked sources are destroyed by Stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Framework
{
	public class SoundSystem : AssetBasedSystem<AudioClip>
	{
        public GameObject prefabAudioSource;
        public string clickEffectId="1";

        protected bool musicEnabled=true;
        protected bool effectEnabled=true;

        /// <summary>
        /// Holds sources this system instantiated; OnAudioSourceDestroy drops entries whose objects
        /// are destroyed elsewhere.
        /// </summary>
        protected List<AudioSource> playingSounds = new List<AudioSource>();

        public bool MusicEnabled {
            get { return musicEnabled; }
            set { EnableMusic(value); }
        }

        public bool EffectEnabled {
            get { return effectEnabled; }
            set { EnableEffect(value); }
        }

        public bool Enabled
        {
            get { return MusicEnabled||EffectEnabled; }
            set { MusicEnabled = value; EffectEnabled = value; }
        }

        void EnableMusic(bool b)
        {
            // Only a real change is saved to Record as 1 or 0, and turning music off also stops
            // every source whose name ends in "m".
            if (musicEnabled != b)
            {
                musicEnabled = b;                
                Record.Set("music_en", b?1:0);
                if (!b)
                    StopMusic();
            }
        }

        void EnableEffect(bool b)
        {
            if (effectEnabled != b)
            {
                effectEnabled = b;
                Record.Set("effect_en", b ? 1 : 0);
                if (!b)
                    StopEffect();
            }
        }

        public AudioSource Bgm
        {
            get { return GetAudioSource("bgm"); }
        }

        public override IEnumerator Prepare()
        {
            // Missing keys default to 1, so both switches start enabled on a first run.
            musicEnabled = Record.Get("music_en", 1) == 1;
            effectEnabled = Record.Get("effect_en", 1) == 1;

            if (!prefabAudioSource)
            {
                yield return LoadPrefabAsync("AudioSource");
                prefabAudioSource = asyncObject as GameObject;
            }

            yield return PreloadPrefabs();

            base.Prepare();
        }

		public AudioSource Play(string id, string prefix=null, string category="def")
		{
            JsonObject json = App.Config.GetJson("sound", id);

            AudioClip clip = GetPrefab(json["path"].AsString());

            // Stays false for a reused prefix source, so SoundPlayer does not auto-destroy a
            // source this call did not create.
            bool destroyIt = false;

            AudioSource src = GetAudioSource(prefix);
            if (!src)
            {
                GameObject go = GameObject.Instantiate(prefabAudioSource);
                src = go.GetComponent<AudioSource>();
                destroyIt = true;
                playingSounds.Add(src);
            }

            // The suffix is appended only once; for example a clone named "X(Clone)" played as an
            // effect becomes "X(Clone)e".
            if (!src.name.EndsWith(category))
                src.name += category;

			src.clip = clip;
            SoundPlayer player = src.gameObject.GetAddComponent<SoundPlayer>();
            player.id = id;
            player.AutoDestroy = destroyIt;
			player.Play();

			return src;
		}

        public AudioSource PlayMusic(string id, string prefix = null)
        {
            // Returns null without playing when music is off, so callers must handle a null
            // source.
            if (MusicEnabled)
                return Play(id, prefix, "m");
            return null;
        }

        public AudioSource PlayMusic(int id, string prefix = null)
        {
            return PlayMusic(id.ToString(), prefix);
        }

        public AudioSource PlayEffect(string id, string prefix = null)
        {
            if (EffectEnabled)
                return Play(id, prefix, "e");
            return null;
        }

        public AudioSource PlayEffect(int id, string prefix = null)
        {
            return PlayEffect(id.ToString(), prefix);
        }

        public AudioSource Click()
        {
            return PlayEffect(clickEffectId);
        }

        public void Stop(AudioSource src)
        {
            if (src)
            {
                src.Stop();
                // Only sources found in playingSounds are removed and destroyed; any other source
                // is just stopped.
                for (int i = 0; i < playingSounds.Count; i++)
                    if (playingSounds[i] == src)
                    {
                        playingSounds.RemoveAt(i);
                        Destroy(src.gameObject);
                        break;
                    }
            }
        }

        public void Stop()
        {
            StopMusic();
            StopEffect();
        }

        public void Stop(string category)
        {
            // Scans every AudioSource in the scene, not just tracked ones, so any source whose
            // name ends with the category is stopped.
            AudioSource[] all = GameObject.FindObjectsOfType<AudioSource>();
            foreach (AudioSource src in all)
            {
                if (src.name.EndsWith(category))
                    Stop(src);
            }
        }

        public void StopMusic()
        {
            Stop("m");
        }

        public void StopEffect()
        {
            Stop("e");
        }

        public void StopMusic(AudioSource src)
        {
            Stop(src);
        }

        public void StopEffect(AudioSource src)
        {
            Stop(src);
        }

        public void Pause()
        {
            SoundPlayer[] all = GameObject.FindObjectsOfType<SoundPlayer>();
            foreach (SoundPlayer player in all)
            {
                player.Pause();
            }
        }

        public void Resume()
        {
            SoundPlayer[] all = GameObject.FindObjectsOfType<SoundPlayer>();
            foreach (SoundPlayer player in all)
            {
                player.Resume();
            }
        }

        public virtual AudioSource GetAudioSource(string prefix="bgm")
        {
            // A null prefix returns null, which makes Play create a new source; otherwise the
            // first scene source whose name starts with the prefix is returned.
            if (prefix!=null)
            {
                AudioSource[] all = GameObject.FindObjectsOfType<AudioSource>();
                foreach (AudioSource src in all)
                {
                    if (src.name.StartsWith(prefix))
                        return src;
                }
            }

            return null;
        }

        public void OnAudioSourceDestroy(AudioSource src)
        {
            if (playingSounds.Contains(src))
                playingSounds.Remove(src);
        }

	}
}
