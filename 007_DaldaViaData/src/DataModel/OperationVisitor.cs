namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Visitor over the pending model operations; each operation calls the overload of its kind.
    /// </summary>
    public abstract class OperationVisitor
    {
        public abstract void Visit(CreateOperation operation);

        public abstract void Visit(UpdateOperation operation);

        public abstract void Visit(DeleteOperation operation);
    }
}
