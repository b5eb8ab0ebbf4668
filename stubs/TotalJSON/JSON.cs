// Stand-in for TotalJSON's JSON object (Leguar.TotalJSON): a key/value object kept as a Newtonsoft.Json JObject, parsed and written by Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Leguar.TotalJSON
{
    public class JSON
    {
        readonly JObject obj;

        public JSON() : this(new JObject()) { }
        JSON(JObject obj) { this.obj = obj; }

        static JToken Token(object value) => value is JSON j ? j.obj : value == null ? JValue.CreateNull() : JToken.FromObject(value);

        JToken Get(string key)
            => obj.TryGetValue(key, out JToken t) ? t : throw new KeyNotFoundException("Key \"" + key + "\" does not exist in this JSON object.");

        public void Add(string key, object value)
        {
            if (obj.ContainsKey(key)) throw new System.ArgumentException("Key \"" + key + "\" already exists in this JSON object.");
            obj[key] = Token(value);
        }

        public void AddOrReplace(string key, object value) => obj[key] = Token(value);
        public bool ContainsKey(string key) => obj.ContainsKey(key);

        public string GetString(string key) => (string)Get(key);
        public int GetInt(string key) => (int)Get(key);
        public float GetFloat(string key) => (float)Get(key);
        public bool GetBool(string key) => (bool)Get(key);
        public JSON GetJSON(string key) => new JSON((JObject)Get(key));

        public Dictionary<string, object> AsDictionary() => (Dictionary<string, object>)Plain(obj);

        static object Plain(JToken t)
        {
            switch (t)
            {
                case JObject o:
                    var d = new Dictionary<string, object>();
                    foreach (var p in o.Properties()) d[p.Name] = Plain(p.Value);
                    return d;
                case JArray a:
                    var l = new List<object>();
                    foreach (var x in a) l.Add(Plain(x));
                    return l;
                default:
                    object v = ((JValue)t).Value;
                    return v is long n && n >= int.MinValue && n <= int.MaxValue ? (int)n : v;
            }
        }

        public string CreateString() => obj.ToString(Formatting.None);

        public static JSON ParseString(string jsonString)
        {
            using (var reader = new JsonTextReader(new StringReader(jsonString)) { DateParseHandling = DateParseHandling.None })
                return new JSON(JObject.Load(reader));
        }

        public static JSON Serialize(object obj) => new JSON(JObject.FromObject(obj));
    }
}
