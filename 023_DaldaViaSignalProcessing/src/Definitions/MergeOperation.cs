/*
 * Names the two ways of combining inputs: Or and Union.
 */
namespace DaldaVia.SignalProcessing.Definitions
{
    public enum MergeOperation
    {
        Or, Union
    }
}
