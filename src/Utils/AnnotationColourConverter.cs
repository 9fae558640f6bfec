/*
 * Json.NET converter for reading annotation colours: a colorbx_ name is mapped through
 * AnnotationColorFormConversion, and any other token is read as an object with R, G and B parts
 * and formatted as a hex string; writing throws.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WinOfflineReader.Json;

namespace WinOfflineReader.Utils
{
	public class AnnotationColourConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(string);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			string text = JToken.Load(reader).ToString();
			string colour;
			if (text.Contains("colorbx_"))
			{
				AnnotationColorFormConversion annotationColorFormConversion = new AnnotationColorFormConversion();
				colour = annotationColorFormConversion.GetColorInformation(text);
			}
			else
			{
				Colorname colorName = Newtonsoft.Json.JsonConvert.DeserializeObject<Colorname>(text, new DefaultJsonSetting());
				// Each channel prints as two uppercase hex digits, so R 255, G 16, B 0 gives
				// #FF1000.
				colour = $"#{colorName.R:X2}{colorName.G:X2}{colorName.B:X2}";
			}
			return colour;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
