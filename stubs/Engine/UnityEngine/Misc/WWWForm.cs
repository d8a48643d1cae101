// Stand-in for the Unity engine's WWWForm (outside code): fields sent by WWW as a form-urlencoded POST body.
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keeps text and integer fields in call order for a form-urlencoded body; unlike Unity's form,
    /// it takes no binary data and never becomes multipart.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var body = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in m_Fields)
                {
                    if (body.Length > 0)
                    {
                        body.Append('&');
                    }
                    body.Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }
    }
}
