// Stand-in for JsonFx (JsonFx.Json.JsonReader): reads JSON through Newtonsoft.Json into plain .NET values, objects as Dictionary<string, object>, as JsonFx does.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		/// <summary>Reads <paramref name="value"/> as a <typeparamref name="T"/>; objects, arrays and numbers become dictionaries, arrays and the smallest fitting number type.</summary>
		public static T Deserialize<T>(string value)
		{
			JToken token;
			using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(value)) { DateParseHandling = DateParseHandling.None })
			{
				token = JToken.ReadFrom(reader);
			}
			object plain = ToPlain(token);
			if (plain is T result)
			{
				return result;
			}
			return token.ToObject<T>();
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dictionary[property.Name] = ToPlain(property.Value);
					}
					return dictionary;
				case JTokenType.Array:
					JArray array = (JArray)token;
					object[] items = new object[array.Count];
					for (int i = 0; i < items.Length; i++)
					{
						items[i] = ToPlain(array[i]);
					}
					return items;
				case JTokenType.Integer:
					object integer = ((JValue)token).Value;
					if (integer is long number && number >= int.MinValue && number <= int.MaxValue)
					{
						return (int)number;
					}
					return integer;
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
