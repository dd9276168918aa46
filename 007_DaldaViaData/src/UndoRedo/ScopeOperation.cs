/*
 * Common base that lets the scope scans filter begin and end markers together.
 */
namespace DaldaVia.Data.UndoRedo
{
    public abstract class ScopeOperation : Operation
    {
    }
}
