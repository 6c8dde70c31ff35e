// Stand-in for Unity's built-in components (Unity engine): Camera, Canvas, CanvasRenderer,
// Animator with named states, AudioSource/AudioClip playing in real time, and the Android proxy base.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect
        {
            // aspect cannot be set here and always follows the screen size; in Unity it can be set
            // and otherwise follows the camera's viewport.
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>The first enabled camera of an active object.</summary>
        public static Camera main
        {
            // No tag is checked, so any enabled camera is returned, whereas Unity's Camera.main
            // returns the first enabled camera tagged MainCamera.
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); }
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Camera worldCamera;
        public bool overrideSorting;

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        public float alpha = 1f;

        public void SetAlpha(float a)
        {
            alpha = a;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen points are taken as rect-local points around the rect's own position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument and the rect's rotation and scale are ignored, and the result is
            // always true; Unity returns false when the screen ray misses the rectangle's plane.
            var p = rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            return true;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime;

        public bool IsName(string name)
        {
            return this.name == name;
        }
    }

    /// <summary>States are the names listed in the view; a played state advances one unit per `length` seconds.</summary>
    public class Animator : Behaviour
    {
        public string[] states = new string[0];
        public float length = 0.5f;
        internal Dictionary<string, bool> __bools = new Dictionary<string, bool>();
        string current;
        float started;
        int playedFrame;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = 17;
                foreach (var ch in name)
                {
                    h = h * 31 + ch;
                }
                return h;
            }
        }

        public bool HasState(int layerIndex, int stateID)
        {
            return states.Any(s => StringToHash(s) == stateID);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            current = states.FirstOrDefault(s => StringToHash(s) == stateNameHash);
            started = Time.time - normalizedTime * length;
            playedFrame = Time.frameCount;
        }

        public void SetBool(string name, bool value)
        {
            __bools[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null || playedFrame == Time.frameCount)
            {
                return new AnimatorStateInfo { name = null };
            }
            return new AnimatorStateInfo { name = current, normalizedTime = length > 0f ? (Time.time - started) / length : 1.01f };
        }
    }

    /// <summary>A clip read from a .wav file's header: length = data bytes / bytes per second.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        internal static AudioClip FromWav(string name, byte[] wav)
        {
            var clip = new AudioClip { name = name };
            int bytesPerSecond = 0, dataSize = 0;
            for (int i = 12; i + 8 <= wav.Length;)
            {
                var id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                int size = BitConverter.ToInt32(wav, i + 4);
                if (id == "fmt ")
                {
                    bytesPerSecond = BitConverter.ToInt32(wav, i + 16);
                }
                else if (id == "data")
                {
                    dataSize = Math.Min(size, wav.Length - i - 8);
                }
                i += 8 + size + (size & 1);
            }
            clip.length = bytesPerSecond > 0 ? (float)dataSize / bytesPerSecond : 0f;
            return clip;
        }
    }

    /// <summary>Plays in unscaled time: isPlaying from Play until the clip's length has passed (forever when looping).</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake;
        bool playing;
        bool paused;
        float playedBefore;
        float since;

        public float time
        {
            // While looping, this keeps counting past the clip's length, unlike Unity's
            // AudioSource.time, which wraps back to the clip's start.
            get { return playedBefore + (playing && !paused ? Time.unscaledTime - since : 0f); }
        }

        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                if (!loop && time >= clip.length)
                {
                    playing = false;
                    return false;
                }
                return true;
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            playedBefore = 0f;
            since = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            playedBefore = 0f;
        }

        public void Pause()
        {
            if (playing && !paused)
            {
                playedBefore = time;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (playing && paused)
            {
                paused = false;
                since = Time.unscaledTime;
            }
        }
    }

    /// <summary>Base of Java-side listeners; headless there is no Java side to call in.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }
    }
}
