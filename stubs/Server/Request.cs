// Stand-in for the app's backend: one HTTP request, with the values the app sent in headers, form or JSON body.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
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
            request.ReadFields(http.QueryString);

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
                request.ReadFields(HttpUtility.ParseQueryString(text));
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

        /// <summary>The fields of a query string or url-encoded form.</summary>
        private void ReadFields(NameValueCollection fields)
        {
            foreach (string key in fields.AllKeys)
            {
                if (key != null) Form[key] = fields[key];
            }
        }

        /// <summary>A multipart form: a part with a file name (WWWForm.AddBinaryData) is a file, the others are fields.</summary>
        private void ReadMultipart(byte[] body, string contentType)
        {
            string boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(contentType).Boundary).Value;
            var reader = new MultipartReader(boundary, new MemoryStream(body));
            MultipartSection section;
            while ((section = reader.ReadNextSectionAsync().GetAwaiter().GetResult()) != null)
            {
                ContentDispositionHeaderValue disposition = section.GetContentDispositionHeader();
                if (disposition == null) continue;
                var content = new MemoryStream();
                section.Body.CopyTo(content);
                string name = HeaderUtilities.RemoveQuotes(disposition.Name).Value;
                if (disposition.IsFileDisposition()) Files[name] = content.ToArray();
                else Form[name] = Encoding.UTF8.GetString(content.ToArray());
            }
        }
    }
}
