// Stand-in for Unity's media assets: Texture, Texture2D, Sprite, AudioClip, AudioType, Material, Shader (plain values, no pixels or samples).
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;

namespace UnityEngine
{
    /// <summary>A texture is its size (and, for a Texture2D, the bytes it was loaded from).</summary>
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>The encoded image (PNG/JPEG) last loaded with LoadImage.</summary>
        internal byte[] bytes;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Keeps the bytes and takes the size from a PNG (or JPEG) header. As Unity, data that is no image
        /// returns false and leaves an 8x8 "invalid image" texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (ImageSize(data, out int w, out int h))
            {
                bytes = data;
                width = w;
                height = h;
                return true;
            }
            bytes = null;
            width = height = 8;
            return false;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // PNG: signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'
                && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the segments to the first start-of-frame.
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) return false;
                    byte marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        internal Texture2D texture;
        internal Rect rect;
        internal Vector2 pivot;
        internal float pixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>As Unity: null for a null texture; a rect outside the texture is an error.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) return null;
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException($"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a {texture.width}x{texture.height} texture.");
            if (pixelsPerUnit <= 0)
                throw new ArgumentException("Could not create sprite: pixelsPerUnit must be set to a positive non-zero value.");
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = "" };
        }
    }

    /// <summary>Only the types the app asks for (values as Unity's).</summary>
    public enum AudioType { MPEG = 13, WAV = 20 }

    /// <summary>A clip is its length; a blank asset has length 0.</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary>A clip from WAV or MP3 bytes, its length read by NAudio, or null when they are neither.</summary>
        internal static AudioClip FromBytes(byte[] data, string name)
        {
            if (data == null || data.Length == 0) return null;
            double? seconds = WavLength(data) ?? Mp3Length(data);
            return seconds == null ? null : new AudioClip { name = name ?? "", length = (float)seconds.Value };
        }

        /// <summary>Length of a WAV: its data over its format's byte rate.</summary>
        static double? WavLength(byte[] data)
        {
            try
            {
                using (var reader = new WaveFileReader(new MemoryStream(data))) return reader.TotalTime.TotalSeconds;
            }
            catch (Exception e) when (e is FormatException || e is EndOfStreamException)
            {
                return null;
            }
        }

        /// <summary>Length of an MPEG audio stream: the sum of its frames' durations, read frame by frame.</summary>
        static double? Mp3Length(byte[] data)
        {
            var stream = new MemoryStream(data);
            Id3v2Tag.ReadTag(stream);
            double seconds = 0;
            int frames = 0;
            for (Mp3Frame frame; (frame = Mp3Frame.LoadFromStream(stream, false)) != null; frames++)
            {
                seconds += frame.SampleCount / (double)frame.SampleRate;
            }
            return frames > 0 ? seconds : (double?)null;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader() { }

        /// <summary>Every shader name is known; the same name gives the same Shader.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!shaders.TryGetValue(name, out var shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    /// <summary>A material is its shader, main texture and offset, as plain values.</summary>
    public class Material : Object
    {
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }
}
