/*
 * Exports ITFSFactory for MEF composition; each Create call returns a new TFSWrapper.
 */
using System.ComponentModel.Composition;

namespace DaldaVia.SignalTracker.Core.TFS {
    [Export(typeof(ITFSFactory))]
    public class TFSFactory : ITFSFactory {
        public ITFS Create() {
            return new TFSWrapper();
        }
    }
}
