namespace DaldaVia.Data.JsonConverters
{
    using System.Collections.Generic;

    using DaldaVia.Data.DataModel;

    using Newtonsoft.Json;

    /// <summary>
    /// The anonymous result types of a select on the wire: an array of the JSON their model attributes name (each
    /// with its type); the default display property travels as its property's flag.
    /// </summary>
    public static class ModelEntityBaseJsonConverter
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });

        public static void WriteAnonymousTypeArray(JsonWriter writer, Model model, IEnumerable<ModelEntityBase> modelEntities)
        {
            writer.WriteStartArray();
            foreach (var modelEntity in modelEntities)
            {
                Serializer.Serialize(writer, modelEntity, typeof(ModelEntityBase));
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
                var modelEntity = Serializer.Deserialize<ModelEntityBase>(reader);
                modelEntity.RebuildContentMap();
                modelEntities.Add(modelEntity);
            }

            return modelEntities;
        }
    }
}
