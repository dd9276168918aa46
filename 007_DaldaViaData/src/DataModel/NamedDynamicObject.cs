using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DaldaVia.Data.JsonConverters;

namespace DaldaVia.Data.DataModel
{
	/// <summary>
	///     base class for all elements with a name, like reference frames, signals etc.
	/// </summary>
	[DataContract]
	[KnownType(typeof (ModelElement))]
	[JsonObject(MemberSerialization.OptIn)]
	public class NamedDynamicObject :	DynamicObject, INotifyPropertyChanged
	{
		/// <summary>
		/// The field is written only by data contract serialization. Json ignores it and uses the
		/// Name property instead, which is ordered first.
		/// </summary>
		[DataMember]
		[JsonIgnore]
		private string name;

		/// <summary>
		///     Initializes a new instance of the <see cref="NamedDynamicObject" /> class.
		/// </summary>
		protected NamedDynamicObject()
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="NamedDynamicObject" /> class.
		/// </summary>
		/// <param name="properties">The properties.</param>
		protected NamedDynamicObject(IEnumerable<KeyValuePair<object, object>> properties)
			: base(properties)
		{
		}

		/// <summary>
		///     Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///     Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[DataMember]
		[DefaultValue(null)]
		[JsonProperty]
		[JsonOrderedProperty(0)]
		public virtual string Name
		{
			get { return name; }
			set
			{
				// The notification is raised on every set, even when the value is unchanged.
				name = value;
				OnPropertyChanged("Name");
			}
		}

		/// <summary>
		///     Raises the <see cref="PropertyChanged" /> event.
		/// </summary>
		/// <param name="propertyName">Name of the changed property.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			// Raising is skipped when there are no subscribers.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
