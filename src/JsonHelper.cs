using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Writes a Vector2 as [x, y]. Reading anything else, such as an object or a 3-element array, gives
/// null instead of an error.
/// </summary>
public class Vector2Converter : JsonConverter
{
	public override bool CanConvert(System.Type objectType)
	{
		return objectType == typeof(UnityEngine.Vector2);
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		Newtonsoft.Json.Linq.JToken jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
		if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
		{
			Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)jToken;
			if (jArray.Count == 2)
			{
				return new UnityEngine.Vector2(jArray[0].Value<float>(), jArray[1].Value<float>());
			}
		}
		return null;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		UnityEngine.Vector2 vector = (UnityEngine.Vector2)value;
		writer.WriteStartArray();
		writer.WriteValue(vector.x);
		writer.WriteValue(vector.y);
		writer.WriteEndArray();
	}
}
/// <summary>
/// Writes a Vector3 as [x, y, z], e.g. (1, 2, 3) as [1,2,3]. Any other shape reads as null.
/// </summary>
public class Vector3Converter : JsonConverter
{
	public override bool CanConvert(System.Type objectType)
	{
		return objectType == typeof(UnityEngine.Vector3);
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		Newtonsoft.Json.Linq.JToken jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
		if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
		{
			Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)jToken;
			if (jArray.Count == 3)
			{
				return new UnityEngine.Vector3(jArray[0].Value<float>(), jArray[1].Value<float>(), jArray[2].Value<float>());
			}
		}
		return null;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		UnityEngine.Vector3 vector = (UnityEngine.Vector3)value;
		writer.WriteStartArray();
		writer.WriteValue(vector.x);
		writer.WriteValue(vector.y);
		writer.WriteValue(vector.z);
		writer.WriteEndArray();
	}
}
/// <summary>
/// Order is r, g, b, a as floats, not 0–255 bytes. Red is written as [1,0,0,1].
/// </summary>
public class ColorConverter : JsonConverter
{
	public override bool CanConvert(System.Type objectType)
	{
		return objectType == typeof(UnityEngine.Color);
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		Newtonsoft.Json.Linq.JToken jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
		if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
		{
			Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)jToken;
			if (jArray.Count == 4)
			{
				return new UnityEngine.Color(jArray[0].Value<float>(), jArray[1].Value<float>(), jArray[2].Value<float>(), jArray[3].Value<float>());
			}
		}
		return null;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		UnityEngine.Color color = (UnityEngine.Color)value;
		writer.WriteStartArray();
		writer.WriteValue(color.r);
		writer.WriteValue(color.g);
		writer.WriteValue(color.b);
		writer.WriteValue(color.a);
		writer.WriteEndArray();
	}
}
/// <summary>
/// Handles flags enums. A value that combines several named flags is written as a JSON array of
/// names, and a single name as a plain string. Reading accepts either form.
/// </summary>
public class ArrayEnumConverter : JsonConverter
{
	public bool CamelCaseText { get; set; }

	public ArrayEnumConverter()
	{
	}

	public ArrayEnumConverter(bool camelCaseText)
		: this()
	{
		CamelCaseText = camelCaseText;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if (value == null)
		{
			writer.WriteNull();
			return;
		}
		Enum @enum = (Enum)value;
		string text = @enum.ToString("G");
		System.Type type = @enum.GetType();
		string text2 = Newtonsoft.Json.Utilities.EnumUtils.ToEnumName(type, text, CamelCaseText);
		// Only a combined flags value yields a comma-separated name, so only that case becomes an
		// array.
		if (text2.Contains(","))
		{
			string[] content = text2.Split(',');
			Newtonsoft.Json.Linq.JArray jArray = new Newtonsoft.Json.Linq.JArray(content);
			jArray.WriteTo(writer);
		}
		else
		{
			writer.WriteValue(text2);
		}
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
		{
			if (!Newtonsoft.Json.Utilities.ReflectionUtils.IsNullableType(objectType))
			{
				throw Newtonsoft.Json.JsonSerializationException.Create(reader, Newtonsoft.Json.Utilities.StringUtils.FormatWith("Cannot convert null value to {0}.", System.Globalization.CultureInfo.InvariantCulture, objectType));
			}
			return null;
		}
		bool flag = Newtonsoft.Json.Utilities.ReflectionUtils.IsNullableType(objectType);
		System.Type type = (flag ? System.Nullable.GetUnderlyingType(objectType) : objectType);
		try
		{
			Newtonsoft.Json.Linq.JToken jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
			if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
			{
				Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)jToken;
				// Elements are OR-ed as int, so the enum's values must fit in an int. An empty
				// array reads as 0.
				int num = 0;
				for (int i = 0; i < jArray.Count; i++)
				{
					num |= (int)Newtonsoft.Json.Utilities.EnumUtils.ParseEnumName(jArray[i].ToString(), flag, type);
				}
				return Enum.ToObject(type, num);
			}
			// A plain string is parsed as a single enum name.
			if (reader.TokenType == JsonToken.String)
			{
				string text = reader.Value.ToString();
				return Newtonsoft.Json.Utilities.EnumUtils.ParseEnumName(text, flag, type);
			}
		}
		catch (Exception ex)
		{
			throw Newtonsoft.Json.JsonSerializationException.Create(reader, Newtonsoft.Json.Utilities.StringUtils.FormatWith("Error converting value {0} to type '{1}'.", System.Globalization.CultureInfo.InvariantCulture, Newtonsoft.Json.Utilities.MiscellaneousUtils.FormatValueForPrint(reader.Value), objectType), ex);
		}
		// Numbers and any other token that is neither an array nor a string end here with an
		// exception.
		throw Newtonsoft.Json.JsonSerializationException.Create(reader, Newtonsoft.Json.Utilities.StringUtils.FormatWith("Unexpected token {0} when parsing enum.", System.Globalization.CultureInfo.InvariantCulture, reader.TokenType));
	}

	public override bool CanConvert(System.Type objectType)
	{
		if (objectType == typeof(string[]))
		{
			return true;
		}
		System.Type type = (Newtonsoft.Json.Utilities.ReflectionUtils.IsNullableType(objectType) ? System.Nullable.GetUnderlyingType(objectType) : objectType);
		return type.IsEnum;
	}
}
/// <summary>
/// Writes x, y, width, height, not min and max corners. Any other shape reads as null.
/// </summary>
public class RectConverter : JsonConverter
{
	public override bool CanConvert(System.Type objectType)
	{
		return objectType == typeof(UnityEngine.Rect);
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		Newtonsoft.Json.Linq.JToken jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
		if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
		{
			Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)jToken;
			if (jArray.Count == 4)
			{
				return new UnityEngine.Rect(jArray[0].Value<float>(), jArray[1].Value<float>(), jArray[2].Value<float>(), jArray[3].Value<float>());
			}
		}
		return null;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		UnityEngine.Rect rect = (UnityEngine.Rect)value;
		writer.WriteStartArray();
		writer.WriteValue(rect.x);
		writer.WriteValue(rect.y);
		writer.WriteValue(rect.width);
		writer.WriteValue(rect.height);
		writer.WriteEndArray();
	}
}
public static class JsonHelper
{
	/// <summary>
	/// Shared serializer settings. With TypeNameHandling.Auto, "$type" is written only where the
	/// runtime type differs from the declared one, and names are resolved through
	/// JsonSerializationBinder.Instance. DefaultValueHandling.Ignore omits members equal to their
	/// default (0, false, null), so readers must tolerate missing fields. ArrayEnumConverter is not
	/// registered here.
	/// </summary>
	public static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
	{
		Converters = new List<JsonConverter>
		{
			new Vector2Converter(),
			new Vector3Converter(),
			new ColorConverter(),
			new RectConverter()
		},
		TypeNameHandling = TypeNameHandling.Auto,
		TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
		Binder = JsonSerializationBinder.Instance,
		DefaultValueHandling = DefaultValueHandling.Ignore
	};
}
