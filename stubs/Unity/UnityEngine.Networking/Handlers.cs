// Stand-in for Unity's upload and download handlers: UploadHandlerRaw, DownloadHandlerBuffer, DownloadHandlerTexture, DownloadHandlerAudioClip, DownloadHandlerFile.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
        /// <summary>Sent as the body's Content-Type (application/octet-stream when unset), unless the request sets that header.</summary>
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    /// <summary>Keeps the body as received; text is it read as UTF-8.</summary>
    public class DownloadHandler
    {
        internal byte[] bytes;

        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => bytes;
        protected virtual string GetText()
        {
            byte[] d = GetData();
            return d != null && d.Length > 0 ? Encoding.UTF8.GetString(d) : "";
        }

        /// <summary>On the player loop when the transfer ends: the body, or null when no reply came.</summary>
        internal virtual void Receive(byte[] body) { bytes = body; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>The texture is the body loaded as an image (see Texture2D.LoadImage); null when no reply came.</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D textureValue;
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture
        {
            get
            {
                if (textureValue == null && bytes != null && bytes.Length > 0)
                {
                    textureValue = new Texture2D(2, 2) { name = "" };
                    textureValue.LoadImage(bytes);
                }
                return textureValue;
            }
        }
    }

    /// <summary>The clip is the body read as WAV or MP3 (see AudioClip); null when it is neither or no reply came.</summary>
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip clip;
        bool decoded;

        internal DownloadHandlerAudioClip(string url, AudioType audioType) { }

        AudioClip audioClip
        {
            get
            {
                if (!decoded)
                {
                    decoded = true;
                    clip = AudioClip.FromBytes(bytes, "");
                }
                return clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (www.downloadHandler == null) throw new NullReferenceException("A UnityWebRequest with DownloadHandler is required");
            if (!(www.downloadHandler is DownloadHandlerAudioClip handler))
                throw new InvalidCastException($"Cannot cast {www.downloadHandler.GetType().Name} to {nameof(DownloadHandlerAudioClip)}");
            return handler.audioClip;
        }
    }

    /// <summary>
    /// Opens (creates or empties) the file when made, as Unity's, so its folder must exist; writes the body, whatever the
    /// status. When no reply came (connection error, timeout, abort) the file is removed if removeFileOnAbort is set.
    /// </summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public bool removeFileOnAbort { get; set; }

        public DownloadHandlerFile(string path)
        {
            this.path = path;
            File.WriteAllBytes(path, Array.Empty<byte>());
        }

        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
        protected override string GetText() => throw new NotSupportedException("String access is not supported");

        internal override void Receive(byte[] body)
        {
            if (body != null) File.WriteAllBytes(path, body);
            else if (removeFileOnAbort && File.Exists(path)) File.Delete(path);
        }
    }
}
