// Stand-in for the Unity engine: renderers, materials, textures, sprites, audio and video, with no drawing or sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;

        public bool enabled = true;

        public Material material
        {
            get { return _material ??= new Material(); }
            set { _material = value; }
        }

        public Material sharedMaterial
        {
            // Unlike Unity, where material gives each renderer its own copy of the shared
            // material, this stub hands back the same object from both, so a change made through
            // either shows in the other.
            get { return material; }
            set { _material = value; }
        }

        public Matrix4x4 localToWorldMatrix => new Matrix4x4(transform.position, transform.lossyScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }

        public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            _properties = new Dictionary<string, object>(source._properties);
        }

        T Get<T>(string name) => _properties.TryGetValue(name, out object v) && v is T t ? t : default;

        public float GetFloat(string name) => Get<float>(name);

        public void SetFloat(string name, float value) => _properties[name] = value;

        public Vector4 GetVector(string name) => Get<Vector4>(name);

        public void SetVector(string name, Vector4 value) => _properties[name] = value;

        public Color GetColor(string name) => Get<Vector4>(name);

        public void SetColor(string name, Color value) => _properties[name] = (Vector4)value;
    }

    public class Texture2D : Object
    {
        byte[] _bytes;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        /// <summary>
        /// Unity also decodes JPG and the pixel data, but this stub accepts only data carrying the
        /// PNG signature, reads width and height from the PNG header, and keeps the bytes as given,
        /// which EncodeToPNG then returns unchanged.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            _bytes = data;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        public byte[] EncodeToPNG() => _bytes ?? new byte[0];
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored here, while Unity uses them to set the sprite's area and
        /// origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip lastClip { get; private set; }

        /// <summary>
        /// Plays no sound, unlike Unity; it only records the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => lastClip = clip;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public VideoClip(double length)
        {
            this.length = length;
        }

        public double length { get; }
    }

    public class VideoPlayer : Behaviour
    {
        double _end = -1;

        public VideoClip clip;
        public bool playOnAwake = true;

        public bool isPlaying => Time._real < _end;

        /// <summary>
        /// Decodes no frames, unlike Unity; isPlaying stays true until the clip's length has passed
        /// on Time._real.
        /// </summary>
        public void Play() => _end = Time._real + (clip == null ? 0 : clip.length);

        public void Stop() => _end = -1;
    }
}
