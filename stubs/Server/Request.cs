// Stand-in for the app's backend: one HTTP request, with the values the app sent in headers, form or JSON body.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// The app sends its values in different ways per endpoint: request headers (most calls), url-encoded form
    /// fields (WWWForm), a multipart form (profile image) or a raw JSON body ({"partId":N}). Get looks in all of them.
    /// </summary>
    internal sealed class Request
    {
        // Headers the HTTP stack adds; everything else is a value the app set.
        private static readonly HashSet<string> TransportHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Host", "Connection", "Content-Length", "Content-Type", "Accept", "Accept-Encoding", "User-Agent",
            "Expect", "Transfer-Encoding", "Cache-Control", "Pragma"
        };

        public string Method { get; private set; }
        public string Path { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public Dictionary<string, string> Form { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        public JObject Json { get; private set; }

        public static Request Read(HttpListenerRequest http)
        {
            var request = new Request
            {
                Method = http.HttpMethod,
                Path = http.Url.AbsolutePath,
                Headers = http.Headers
            };
            foreach (string key in http.QueryString.AllKeys)
            {
                if (key != null) request.Form[key] = http.QueryString[key];
            }

            byte[] body;
            using (var buffer = new MemoryStream())
            {
                http.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            if (body.Length == 0) return request;

            string contentType = http.ContentType ?? "";
            string text = Encoding.UTF8.GetString(body).Trim();
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                request.ReadMultipart(body, contentType);
            }
            else if (text.StartsWith("{"))
            {
                // TaskGetListGame sends JSON under the form content type, so the body decides, not the header.
                try { request.Json = JObject.Parse(text); } catch (Exception) { }
            }
            else
            {
                request.ReadUrlEncoded(text);
            }
            return request;
        }

        /// <summary>A value by name (case-insensitive): a header first, then a form field, then a JSON body field.</summary>
        public string Get(string name)
        {
            string value = Headers[name];
            if (value != null) return value;
            if (Form.TryGetValue(name, out value)) return value;
            JToken token = Json?.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        /// <summary>The first of the names that has a value, or null.</summary>
        public string GetAny(params string[] names)
        {
            foreach (string name in names)
            {
                string value = Get(name);
                if (!string.IsNullOrEmpty(value)) return value;
            }
            return null;
        }

        public int GetInt(params string[] names)
        {
            return int.TryParse(GetAny(names), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
        }

        /// <summary>Everything the app sent as values: its own headers, the form fields and the JSON body fields.</summary>
        public Dictionary<string, string> AppValues()
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in Headers.AllKeys)
            {
                if (key != null && !TransportHeaders.Contains(key)) values[key] = Headers[key];
            }
            foreach (var pair in Form) values[pair.Key] = pair.Value;
            if (Json != null)
            {
                foreach (var pair in Json) values[pair.Key] = pair.Value?.ToString();
            }
            return values;
        }

        private void ReadUrlEncoded(string text)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? "" : pair.Substring(equals + 1);
                Form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
        }

        private void ReadMultipart(byte[] body, string contentType)
        {
            int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return;
            string boundary = contentType.Substring(at + "boundary=".Length).Trim().Trim('"');
            int semicolon = boundary.IndexOf(';');
            if (semicolon >= 0) boundary = boundary.Substring(0, semicolon);

            // Latin-1 maps every byte to one char, so binary parts survive the split unchanged.
            string all = Encoding.Latin1.GetString(body);
            foreach (string part in all.Split("--" + boundary))
            {
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0) continue;
                string partHeaders = part.Substring(0, headerEnd);
                string content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);

                string name = HeaderParameter(partHeaders, "name");
                if (name == null) continue;
                byte[] bytes = Encoding.Latin1.GetBytes(content);
                if (HeaderParameter(partHeaders, "filename") != null ||
                    partHeaders.IndexOf("application/octet-stream", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Files[name] = bytes;
                }
                else
                {
                    Form[name] = Encoding.UTF8.GetString(bytes);
                }
            }
        }

        /// <summary>A parameter of a part's Content-Disposition, quoted (Unity) or bare: name="x" or name=x.</summary>
        private static string HeaderParameter(string headers, string parameter)
        {
            foreach (string line in headers.Split("\r\n"))
            {
                if (!line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase)) continue;
                foreach (string item in line.Split(';'))
                {
                    string[] pair = item.Trim().Split('=', 2);
                    if (pair.Length == 2 && pair[0].Trim().Equals(parameter, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair[1].Trim().Trim('"');
                    }
                }
            }
            return null;
        }
    }
}
