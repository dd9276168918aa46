namespace DaldaVia.Data.DataModel
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Representes a create operation of a <see cref="ModelElement"/>.
  /// </summary>
  [DataContract]
  public sealed class CreateOperation : Operation
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CreateOperation"/> class.
    /// </summary>
    /// <param name="element">
    /// The element.
    /// </param>
    public CreateOperation(ModelElement element)
      : base(element)
    {
    }
    
    /// <summary>
    /// Called when the operation is accepted by a <see cref="OperationVisitor"/>.
    /// </summary>
    /// <param name="visitor">
    /// The visitor accepting this element.
    /// </param>
    public override void Accept(OperationVisitor visitor)
    {
      // Double dispatch: the visitor overload for CreateOperation is chosen here at compile time.
      visitor.Visit(this);
    }
  }
}
