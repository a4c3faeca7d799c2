// Stand-in for Unity's legacy WWW (a yieldable GET over UnityWebRequest) and WWWForm (url-encoded, or multipart once binary data is added).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>A GET started when made; yield it in a coroutine to wait for it.</summary>
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;
        readonly UnityWebRequestAsyncOperation operation;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            operation = request.SendWebRequest();
        }

        public override bool keepWaiting => !operation.isDone;

        /// <summary>As Unity's: null while running or on success; the network error, or "404 Not Found" for an HTTP error.</summary>
        public string error
        {
            get
            {
                if (!operation.isDone) return null;
                if (request.isNetworkError) return request.error;
                if (request.responseCode >= 400) return request.error.Substring("HTTP/1.1 ".Length);
                return null;
            }
        }

        public byte[] bytes => operation.isDone ? request.downloadHandler.data ?? Array.Empty<byte>() : Array.Empty<byte>();

        public void Dispose() => request.Dispose();
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] value, bool binary)> fields = new List<(string, byte[], bool)>();
        readonly string boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), false));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        /// <summary>Makes the form multipart; the part is named fieldName.dat, application/octet-stream, as Unity's.</summary>
        public void AddBinaryData(string fieldName, byte[] contents)
        {
            fields.Add((fieldName, contents ?? Array.Empty<byte>(), true));
            multipart = true;
        }

        internal string ContentType => multipart
            ? "multipart/form-data; boundary=\"" + boundary + "\""
            : "application/x-www-form-urlencoded";

        public byte[] data
        {
            get
            {
                var body = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); }
                if (!multipart)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (i > 0) Write("&");
                        body.Write(Encode(Encoding.UTF8.GetBytes(fields[i].name), "%20"));
                        Write("=");
                        body.Write(Encode(fields[i].value, "%20"));
                    }
                    return body.ToArray();
                }
                foreach (var (name, value, binary) in fields)
                {
                    Write("--" + boundary + "\r\n");
                    Write(binary ? "Content-Type: application/octet-stream\r\n" : "Content-Type: text/plain; charset=\"utf-8\"\r\n");
                    Write("Content-disposition: form-data; name=\"" + name + "\"" + (binary ? "; filename=\"" + name + ".dat\"" : "") + "\r\n\r\n");
                    body.Write(value, 0, value.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }

        const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        /// <summary>Unity's WWWTranscoder: space as given, controls, non-ASCII and reserved characters as %xx.</summary>
        internal static byte[] Encode(byte[] input, string space)
        {
            var output = new StringBuilder(input.Length * 3);
            foreach (byte b in input)
            {
                if (b == ' ') output.Append(space);
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) output.Append('%').Append(b.ToString("x2"));
                else output.Append((char)b);
            }
            return Encoding.ASCII.GetBytes(output.ToString());
        }
    }
}
