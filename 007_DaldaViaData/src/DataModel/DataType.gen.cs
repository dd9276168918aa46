/*
 * Stores a sequence of EntityObject values in a binary column by turning them into XML and back.
 * Pack writes each object inside a single Root element as UTF-8 and hands those bytes, with the
 * blob key, to the BinaryProperty Pack. Unpack gets the plain bytes from the BinaryProperty
 * Unpack, loads them as an XML document, and rebuilds one EntityObject per child element of the
 * root, resolved against the nearest Model ancestor. ValidateValue accepts every value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Xaml;
using Newtonsoft.Json;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Properties;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.DataModel
{
	[DataType(typeof(IEnumerable<EntityObject>))]
	[Column(typeof(byte[]), SizePropertyName = "MaxStorageSize")]
	[DataContract()]
	[DefaultValue(new byte[]{})]
	public sealed class EntityObjectCollectionProperty : BinaryProperty
	{
		public EntityObjectCollectionProperty() : base() {}
		public EntityObjectCollectionProperty(EntityObjectCollectionProperty element) : base(element) {}
		public EntityObjectCollectionProperty(IEnumerable<KeyValuePair<object, object>> properties) : base(properties) {}
		
		// Properties
		public override Type DataType { get { return typeof(IEnumerable<EntityObject>); } }
		public override object ClrDefaultValue { get { return new byte[]{}; } }
		
		// Methods
		public override bool ValidateValue(object value, out string errorMessage) { errorMessage = null; return true; }
		protected internal override object Unpack(byte[] content, byte[] blobEncryptionKey) {
			// A null blob returns null before the base Unpack is called, so an unset value reads
			// back as null rather than as an empty list.
			if (content == null) return null;
			using (var stream = new MemoryStream((byte[])base.Unpack(content, blobEncryptionKey)))
			using(var reader = new StreamReader(stream))
			{
				var elementNodes = XDocument.Load(reader).Root.Elements();
			
				var result = new List<EntityObject>();
				foreach (XElement node in elementNodes.Cast<XElement>()) {
					// Each child element is turned back into its own XML string and deserialized
					// on its own, so the order of the stored elements is the order of the returned
					// list.
					result.Add(EntityObject.Deserialize(node.ToString(), null, this.FindAncestor<Model>()));
				}
				return result;
			}
		}
		
		protected internal override byte[] Pack(object content, byte[] blobEncryptionKey) {
			byte[] blob = null;
			// Anything that is not an IEnumerable<EntityObject>, null included, leaves blob null,
			// and that null is what reaches the base Pack.
			var result = content as IEnumerable<EntityObject>;
			if (result != null)
			{
				using (var stream = new MemoryStream())
				{
					var writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
					writer.WriteStartElement("Root");
			
					foreach (var element in result) {
						element.Serialize(writer, true);
					}
					writer.WriteEndElement();
					writer.Flush();
					stream.Close();
				
					// ToArray still returns the written bytes after a MemoryStream is closed,
					// which is why reading the buffer after Close works here.
					blob = stream.ToArray();
				}
			}
			return base.Pack(blob, blobEncryptionKey);
		}
	}
}
