/*
 * Edits the localized texts of everything in a connection's model. Prepare fills the grid the view
 * assigned in this order: a column per culture, the merged application and user texts, and rows
 * for entities, lists, forms and actions; then it shows five groups. Grid edits set HasChanges.
 * Save writes only the dirty user texts, clears the grid's dirty state and has the localizer
 * prepare them again.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.Common;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.LocalizationGrid;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Editor of all localizations of a connection (entities, lists, forms, actions and generic
    /// keys). Save stores the edited user localizations and prepares the localizer again.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LocalizationEditorViewModel : DocumentViewModel
    {
        public LocalizationEditorViewModel()
        {
            this.Title = Properties.Resources.LocalizationEditor_Title;
            // Save depends only on pending edits. The connection type is checked neither here nor
            // in Save.
            this.SaveCommandBinding = new CommandBinding(ApplicationCommands.Save, (o, e) => this.Save(), (o, e) => { e.CanExecute = this.HasChanges; });
        }

        public CommandBinding SaveCommandBinding { get; private set; }

        /// <summary>
        /// The grid of the view, set by the view before Prepare.
        /// </summary>
        public LocalizationGridViewModel LocalizationGridViewModel { get; set; }

        public void Prepare(DataContextConnection dcc)
        {
            this.DataContextConnection = dcc;

            var grid = this.LocalizationGridViewModel;
            var model = dcc.DataContext.Model;
            // The grid is always editable here, whatever the connection type, unlike in the action
            // editor.
            grid.IsReadOnly = false;
            foreach (var culture in model.Cultures)
            {
                grid.Cultures.Add(new CultureColumn(culture.NonPrefixedName, culture.InvariantFriendlyName));
            }
            grid.MergeLocalizer(DefaultLocalizationManager.GetApplicationLocalizations(dcc.FullDataContext), DefaultLocalizationManager.GetUserLocalizations(dcc.FullDataContext));

            foreach (var entity in model.Entities)
            {
                grid.AddLocalizer(entity);
            }
            foreach (var view in model.EntityViews)
            {
                // Views are sorted by comparing TypeName with the full names of List and Form. A
                // view with any other type name gets no rows.
                if (view.TypeName == typeof(List).ToString())
                    grid.AddListLocalizer(view);
                else if (view.TypeName == typeof(Form).ToString())
                    grid.AddFormLocalizer(view);
            }
            foreach (var action in model.Actions)
            {
                grid.AddLocalizer(action);
            }
            // Resets the dirty state after all rows are loaded, so only later edits set
            // HasChanges.
            grid.ClearDirty();

            // The five groups are added in this order, with generic keys last.
            grid.DisplayRoot.Add(grid.Entities);
            grid.DisplayRoot.Add(grid.Lists);
            grid.DisplayRoot.Add(grid.Forms);
            grid.DisplayRoot.Add(grid.Actions);
            grid.DisplayRoot.Add(grid.GenericKeys);

            // Attached after ClearDirty, so loading cannot trigger it. It only ever sets
            // HasChanges to true.
            grid.PropertyChanged += (o, e) => { if (e.PropertyName == "Dirty" && grid.Dirty) this.HasChanges = true; };
        }

        public override void Save()
        {
            try
            {
                var context = this.DataContextConnection.FullDataContext;
                // Only user texts changed in the grid are written. PrepareLocalizations then has
                // the connection's localizer take them up before listeners are told.
                DefaultLocalizationManager.SaveDirtyUserLocalizations(context, this.LocalizationGridViewModel.UserSpecificLocalizer);
                this.LocalizationGridViewModel.ClearDirty();
                this.DataContextConnection.DataContext.Localizer.PrepareLocalizations(context);

                EventAggregator.Instance.GetEvent<LocalizationUpdatedEvent>().Publish(null);
                this.HasChanges = false;
            }
            catch (Exception ex)
            {
                // On failure HasChanges stays true, so Save remains enabled for a retry.
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }
    }
}
