/*
 * Keyboard test for the sound system: keys 1 to 6 play and stop an effect, play and stop music,
 * and pause and resume sound.
 */
using UnityEngine;
using System.Collections;

namespace Framework
{
    public class TestSoundSystem : MonoBehaviour
    {
        void Play()
        {
            App.Sound.PlayEffect("1");
        }


        /// <summary>
        /// Keep the sources returned by the latest play calls, so keys 2 and 4 stop the most recent
        /// effect or music; pressing 2 before 1 passes null.
        /// </summary>
        AudioSource effect;
        AudioSource music;

        IEnumerator Start()
        {
            // Waits for the app to finish starting before the coroutine ends.
            yield return App.WaitStart();

        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                effect = App.Sound.PlayEffect("1");
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                App.Sound.StopEffect(effect);
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                music = App.Sound.PlayMusic("2");
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                App.Sound.StopMusic(music);
            }

            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                App.Sound.Pause();
            }

            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                App.Sound.Resume();
            }
        }
    }
}
