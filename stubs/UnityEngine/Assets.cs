// Stand-in for Unity's assets and the components that only show or play them: Resources,
// TextAsset, Sprite, AudioClip, AudioSource, Animator, SpriteRenderer and Canvas. Nothing is drawn
// or heard; a sprite or clip is a blank placeholder for a file that exists.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] content;

        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] content)
        {
            this.content = content;
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(content); }
        }

        public byte[] bytes
        {
            get { return content; }
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Seconds of sound: a WAV file's data size over its bytes a second.
        /// </summary>
        public float length;
    }

    /// <summary>
    /// Loads from the Resources folder under Application.dataPath, by path without extension.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] images = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] sounds = { ".wav", ".mp3", ".ogg" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                Object asset = FromFile(Path.GetFileName(file), File.ReadAllBytes(file));
                if (systemTypeInstance.IsInstanceOfType(asset))
                {
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// Images give a Sprite, sounds an AudioClip, anything else a TextAsset.
        /// </summary>
        internal static Object FromFile(string fileName, byte[] content)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (images.Contains(extension))
            {
                return new Sprite();
            }
            if (sounds.Contains(extension))
            {
                return new AudioClip { length = extension == ".wav" && content.Length >= 44 ? BitConverter.ToInt32(content, 40) / (float)BitConverter.ToInt32(content, 28) : 0f };
            }
            return new TextAsset(content);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        private bool playing;
        private float startedAt;

        /// <summary>
        /// Until the clip has played through, or until stopped when it loops.
        /// </summary>
        public bool isPlaying
        {
            get { return playing && (loop || Time.time - startedAt < clip.length); }
        }

        public void Play()
        {
            playing = clip != null;
            startedAt = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>
    /// Keeps the name of the state last played; there is no animation.
    /// </summary>
    public class Animator : Behaviour
    {
        internal string state;

        public void Play(string stateName)
        {
            state = stateName;
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            state = stateName;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>
    /// A circle of the given radius around its object, on the map's plane.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }
}
