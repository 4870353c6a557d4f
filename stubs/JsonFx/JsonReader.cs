// Stand-in for JsonFx's JsonReader: reads JSON into objects through Newtonsoft.Json (public
// fields and properties; unknown members are skipped).
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value, JsonWriter.Settings);
		}
	}
}
