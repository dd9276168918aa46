/*
 * Import request event whose payload wraps a single DataContext, set once in the constructor and
 * exposed read-only to the handler.
 */
using DaldaVia.Data;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class ImportEvent : CompositePresentationEvent<ImportEventArgs>
    {
    }

    public class ImportEventArgs
    {
        public ImportEventArgs(DataContext dataContext)
        {
            DataContext = dataContext;
        }

        public DataContext DataContext { get; private set; }
    }
}
