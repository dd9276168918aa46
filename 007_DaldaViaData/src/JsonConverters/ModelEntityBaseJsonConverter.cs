namespace DaldaVia.Data.JsonConverters
{
    using System.Collections.Generic;
    using System.Xaml;

    using DaldaVia.Data.DataModel;

    using Newtonsoft.Json;

    /// <summary>
    /// The anonymous result types of a select on the wire: an array of their XAML.
    /// </summary>
    public static class ModelEntityBaseJsonConverter
    {
        public static void WriteAnonymousTypeArray(JsonWriter writer, Model model, IEnumerable<ModelEntityBase> modelEntities)
        {
            writer.WriteStartArray();
            foreach (var modelEntity in modelEntities)
            {
                writer.WriteValue(DaldaViaXamlServices.Save(modelEntity));
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Reads the array that follows the reader's position; each type gets its content map for entity objects.
        /// </summary>
        public static IEnumerable<ModelEntityBase> ReadAnonymousTypeArray(JsonReader reader, Model model)
        {
            var modelEntities = new List<ModelEntityBase>();
            reader.Read();
            if (reader.TokenType == JsonToken.Null)
            {
                return modelEntities;
            }

            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                var modelEntity = (ModelEntityBase)XamlServices.Parse((string)reader.Value);
                modelEntity.RebuildContentMap();
                modelEntities.Add(modelEntity);
            }

            return modelEntities;
        }
    }
}
