/*
 * Write-only Json.NET converters: enums become their names, Vector2, Vector3 and Vector3L become
 * objects holding only their x, y and z members, and int is written through a long. Each has
 * CanRead false, so when reading, Json.NET uses its default handling and never reaches ReadJson,
 * which throws. Each CanConvert matches one exact type.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace GARVINOR.Plugins.JsonDotNet
{
	using Json = Newtonsoft.Json;
	using Vector3L = GARVINOR.Plugins.Vector.Vector3L;
	
	/// <summary>
	/// Writes a T value as the text of ToString, so a value named Red becomes "Red" rather than its
	/// number; a flag combination gives "A, B" and an undefined value gives its number as text.
	/// </summary>
	public class EnumConverter<T>:Json.JsonConverter//http://stackoverflow.com/questions/20816365/why-does-jsonconvert-serializeobject-change-enums-to-numbers
	{
		public override void WriteJson(Json.JsonWriter writer, object value, Json.JsonSerializer serializer)
		{
			T enumVal = (T)value;
			writer.WriteValue(enumVal.ToString());
		}

		public override object ReadJson(Json.JsonReader reader, Type objectType, object existingValue, Json.JsonSerializer serializer)
		{
			throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
		}

		/// <summary>
		/// False tells Json.NET to skip this converter when reading, so ReadJson above is never
		/// called.
		/// </summary>
		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanConvert(System.Type objectType)
		{
			// Exact type match, so Nullable<T> and other types fall through to default handling.
			return objectType == typeof(T);
		}
	}

	public class Vector2Converter:Json.JsonConverter//http://stackoverflow.com/questions/20816365/why-does-jsonconvert-serializeobject-change-enums-to-numbers
	{
		public override void WriteJson(Json.JsonWriter writer, object value, Json.JsonSerializer serializer)
		{
			Vector2 vect= (Vector2)value;
			// Only the two components are written, e.g. (1.5, 2) becomes {"x":1.5,"y":2}; other
			// Vector2 properties are left out.
			JObject o = new JObject { { "x", vect.x }, { "y", vect.y } };
			o.WriteTo(writer);
		}
	
		public override object ReadJson(Json.JsonReader reader, Type objectType, object existingValue, Json.JsonSerializer serializer)
		{
			throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType==typeof(Vector2);
		}
	}

	public class Vector3Converter:Json.JsonConverter//http://stackoverflow.com/questions/20816365/why-does-jsonconvert-serializeobject-change-enums-to-numbers
	{
		public override void WriteJson(Json.JsonWriter writer, object value, Json.JsonSerializer serializer)
		{
			Vector3 vect= (Vector3)value;
			// Same shape as Vector2 with z added: (1, 2, 3) becomes {"x":1,"y":2,"z":3}.
			JObject o = new JObject { { "x", vect.x }, { "y", vect.y }, { "z", vect.z } };
			o.WriteTo(writer);
		}
	
		public override object ReadJson(Json.JsonReader reader, Type objectType, object existingValue, Json.JsonSerializer serializer)
		{
			throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType==typeof(Vector3);
		}
	}
	
	public class Vector3LConverter:Json.JsonConverter//http://stackoverflow.com/questions/20816365/why-does-jsonconvert-serializeobject-change-enums-to-numbers
	{
		public override void WriteJson(Json.JsonWriter writer, object value, Json.JsonSerializer serializer)
		{
			// Writes the x, y and z members of Vector3L as they are, whatever their numeric type.
			Vector3L vect= (Vector3L)value;
			JObject o = new JObject { { "x", vect.x }, { "y", vect.y }, { "z", vect.z } };
			o.WriteTo(writer);
		}
	
		public override object ReadJson(Json.JsonReader reader, Type objectType, object existingValue, Json.JsonSerializer serializer)
		{
			throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType==typeof(Vector3L);
		}
	}
	
	/// <summary>
	/// Matches int; 42 is written as 42, the number being widened to long before writing.
	/// </summary>
	public class sLongConverter:Json.JsonConverter//http://stackoverflow.com/questions/20816365/why-does-jsonconvert-serializeobject-change-enums-to-numbers
	{
		public override void WriteJson(Json.JsonWriter writer, object value, Json.JsonSerializer serializer)
		{
			int i= (int)value;
			writer.WriteValue((long)i);
		}
	
		public override object ReadJson(Json.JsonReader reader, Type objectType, object existingValue, Json.JsonSerializer serializer)
		{
			throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType==typeof(int);
		}
	}
}
