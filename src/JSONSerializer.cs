using Newtonsoft.Json;

namespace PrivoTro.DragonFire
{
	public static class JSONSerializer
	{
		/// <summary> Compact JSON of dictionaries, lists, strings, numbers and booleans (and plain objects by their public members).</summary>
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}
}
