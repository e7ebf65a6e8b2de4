/*
 * Supplies Json.NET converters that write Unity Vector2, Vector3, Color and Rect values as flat
 * number arrays and read them back. An enum converter writes flag combinations as arrays of names,
 * and a shared JsonSerializerSettings instance is provided. Each vector-like converter loads the
 * whole token and builds the struct only when it is an array of the exact component count;
 * otherwise it returns null. The enum converter maps between field names and EnumMember values in
 * both directions. Its failures are reported as JsonSerializationException with the reader's path
 * and line. The shared settings register the four vector-like converters but not the enum
 * converter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Vector2Converter : JsonConverter
{
	public override bool CanConvert(System.Type objectType)
	{
		return objectType == typeof(UnityEngine.Vector2);
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		// Loading the full token leaves the reader on the value's last token, as the serializer
		// expects after ReadJson, even when null is returned.
		Newtonsoft.Json.Linq.JToken jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
		if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
		{
			Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)jToken;
			if (jArray.Count == 2)
			{
				// An array such as [1.5, -2] becomes Vector2(1.5, -2), while arrays of another
				// length, objects and numbers fall through to null.
				return new UnityEngine.Vector2(jArray[0].Value<float>(), jArray[1].Value<float>());
			}
		}
		return null;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		// Written as [x, y], the same shape ReadJson accepts, so values round-trip.
		UnityEngine.Vector2 vector = (UnityEngine.Vector2)value;
		writer.WriteStartArray();
		writer.WriteValue(vector.x);
		writer.WriteValue(vector.y);
		writer.WriteEndArray();
	}
}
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
public class ArrayEnumConverter : JsonConverter
{
	/// <summary>
	/// When true, each written name goes through Json.NET camel-casing, so DarkRed becomes darkRed.
	/// Reading still accepts such names because the final Enum.Parse ignores case.
	/// </summary>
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
		// The "G" format joins flag combinations with ", ", so Read | Write gives "Read, Write".
		// ToEnumName then swaps in any EnumMember values.
		string enumText = @enum.ToString("G");
		System.Type type = @enum.GetType();
		string enumName = ToEnumName(type, enumText, CamelCaseText);
		// A comma marks a flag combination, which is written as a JSON array of the names, while a
		// single name is written as a plain string.
		if (enumName.Contains(","))
		{
			new Newtonsoft.Json.Linq.JArray(enumName.Split(',')).WriteTo(writer);
		}
		else
		{
			writer.WriteValue(enumName);
		}
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
		{
			// A JSON null is accepted only for a Nullable<T> target; for a plain enum it raises a
			// serialization error.
			if (Nullable.GetUnderlyingType(objectType) == null)
			{
				throw SerializationError(reader, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Cannot convert null value to {0}.", objectType));
			}
			return null;
		}
		bool isNullable = Nullable.GetUnderlyingType(objectType) != null;
		System.Type type = (isNullable ? System.Nullable.GetUnderlyingType(objectType) : objectType);
		try
		{
			Newtonsoft.Json.Linq.JToken jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
			if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Array)
			{
				Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)jToken;
				// Array elements are parsed one by one and OR-ed together as int. With Read = 1
				// and Write = 2, ["Read", "Write"] gives 3, which Enum.ToObject converts back to
				// the enum.
				int combined = 0;
				for (int i = 0; i < jArray.Count; i++)
				{
					combined |= (int)ParseEnumName(jArray[i].ToString(), isNullable, type);
				}
				return Enum.ToObject(type, combined);
			}
			// Any other token, such as a number, skips both branches and ends in the
			// unexpected-token error below.
			if (reader.TokenType == JsonToken.String)
			{
				return ParseEnumName(reader.Value.ToString(), isNullable, type);
			}
		}
		catch (Exception ex)
		{
			// Any exception from parsing is wrapped with the offending value, quoted when it is a
			// string, and the target type.
			throw SerializationError(reader, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Error converting value {0} to type '{1}'.", reader.Value == null ? "{null}" : reader.Value is string ? "\"" + reader.Value + "\"" : reader.Value.ToString(), objectType), ex);
		}
		throw SerializationError(reader, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected token {0} when parsing enum.", reader.TokenType));
	}

	// Stand-ins for Json.NET's internal EnumUtils.ToEnumName / ParseEnumName and JsonSerializationException.Create:
	// names follow [EnumMember(Value)] where given, flags are joined with ", ", errors carry the path.
	static string MemberName(System.Reflection.FieldInfo f)
	{
		var member = (System.Runtime.Serialization.EnumMemberAttribute)Attribute.GetCustomAttribute(f, typeof(System.Runtime.Serialization.EnumMemberAttribute));
		return member != null ? member.Value : f.Name;
	}

	static string ToEnumName(System.Type type, string text, bool camelCase)
	{
		return string.Join(", ", Array.ConvertAll(text.Split(','), n =>
		{
			// Each comma-separated piece is trimmed and looked up as a field, and a piece with no
			// matching field is kept as its trimmed text.
			var field = type.GetField(n.Trim());
			string name = field != null ? MemberName(field) : n.Trim();
			return camelCase ? new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy().GetPropertyName(name, false) : name;
		}));
	}

	static object ParseEnumName(string text, bool isNullable, System.Type type)
	{
		// An empty string reads as null only for nullable targets; for a plain enum it goes on to
		// Enum.Parse.
		if (text == string.Empty && isNullable) return null;
		var fields = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
		// Each piece is matched exactly against member names and replaced by its field name. For
		// example, "azure" on a field Blue marked [EnumMember(Value = "azure")] becomes "Blue".
		// Unmatched pieces pass through, and Enum.Parse matches them ignoring case.
		return Enum.Parse(type, string.Join(", ", Array.ConvertAll(text.Split(','), n => Array.Find(fields, f => MemberName(f) == n.Trim())?.Name ?? n.Trim())), true);
	}

	static JsonSerializationException SerializationError(JsonReader reader, string message, Exception ex = null)
	{
		var info = reader as IJsonLineInfo;
		bool hasLine = info != null && info.HasLineInfo();
		message = message.Trim() + (message.Trim().EndsWith(".") ? " " : ". ") + "Path '" + reader.Path + "'"
			+ (hasLine ? string.Format(System.Globalization.CultureInfo.InvariantCulture, ", line {0}, position {1}", info.LineNumber, info.LinePosition) : "") + ".";
		return new JsonSerializationException(message, reader.Path, hasLine ? info.LineNumber : 0, hasLine ? info.LinePosition : 0, ex);
	}

	public override bool CanConvert(System.Type objectType)
	{
		// Returns true for string[] and for any enum type, nullable or not.
		if (objectType == typeof(string[]))
		{
			return true;
		}
		System.Type type = (Nullable.GetUnderlyingType(objectType) != null ? System.Nullable.GetUnderlyingType(objectType) : objectType);
		return type.IsEnum;
	}
}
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
	/// One static, writable instance shared by all callers, so changing it affects all later
	/// serialisation. TypeNameHandling.Auto writes a $type entry with simple assembly names only
	/// where the runtime type differs from the declared one. Type names resolve through
	/// JsonSerializationBinder.Instance. DefaultValueHandling.Ignore omits members equal to their
	/// default.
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
