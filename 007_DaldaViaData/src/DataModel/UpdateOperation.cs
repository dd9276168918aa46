namespace DaldaVia.Data.DataModel
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Representes an update operation of a <see cref="ModelElement"/>.
  /// </summary>
  [DataContract]
  public sealed class UpdateOperation : Operation
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateOperation"/> class.
    /// </summary>
    /// <param name="element">
    /// The element.
    /// </param>
    public UpdateOperation(ModelElement element)
      : base(element)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateOperation"/> class.
    /// </summary>
    /// <param name="element">
    /// The element.
    /// </param>
    /// <param name="propertyName">
    /// Name of the property.
    /// </param>
    /// <param name="value">
    /// The value.
    /// </param>
    public UpdateOperation(ModelElement element, string propertyName, object value)
      : base(element)
    {
      // Name and value of the changed property; the one-argument constructor leaves both null.
      this.PropertyName = propertyName;
      this.Value = value;
    }

    /// <summary>
    /// Gets or sets the name of the property that has been updated.
    /// </summary>
    /// <value>
    /// The name of the property.
    /// </value>
    public string PropertyName { get; set; }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    public object Value { get; set; }

    /// <summary>
    /// Called when the operation is accepted by a <see cref="OperationVisitor"/>.
    /// </summary>
    /// <param name="visitor">
    /// The visitor accepting this element.
    /// </param>
    public override void Accept(OperationVisitor visitor)
    {
      visitor.Visit(this);
    }
  }
}
