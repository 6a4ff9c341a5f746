// Stand-in for the Unity engine's components that would draw, animate or sound. There is no renderer:
// meshes, materials and textures only keep their data, the Animator remembers what it was told (and plays
// the clips the scene gives it), particle systems count what they emit, audio sources count what they
// play, ScreenCapture writes a blank PNG of the screen's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public Color[] pixels;
        public int width, height;
        public bool isReadable = true;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color[] GetPixels() => pixels.ToArray();
    }

    public class Sprite : Object
    {
    }

    public class MeshFilter : Component
    {
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public override string ToString() => $"({time}, {value})";
    }

    /// <summary>Evaluates its keys with cubic Hermite segments, clamped to the first and last key.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[^1].time) return keys[^1].value;
            int i = Array.FindIndex(keys, k => k.time > time) - 1;
            Keyframe a = keys[i], b = keys[i + 1];
            float span = b.time - a.time, t = (time - a.time) / span, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * span * a.outTangent +
                   (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * span * b.inTangent;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The scene's animation clips: a trigger or state name and what playing it does.</summary>
        public Dictionary<string, Action> clips = new();
        public readonly Dictionary<string, bool> bools = new();
        public string state = "";

        public void SetTrigger(string name) => Play(name);
        public void SetBool(string name, bool value) => bools[name] = value;

        public void Play(string stateName)
        {
            state = stateName;
            if (clips.TryGetValue(stateName, out var clip)) clip();
        }
    }

    public class ParticleSystem : Component
    {
        public int emitted;
        public bool isPlaying;
        public Color startColor = Color.white;

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) => new() { color = color };
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value.color; }
        }

        public MainModule main => new() { system = this };
        public void Emit(int count) => emitted += count;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        public bool loop, isPlaying;
        public int plays;

        public void Play()
        {
            plays++;
            isPlaying = true;
            Host.Sounds.Add(name);
        }

        public void Stop() => isPlaying = false;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            header.Write(BigEndian(Screen.width));
            header.Write(BigEndian(Screen.height));
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                for (int y = 0; y < Screen.height; y++)
                    zlib.Write(new byte[1 + Screen.width * 3]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            File.WriteAllBytes(filename, png.ToArray());
            Debug.Log("[ScreenCapture] " + filename);
        }

        private static byte[] BigEndian(int value) => BitConverter.GetBytes(value).Reverse().ToArray();

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian(data.Length));
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian((int)~crc));
        }
    }
}
