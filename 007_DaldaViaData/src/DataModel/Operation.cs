namespace DaldaVia.Data.DataModel
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Reprsents a general data model operation which took place for a <see cref="ModelElement"/>.
  /// </summary>
  [DataContract]
  [KnownType(typeof(CreateOperation))]
  [KnownType(typeof(UpdateOperation))]
  [KnownType(typeof(DeleteOperation))]
  public abstract class Operation
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Operation"/> class.
    /// </summary>
    /// <param name="element">
    /// The element.
    /// </param>
    protected Operation(ModelElement element)
    {
      // The element is fixed at construction; derived classes cannot change it afterwards.
      this.Element = element;
    }

    /// <summary>
    /// Gets a operation element.
    /// </summary>
    /// <value>
    /// The element.
    /// </value>
    [DataMember]
    public ModelElement Element { get; private set; }

    /// <summary>
    /// Called when the operation is accepted by a <see cref="OperationVisitor"/>.
    /// </summary>
    /// <param name="visitor">
    /// The visitor accepting this element.
    /// </param>
    public abstract void Accept(OperationVisitor visitor);
  }
}
