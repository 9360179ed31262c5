// A stand-in for the outside library Facebook (not served by any registry), holding only the
// members the project calls: the parsed Graph answers, read through `dynamic`.
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook
{
    /// <summary>
    /// A JSON object read through dynamic: o.name gives a property (null when absent), o["name"]
    /// the same, o[i] the i-th property's value in document order.
    /// </summary>
    public class JsonObject : DynamicObject
    {
        private readonly List<KeyValuePair<string, object>> _properties = new List<KeyValuePair<string, object>>();

        public object this[string name]
        {
            get
            {
                foreach (var property in _properties)
                {
                    if (property.Key == name)
                    {
                        return property.Value;
                    }
                }
                return null;
            }
        }

        public object this[int index]
        {
            get { return _properties[index].Value; }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            foreach (var property in _properties)
            {
                yield return property.Key;
            }
        }

        /// <summary>
        /// Parses JSON text into JsonObject, JsonArray (a List of object) and plain values;
        /// dates stay strings, as the Graph server sends them.
        /// </summary>
        public static object Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return Convert(JToken.ReadFrom(reader));
            }
        }

        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var jsonObject = new JsonObject();
                    foreach (var property in (JObject)token)
                    {
                        jsonObject._properties.Add(new KeyValuePair<string, object>(property.Key, Convert(property.Value)));
                    }
                    return jsonObject;
                case JTokenType.Array:
                    var jsonArray = new JsonArray();
                    foreach (var item in (JArray)token)
                    {
                        jsonArray.Add(Convert(item));
                    }
                    return jsonArray;
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    /// <summary>
    /// A JSON array: a list of JsonObject, JsonArray and plain values.
    /// </summary>
    public class JsonArray : List<object>
    {
    }
}
