using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DaldaVia.Data.Export
{
	/// <summary>
	/// Options when exporting specified in links from url.
	/// </summary>
	public class ExportParameter
	{
		public ExportParameter()
		{
			Name = String.Empty;
			Operator = String.Empty;
			Value = String.Empty;
		}

		public ExportParameter(string name, string operator_, string value)
		{
			Name = name;
			Operator = operator_;
			Value = value;
		}

		public string Name { get; set; }
		public string Operator { get; set; }
		public string Value { get; set; }
	}
  
	public class ExportParameterSerializer
	{
		public static void WriteExportParameterArray(JsonWriter jsonWriter, IEnumerable<ExportParameter> parameters)
		{
			jsonWriter.WriteStartArray();

			foreach (var param in parameters)
			{
				jsonWriter.WriteStartArray();
				// Each parameter becomes a three-element array [name, operator, value]; a null
				// name or operator is written as an empty string, but a null value stays JSON
				// null.
				jsonWriter.WriteValue(param.Name ?? string.Empty);
				jsonWriter.WriteValue(param.Operator ?? string.Empty);

				if (param.Value != null)
					jsonWriter.WriteValue(param.Value);
				else
					jsonWriter.WriteNull();

				jsonWriter.WriteEndArray();
			}

			jsonWriter.WriteEndArray();
		}

		public static IEnumerable<ExportParameter> ReadExportParameterArray(JsonReader jsonReader)
		{
			var result = new List<ExportParameter>();
			// Collects scalar tokens in order; array tokens only track nesting, so the reader depends on
			// exactly three scalars per parameter and a stray or missing token shifts all
			// following triples.
			var items = new List<string>(3);
			var depth = jsonReader.TokenType == JsonToken.StartArray ? 1 : 0;

			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.String: items.Add(jsonReader.Value as string); break;
					case JsonToken.Null: items.Add(null); break;
          case JsonToken.EndArray: depth--; break;
          case JsonToken.StartArray: depth++; break;
				}

				if (jsonReader.TokenType == JsonToken.EndArray && depth <= 0)
					break;

				// Numbers, booleans and other token types are skipped, so a non-string value never
				// completes a triple.
				if (items.Count == 3)
				{
					result.Add(new ExportParameter(items[0], items[1], items[2]));
					items.Clear();
				}
			}

			return result;
		}
	}
}
