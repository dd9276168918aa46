namespace DaldaVia.Data.UndoRedo
{
	/// <summary>
	/// Base class for operations with scopes.
	/// </summary>
	public abstract class ScopeOperation : Operation
	{
	}
}
