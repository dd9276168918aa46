/*
 * Declares an import event whose args carry only the DataContext to import into. The value is set
 * in the constructor and cannot change after that.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Events
{
    public class ImportEvent : CompositePresentationEvent<ImportEventArgs>
    {
    }

    public class ImportEventArgs
    {
        public ImportEventArgs(DataContext dataContext)
        {
            this.DataContext = dataContext;
        }

        public DataContext DataContext { get; private set; }
    }
}
