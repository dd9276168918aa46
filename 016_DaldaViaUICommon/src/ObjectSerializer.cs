namespace DaldaVia.UI.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Text;
    using System.Xml;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The static object serializer, which serializes and deserializes objects into XML or strings.
    /// </summary>
    public static class ObjectSerializer
    {
        /// <summary>
        /// The list of common known types.
        /// </summary>
        private static List<Type> commonKnownTypes = new List<Type>
            {
                typeof(string),
                typeof(int),
                typeof(DateTime),
                typeof(TimeSpan),
                typeof(float),
                typeof(double)
            };

        /// <summary>
        /// Serializes an object to a string.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="serializationObject">The serialization object.</param>
        /// <param name="knownTypes">The known types.</param>
        /// <returns>The serialized string.</returns>
        public static string Serialize<T>(T serializationObject, IEnumerable<Type> knownTypes)
        {
            // Output is UTF-16 throughout. Deserialize reads with Encoding.Unicode, so the two
            // must stay in step.
            MemoryStream memoryStream = new MemoryStream();
            UnicodeEncoding byteEncoding = new UnicodeEncoding();

            XmlTextWriter textWritter = new XmlTextWriter(memoryStream, byteEncoding);

            // The contract comes from T, so Deserialize with T reads it back; a derived instance
            // needs its type among the known types. preserveObjectReferences is false, so an
            // object reached twice is written twice and a cycle fails.
            DataContractSerializer serializer = new DataContractSerializer(
                typeof(T),
                knownTypes.Union(commonKnownTypes),
                int.MaxValue,
                false,
                false,
                null);

            serializer.WriteObject(textWritter, serializationObject);
            // Closing the writer flushes its buffer into the stream first. ToArray still works on
            // a closed MemoryStream.
            textWritter.Close();
            memoryStream.Close();

            return byteEncoding.GetString(memoryStream.ToArray());
        }

        /// <summary>
        /// The text depends only on model content. Properties are sorted by name and model
        /// collections are keyed by item name, so two equal models give identical text. A null list
        /// excludes nothing.
        /// </summary>
        public static string ModelToText(Model model, IEnumerable<string> excludedPropertyNames = null)
        {
            // Repeated objects are written as $id/$ref. $type appears only where the runtime type
            // differs from the declared one. Assembly names are written without a version, so the
            // text does not change between builds.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ContractResolver = new OrderedContractResolver(excludedPropertyNames, true),
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                TypeNameHandling = TypeNameHandling.Auto,
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple
                ,
                ReferenceResolverProvider = () => new SequentialReferenceResolver()
            };
            // This converter is write-only, so text that contains model collections cannot be read
            // back with these settings.
            settings.Converters.Add(new OrderedModelCollectionConverter());

            return JsonConvert.SerializeObject(model, Newtonsoft.Json.Formatting.Indented, settings);
        }

        /// <summary>
        /// Deserializes an object from a string.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="deserializationObject">The serialized string.</param>
        /// <param name="knownTypes">The known types.</param>
        /// <returns>The deserialized object.</returns>
        public static T Deserialize<T>(string deserializationObject, IEnumerable<Type> knownTypes)
        {
            return (T)Deserialize(typeof(T), deserializationObject, knownTypes);
        }

        /// <summary>
        /// Deserializes an object of the given type from a string.
        /// </summary>
        /// <param name="type">The type of the object.</param>
        /// <param name="deserializationObject">The serialized string.</param>
        /// <param name="knownTypes">The known types.</param>
        /// <returns>The deserialized object.</returns>
        public static object Deserialize(Type type, string deserializationObject, IEnumerable<Type> knownTypes)
        {
            // This must use the same encoding as Serialize. The quotas are at their maximum, so
            // anything Serialize can write can be read back.
            XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(
                new MemoryStream(Encoding.Unicode.GetBytes(deserializationObject)),
                Encoding.Unicode,
                XmlDictionaryReaderQuotas.Max,
                null);

            // It uses the same known types and options as Serialize, so anything written there
            // resolves here.
            DataContractSerializer serializer = new DataContractSerializer(
                type,
                knownTypes.Union(commonKnownTypes),
                int.MaxValue,
                false,
                false,
                null);

            return serializer.ReadObject(reader);
        }

        /// <summary>
        /// Ignores the type's opt-in markup and sorts properties, so output depends on neither
        /// declaration order nor attributes.
        /// </summary>
        class OrderedContractResolver : DefaultContractResolver
        {
            public OrderedContractResolver(IEnumerable<string> excludedPropertyNames, bool forceOptOut)
            {
                ForceOptOut = forceOptOut;
                if (excludedPropertyNames != null)
                {
                    ExcludedProperties = new HashSet<string>(excludedPropertyNames);
                }
            }

            private bool ForceOptOut { get; set; }

            private HashSet<string> ExcludedProperties { get; set; }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // With OptOut every public member is written unless explicitly ignored, even on
                // types that opt in.
                var props = base.CreateProperties(type, ForceOptOut ? MemberSerialization.OptOut : memberSerialization);

                if (ExcludedProperties != null)
                {
                    // Exclusion matches the JSON property name, which may differ from the member
                    // name.
                    props = props.Where(p => !ExcludedProperties.Contains(p.PropertyName)).ToList();
                }

                // Sorting uses the current culture's string comparison.
                props = props.OrderBy(p => p.PropertyName).ToList();
                return props;
            }
        }

        private class SequentialReferenceResolver : IReferenceResolver
        {
            private Dictionary<string, object> referencesByKey = new Dictionary<string, object>();

            private Dictionary<object, string> referencesByValue = new Dictionary<object, string>();

            public void AddReference(object context, string reference, object value)
            {
                // A reference id may be registered only once. A repeat throws rather than
                // replacing the earlier object.
                if (this.referencesByKey.ContainsKey(reference))
                {
                    throw new ArgumentException(string.Format("Key '{0}' already contained", reference));
                }

                this.referencesByKey.Add(reference, value);
                // Value lookup uses the objects' own Equals and GetHashCode, so two distinct but
                // equal objects map to one entry and adding the second throws.
                this.referencesByValue.Add(value, reference);
            }

            public bool IsReferenced(object context, object value)
            {
                return this.referencesByValue.ContainsKey(value);
            }

            public string GetReference(object context, object value)
            {
                string reference;
                if (!this.referencesByValue.TryGetValue(value, out reference))
                {
                    reference = (this.referencesByKey.Count + 1).ToString();
                    this.AddReference(context, reference, value);
                }

                return reference;
            }

            public object ResolveReference(object context, string reference)
            {
                return this.referencesByKey[reference];
            }
        }

        private class OrderedModelCollectionConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(ModelCollection<>);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Every item must be a NamedDynamicObject or the cast throws. Duplicate names
                // yield duplicate keys.
                var items = ((IList)value).Cast<NamedDynamicObject>().OrderBy(e => e.Name).ToArray();

                // The collection is written as an object keyed by item name in sorted order, e.g.
                // items "b", "a" become {"a": …, "b": …}.
                writer.WriteStartObject();
                foreach (var item in items)
                {
                    writer.WritePropertyName(item.Name);
                    serializer.Serialize(writer, item);
                }
                writer.WriteEndObject();
            }
        }
    }
}
