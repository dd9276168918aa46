namespace DaldaVia.Data.DataModel
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Representes a delete operation of a <see cref="ModelElement"/>.
  /// </summary>
  [DataContract]
  public sealed class DeleteOperation : Operation
  {
    /// <summary>
    /// Parent of the given element.
    /// </summary>
    private ModelElement parentElement;

    /// <summary>
    /// Model which took part in creating the Operation.
    /// </summary>
    private Model model;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteOperation" /> class.
    /// </summary>
    /// <param name="element">
    /// The element.
    /// </param>
    /// <param name="parent">
    /// The parent.
    /// </param>
    /// <param name="model">
    /// The model which took part of the creation of the Operation.
    /// </param>
    public DeleteOperation(ModelElement element, ModelElement parent, Model model)
      : base(element)
    {
      // Parent is kept because the deleted element may no longer be linked to it once removed.
      this.parentElement = parent;
      // Model has no DataMember, so it is not part of the data-contract form and is null after
      // deserialization.
      this.model = model;
    }

    /// <summary>
    /// Gets or sets the parent of the associated element.
    /// </summary>
    /// <value>
    /// The parent.
    /// </value>
    [DataMember]
    public ModelElement ParentElement
    {
      get { return this.parentElement; }
      set { this.parentElement = value; }
    }

    /// <summary>
    /// Gets or sets the model.
    /// </summary>
    /// <value>
    /// The model.
    /// </value>
    public Model Model
    {
      get { return this.model; }
      set { this.model = value; }
    }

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
