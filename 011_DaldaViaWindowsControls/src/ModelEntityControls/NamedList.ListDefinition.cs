/*
 * Keeps the list definition shown by the control and offers static helpers for it. Setting
 * InternalList parses an escaped copy of its text into CurrentList, then rebuilds ResultViews as a
 * selected default list view plus a print view before custom report views are added. The helpers
 * escape angle brackets inside quoted values, check read permission on a named entity view, find
 * the first enabled read permission that fails, and build a default list. CancelQueryExecution
 * signals the query's cancellation source when one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using DaldaVia.Windows.Controls.Reporting;
using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls.ModelEntityControls;
using Telerik.Windows.Controls;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common.Tracing;
using System.Windows.Markup;
using System.Text.RegularExpressions;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        private DaldaVia.Data.DataModel.View.List InternalList
        {
            get
            {
                return this.internalList;
            }

            set
            {
                this.internalList = value;
                // CurrentList is a separate object parsed from the new list's string form; quoted
                // values are escaped first so a < or > inside an attribute does not break the XAML
                // parse.
                this.CurrentList = (List)XamlReader.Parse(EncodeListConfiguration(this.InternalList.ToString()));

                // The selected view's index is taken before Clear. If no view is selected, IndexOf
                // gets null and yields -1.
                ResultViewBase selectedView = this.ResultViews.FirstOrDefault(v => v.IsSelected);
                int oldIndex = this.ResultViews.IndexOf(selectedView);

                this.ResultViews.Clear();

                // The default list view always goes in at index 0 and starts selected.
                this.ResultViews.Add(new Windows.Controls.ModelEntityControls.ResultViews.ListView { Name = Properties.Resources.NamedList_DefaultView, List = this.InternalList, IsDefaultListView = true, IsSelected = true });
                this.ResultViews.Add(new ReportingServicesView { Name = Properties.Resources.NamedList_PrintView });
                // Receives the index the selected view had before the rebuild.
                UpdateCustomReportViews(null, oldIndex);
            }
        }

        private List CurrentList
        {
            get;
            set;
        }

        /// <summary>
        /// Ignores its argument and returns true for every event.
        /// </summary>
        public static bool TrueMethod(ModelEntityDataUpdatedEventArgs eventArgs)
        {
            return true;
        }

        public static string EncodeListConfiguration(string configuration)
        {
            string encodedConfiguration = configuration;
            // Matches each double-quoted run of one or more characters. For example, "a<b" becomes
            // "a&lt;b". Empty quotes are not matched and stay unchanged.
            MatchCollection matches = Regex.Matches(configuration, @"""([^""])+""");
            foreach (Match match in matches)
            {
                string encodedValue = match.Value.Replace("<", "&lt;").Replace(">", "&gt;");
                // Replace acts on every occurrence in the whole string, so a quoted value that
                // appears twice is encoded in one pass and the later identical match finds nothing
                // left to change.
                encodedConfiguration = encodedConfiguration.Replace(match.Value, encodedValue);
            }

            return encodedConfiguration;
        }

        public static bool HasPermission(IDataContext dataContext, string listName)
        {
            // Returns false when the model has no view of that name; otherwise all of the view's
            // permissions are evaluated together for Read on a model entity.
            if ((dataContext.Model.EntityViews.Contains(listName)) && PermissionEvaluator.HasPermissionForGivenPermissionTarget(
                dataContext.Model.EntityViews[listName].Permissions.ToArray(),
                PermissionTarget.ModelEntity,
                dataContext.Environment,
                PermissionType.Read))
            { return true; }

            return false;
        }

        public static Permission FailingPermission(IDataContext dataContext, string listName)
        {
            if (dataContext.Model.EntityViews.Contains(listName))
            {
                // Only enabled Read permissions are tested, each on its own, and the first failing
                // one in model order is returned. Null means the view is missing or every
                // permission passed.
                Permission[] permissions = dataContext.Model.EntityViews[listName].Permissions.Where(p => (!p.IsDisabled) && (p.AccessType == PermissionType.Read)).ToArray();
                foreach (Permission permission in permissions)
                {
                    if (!PermissionEvaluator.HasPermissionForGivenPermissionTarget(new Permission[] { permission }, PermissionTarget.ModelEntity, dataContext.Environment, PermissionType.Read))
                    { return permission; }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a default list by a model entity.
        /// </summary>
        /// <param name="modelEntity">Model entity for which the list is built.</param>
        /// <param name="connection">Connection to the database.</param>
        /// <returns>A default list.</returns>
        public static DaldaVia.Data.DataModel.View.List BuildDefaultList(ModelEntityBase modelEntity, DataContextConnection connection)
        {
            // The three remaining arguments are passed as null.
            return BuildDefaultList(modelEntity, connection, null, null, null);
        }

        /// <summary>
        /// Cancels the query execution.
        /// </summary>
        public void CancelQueryExecution()
        {
            // The source is null until a query has created one, so there is nothing to cancel
            // before then.
            if (this.queryCancellationTokenSource != null)
                this.queryCancellationTokenSource.Cancel();
        }
    }
}
