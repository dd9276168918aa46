namespace DaldaVia.Data.DataModel
{
  using System;

  /// <summary>
  /// Specifies that a property is mapped via storage columns.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public sealed class SchemaDatabaseMappingAttribute : Attribute
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SchemaDatabaseMappingAttribute" /> class.
    /// </summary>
    /// <param name="schemaDatabaseColumn">
    /// The schema database column.
    /// </param>
    public SchemaDatabaseMappingAttribute(SchemaDatabaseColumn schemaDatabaseColumn)
    {
      // Only stores the column; AllowMultiple is false, so a property has at most one mapping.
      this.SchemaDatabaseColumn = schemaDatabaseColumn;
    }

    /// <summary>
    /// Gets the attributes the schema database column.
    /// </summary>
    /// <value>
    /// The schema database column.
    /// </value>
    public SchemaDatabaseColumn SchemaDatabaseColumn { get; private set; }
  }
}
