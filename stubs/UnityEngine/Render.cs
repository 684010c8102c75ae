// Stand-in for the Unity engine (UnityEngine.dll): the render side. These objects keep the state the scripts set
// and read; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera), false, false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        /// <summary>World point to screen pixels (z = distance in front of the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float w = Screen.width * rect.width, h = Screen.height * rect.height, aspect = w / h;
            float halfH = orthographic ? orthographicSize : Math.Max(v.z, 1E-05f) * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector3(Screen.width * rect.x + (v.x / (halfH * aspect) + 1f) * 0.5f * w,
                Screen.height * rect.y + (v.y / halfH + 1f) * 0.5f * h, v.z);
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // This makes a new Shader for any name, even one that does not exist, while Unity
            // returns null when no shader by that name is found.
            return new Shader { name = name };
        }
    }

    /// <summary>A dynamic font (used by the NGUI stand-in); it has a name and nothing to draw.</summary>
    public class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { object t; return properties.TryGetValue("_MainTex", out t) ? (Texture)t : null; }
            set { properties["_MainTex"] = value; }
        }

        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 value) { properties[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = value == null ? new Material[0] : new[] { value }; }
        }

        /// <summary>The renderer's own copy of its first material (made on first use, as Unity does).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                if (!m_Materials[0].name.EndsWith(" (Instance)")) m_Materials[0] = new Material(m_Materials[0]) { name = m_Materials[0].name + " (Instance)" };
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            // This returns a copy of the array holding the shared materials themselves, while
            // Unity's getter hands back instantiated copies of each material.
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value ?? new Material[0]; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Texture : Object
    {
        internal int m_Width, m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        internal byte[] png;

        public Texture2D(int width, int height) { m_Width = width; m_Height = height; name = ""; }

        /// <summary>The picture as PNG: the bytes it was loaded from, or a blank (transparent) one of its size.</summary>
        public byte[] EncodeToPNG()
        {
            return png ?? Png.Blank(Math.Max(width, 1), Math.Max(height, 1));
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTextureFormat format = RenderTextureFormat.Default;
        public int depth;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format; name = "";
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            // Each call makes a new texture and nothing is pooled, and ReleaseTemporary only marks
            // it destroyed, while Unity reuses released temporary textures.
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null) temp.destroyed = true;
        }
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn: the destination keeps its size and format.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

    /// <summary>Plays for duration seconds (or until stopped when looping); emits no particles by itself.</summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Color32 color;
        }

        public bool loop = true;
        public bool playOnAwake = true;
        public float duration = 5f;
        public float startSize = 1f;
        public int maxParticles = 1000;
        public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
        [NonSerialized] Particle[] particles = new Particle[0];
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startTime;

        public bool isPlaying { get { return playing && !paused && (loop || Time.time - startTime < duration); } }
        public bool isPaused { get { return paused; } }
        public int particleCount { get { return particles.Length; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (!p.paused) p.startTime = Time.time;
                p.playing = true;
                p.paused = false;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.playing = p.paused = false;
                // Stopping also clears every particle, while Unity's default stop only stops
                // emitting and lets live particles play out.
                p.particles = new Particle[0];
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.playing) p.paused = true;
            }
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.playing && (p.paused || p.loop || Time.time - p.startTime < p.duration)) return true;
            }
            return false;
        }

        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Length);
            Array.Copy(particles, buffer, n);
            return n;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles = new Particle[Math.Min(size, maxParticles)];
            Array.Copy(buffer, particles, particles.Length);
        }
    }

    /// <summary>Legacy animation: keeps which clip plays; clips have no length here, they play until stopped.</summary>
    public class Animation : Behaviour
    {
        [NonSerialized] string playing;

        public bool isPlaying { get { return playing != null; } }

        public bool IsPlaying(string name) { return playing == name; }

        public bool Play()
        {
            // This records the name "default" instead of the default clip's name, so IsPlaying
            // with that clip's name gives false here but true in Unity.
            playing = "default";
            return true;
        }

        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }

        public void CrossFade(string animation) { playing = animation; }

        public void Stop() { playing = null; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] internal string state;
        [NonSerialized] internal bool playback;

        public void Play(string stateName)
        {
            state = stateName;
            playback = true;
        }

        public void StopPlayback() { playback = false; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
    }
}
