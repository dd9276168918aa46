// Replacement of QueryString.NET's QueryString: name/value pairs written as and read from "a=1&b=2", URL-encoded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.QueryStringDotNET
{
    public class QueryString : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The value of the first pair with this name; throws when there is none.
        /// </summary>
        public string this[string name]
        {
            get { return this.pairs.First(p => p.Key == name).Value; }
        }

        public static QueryString Parse(string queryString)
        {
            var result = new QueryString();
            foreach (var pair in queryString.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                result.Add(Uri.UnescapeDataString(separator < 0 ? pair : pair.Substring(0, separator)),
                    separator < 0 ? null : Uri.UnescapeDataString(pair.Substring(separator + 1)));
            }

            return result;
        }

        public QueryString Add(string name, string value)
        {
            this.pairs.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public override string ToString()
        {
            return string.Join("&", this.pairs.Select(p => p.Value == null ? Uri.EscapeDataString(p.Key) : Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return this.pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
