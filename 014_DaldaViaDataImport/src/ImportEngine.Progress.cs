using System;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Common;
using DaldaVia.Data.Import.Properties;
using System.Threading;
using DaldaVia.Data.QueryLanguage.Syntax;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.Data.Import
{
    // The rest of ImportEngine is built from ImportEngine.cs; this part keeps the 6-argument progress callback that ImportServiceClientLocal subscribes with.
    /// <summary>
    /// Generic engine for importing data into a <see cref="DataContext"/>.
    /// </summary>
    public abstract partial class ImportEngine
    {
        /// <summary>
        /// Represents the callback for the <see cref="ImportEngine.OnProgress"/> event about import progress.
        /// </summary>
        /// <param name="source">The import engine that generated the event.</param>
        /// <param name="worksheet">The name of the worksheet.</param>
        /// <param name="maximum">The maximum number of rows.</param>
        /// <param name="value">The current number of rows processed.</param>
        /// <param name="created">The number of rows in which new entities were created.</param>
        /// <param name="updated">The number of rows in which existing entities were updated.</param>
        public delegate void ProgressCallback(ImportEngine source, string worksheet, int maximum, int value, int created, int updated);

        /// <summary>
        /// Reports the progress.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="maximum">The maximum.</param>
        /// <param name="current">The current.</param>
        /// <param name="created">The created objects count.</param>
        /// <param name="updated">The updated objects count.</param>
        private void ReportProgress(string worksheet, int maximum, int current, int created, int updated)
        {
            if (this.OnProgress != null)
            {
                try
                {
                    this.OnProgress(this, worksheet, maximum, current, created, updated);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warning, ex, "An exception occurred while notifying OnProgress listeners.");
                }
            }
        }
    }
}
