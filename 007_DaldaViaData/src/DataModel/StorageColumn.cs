namespace DaldaVia.Data.DataModel
{
  using System;
  using System.Collections.ObjectModel;
  using System.Runtime.Serialization;

  /// <summary>
  /// A StorageColumn is responsible for handling the storage functionality for a property.
  /// </summary>
  [DataContract]
  public class StorageColumn
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="StorageColumn" /> class.
    /// These attribtues are used to distinguish system and platform specific storage columns.
    /// </summary>
    /// <param name="name">
    /// The name of the storage column.
    /// </param>
    /// <param name="dataType">
    /// The data-type of the mapping column.
    /// </param>
    /// <param name="ownership">
    /// The ownership of the mapping.
    /// </param>
    /// <param name="relationTarget">
    /// The relation target.
    /// </param>
    /// <param name="isLocalized">
    /// The flag identifies if this Column has to store localized information.
    /// </param>
    public StorageColumn(string name, Type dataType, Ownership ownership, ModelEntityBase relationTarget, bool isLocalized = false)
      : this(name, dataType, 0, 0, 0, ownership, relationTarget, isLocalized)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageColumn" /> class.
    /// </summary>
    /// <param name="name">
    /// The name of the storage column.
    /// </param>
    /// <param name="dataType">
    /// The data-type of the mapping column.
    /// </param>
    /// <param name="size">
    /// The size of the underlying storage mapping column.
    /// </param>
    /// <param name="precision">
    /// The precision of the mapping column.
    /// </param>
    /// <param name="scale">
    /// The scale of the mapping column
    /// </param>
    /// <param name="ownership">
    /// The ownership of the mapping.
    /// </param>
    /// <param name="relationTarget">
    /// The relation target.
    /// </param>
    /// <param name="isLocalized">
    /// The flag identifies if this Column has to store localized information.
    /// </param>
    public StorageColumn(string name, Type dataType, int size, byte precision, byte scale, Ownership ownership, ModelEntityBase relationTarget, bool isLocalized)
    {
      // DateTime fractional-second precision may not go above 7 digits.
      if (dataType == typeof(DateTime) && precision > 7)
      {
        throw new ArgumentOutOfRangeException("precision");
      }

      // Only these storage types are allowed; anything else, including nullable Guid or bool, is
      // rejected straight away.
      if (dataType != typeof(string) && dataType != typeof(Guid) && dataType != typeof(DateTime) && dataType != typeof(DateTime?) && dataType != typeof(bool) && dataType != typeof(decimal) && dataType != typeof(byte[]))
      {
        throw new ArgumentException("The specified type is not supported.", "dataType");
      }

      this.Name = name;
      this.DataType = dataType;
      this.Size = size;
      this.Precision = precision;
      this.Scale = scale;
      this.RelationTarget = relationTarget;
      // Starts empty; callers add the names of the entity properties that map to this column.
      this.EntityObjectProperties = new Collection<string>();

      this.Ownership = ownership;
      this.IsLocalized = isLocalized;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageColumn" /> class.
    /// Default constructor.
    /// </summary>
    public StorageColumn()
    {
    }

    /// <summary>
    /// Gets the name of this <see cref="StorageColumn" />.
    /// </summary>
    /// <value>
    /// Name of this <see cref="StorageColumn" />.
    /// </value>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the .NET data-type of the target underlying storage table column.
    /// </summary>
    /// <value>
    /// The data-type.
    /// </value>
    public Type DataType { get; private set; }

    /// <summary>
    /// Gets or sets the size of the target underlying storage table column for string/binary column types.
    /// </summary>
    /// <value>
    /// The size.
    /// </value>
    public int Size { get; set; }

    /// <summary>
    /// Gets or sets the precision of the target underlying storage table column.
    /// </summary>
    /// <value>
    /// The precision.
    /// </value>
    public byte Precision { get; set; }

    /// <summary>
    /// Gets or sets the scale of the target underlying storage table column.
    /// </summary>
    /// <value>
    /// The scale.
    /// </value>
    public byte Scale { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this storage column is stored on the Blob storage.
    /// </summary>
    /// <value>
    /// True, if this column is stored on the blob storage, false otherwise.
    /// </value>
    public bool IsStoredOnBlobStorage { get; set; }

    /// <summary>
    /// Gets the ownership of the property associated with this StorageColumn.
    /// </summary>
    /// <value>
    /// The ownership.
    /// </value>
    public Ownership Ownership { get; private set; }

    /// <summary>
    /// Gets the relation target.
    /// </summary>
    /// <value>
    /// The relation target.
    /// </value>
    public ModelEntityBase RelationTarget { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> represents a string.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is string; otherwise, <c>false</c>.
    /// </value>
    public bool IsString
    {
      get { return this.DataType == typeof(string); }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> represents a boolean.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is boolean; otherwise, <c>false</c>.
    /// </value>
    public bool IsBoolean
    {
      get { return this.DataType == typeof(bool); }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> represents a decimal.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is decimal; otherwise, <c>false</c>.
    /// </value>
    public bool IsDecimal
    {
      get { return this.DataType == typeof(decimal); }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> represents a date/datetime.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is date time; otherwise, <c>false</c>.
    /// </value>
    public bool IsDateTime
    {
      get { return this.DataType == typeof(DateTime) || this.DataType == typeof(DateTime?); }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> represents a guid.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is guid; otherwise, <c>false</c>.
    /// </value>
    public bool IsGuid
    {
      get { return this.DataType == typeof(Guid); }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> represents a binary type.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is binary; otherwise, <c>false</c>.
    /// </value>
    public bool IsBinary
    {
      get { return this.DataType == typeof(byte[]); }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> is of maximal size.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is max size; otherwise, <c>false</c>.
    /// </value>
    public bool IsMaxSize
    {
      get
      {
        // Int32.MaxValue is the marker for an unbounded string or binary column.
        return this.Size == Int32.MaxValue;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> is a system element.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a system element; otherwise, <c>false</c>.
    /// </value>
    public bool IsSystemElement
    {
      get
      {
        return this.Ownership == Ownership.System;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> is a application specific element.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is an application specific element; otherwise, <c>false</c>.
    /// </value>
    public bool IsApplicationSpecificElement
    {
      get
      {
        return this.Ownership == Ownership.ApplicationSpecific;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="StorageColumn" /> is a user element.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a user element; otherwise, <c>false</c>.
    /// </value>
    public bool IsUserElement
    {
      get
      {
        return this.Ownership == Ownership.User;
      }
    }

    /// <summary>
    /// Gets the names of mapped EntityObject properties.
    /// </summary>
    /// <value>
    /// The names of mapped EntityObject properties.
    /// </value>
    /// <remarks>
    /// For most columns, there is just a single property mapped to one column, which is not shared
    /// with another EntityObject property, e.g., e inside TimeBooking.haspartners. In this case, this
    /// collection returns. However, in subtyped entities, there might be multiple properties mapped to a
    /// single column, or in case of either/or mappings, some properties are not always mapped, if not
    /// important for the concrete EntityObject type, e.g., TimeCode.billablerate_id for the inline property or
    /// TimeCode.rate for the calculated property CustomerObjectRate.
    /// </remarks>
    public Collection<string> EntityObjectProperties { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is a relation.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a relation; otherwise, <c>false</c>.
    /// </value>
    public bool IsRelation
    {
      get
      {
        // A column counts as a relation column exactly when it has a target; the
        // three-argument-default constructor leaves it null.
        return this.RelationTarget != null;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this storage column is localized.
    /// </summary>
    /// <value><c>true</c> if this instance is localized; otherwise, <c>false</c>.</value>
    public bool IsLocalized { get; private set; }
  }
}
