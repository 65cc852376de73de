// Stands in for Prime31's Json helper: encode writes an object as JSON text (dictionaries, lists, strings, numbers, and other objects by their public fields).
using System.Text.Json;

namespace Prime31
{
	public static class Json
	{
		private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

		public static string encode(object _obj)
		{
			return JsonSerializer.Serialize(_obj, s_Options);
		}
	}
}
