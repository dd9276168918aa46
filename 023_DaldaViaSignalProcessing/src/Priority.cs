/*
 * Three priority levels, ordered from Low to High.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace DaldaVia.SignalProcessing
{
    public enum Priority
    {
        Low, Normal, High
    }
}
