// Stand-in for Unity's media assets: Texture, Texture2D, Sprite, AudioClip, AudioType, Material, Shader (plain values, no pixels or samples).
using System;
using System.Collections.Generic;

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

        /// <summary>A clip from WAV or MP3 bytes (by their header), or null when they are neither.</summary>
        internal static AudioClip FromBytes(byte[] data, string name)
        {
            if (data == null || data.Length == 0) return null;
            double? seconds = WavLength(data) ?? Mp3Length(data);
            return seconds == null ? null : new AudioClip { name = name ?? "", length = (float)seconds.Value };
        }

        static uint U32(byte[] d, int i) => (uint)(d[i] | (d[i + 1] << 8) | (d[i + 2] << 16) | (d[i + 3] << 24));
        static bool Tag(byte[] d, int i, string tag) =>
            i + 4 <= d.Length && d[i] == tag[0] && d[i + 1] == tag[1] && d[i + 2] == tag[2] && d[i + 3] == tag[3];

        /// <summary>Length from a RIFF/WAVE header: the data chunk's size over the format's byte rate.</summary>
        static double? WavLength(byte[] d)
        {
            if (d.Length < 12 || !Tag(d, 0, "RIFF") || !Tag(d, 8, "WAVE")) return null;
            uint byteRate = 0;
            for (int i = 12; i + 8 <= d.Length;)
            {
                uint size = U32(d, i + 4);
                if (Tag(d, i, "fmt ") && i + 16 <= d.Length) byteRate = U32(d, i + 16);
                else if (Tag(d, i, "data"))
                {
                    if (byteRate == 0) return null;
                    long available = d.Length - (i + 8);
                    return Math.Min(size, available) / (double)byteRate;
                }
                i += 8 + (int)Math.Min(size + (size & 1), int.MaxValue - 16);
            }
            return null;
        }

        static readonly int[,] bitrates =
        {
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 }, // MPEG1 layer I
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },    // MPEG1 layer II
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },     // MPEG1 layer III
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },    // MPEG2/2.5 layer I
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 },         // MPEG2/2.5 layers II, III
        };

        /// <summary>Length of an MPEG audio stream: the sum of its frames' durations.</summary>
        static double? Mp3Length(byte[] d)
        {
            int i = 0;
            if (d.Length >= 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3')
                i = 10 + ((d[6] & 0x7F) << 21 | (d[7] & 0x7F) << 14 | (d[8] & 0x7F) << 7 | (d[9] & 0x7F)) + ((d[5] & 0x10) != 0 ? 10 : 0);
            double seconds = 0;
            int frames = 0;
            while (i + 4 <= d.Length)
            {
                int version = (d[i + 1] >> 3) & 3, layer = (d[i + 1] >> 1) & 3;
                int bitrateIndex = d[i + 2] >> 4, rateIndex = (d[i + 2] >> 2) & 3, padding = (d[i + 2] >> 1) & 1;
                bool header = d[i] == 0xFF && (d[i + 1] & 0xE0) == 0xE0 && version != 1 && layer != 0
                    && bitrateIndex != 0 && bitrateIndex != 15 && rateIndex != 3;
                if (!header)
                {
                    if (frames > 0) break;
                    i++;
                    continue;
                }
                bool mpeg1 = version == 3;
                int rate = new[] { 44100, 48000, 32000 }[rateIndex] >> (mpeg1 ? 0 : version == 2 ? 1 : 2);
                int row = mpeg1 ? 3 - layer : (layer == 3 ? 3 : 4);
                int bitrate = bitrates[row, bitrateIndex] * 1000;
                int samples = layer == 3 ? 384 : (layer == 2 || mpeg1) ? 1152 : 576;
                int frameLength = layer == 3 ? (12 * bitrate / rate + padding) * 4 : samples / 8 * bitrate / rate + padding;
                if (frameLength <= 0) break;
                seconds += samples / (double)rate;
                frames++;
                i += frameLength;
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
