/*
 * Shows a modal list of entities sorted by localized friendly name and allows multiple selection.
 * The chosen entities are passed to the callback, or null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Import.Views
{
    /// <summary>
    /// Lets the user pick entities, listed by localized name; the callback gets them, or null when the dialog is
    /// closed without a selection.
    /// </summary>
    public static class ModelEntityChooser
    {
        public static void ShowDialog(IEnumerable<ModelEntityBase> entities, Action<ModelEntityBase[]> selected, NameLocalizer localizer)
        {
            var list = new ListBox
            {
                SelectionMode = SelectionMode.Extended,
                DisplayMemberPath = "FriendlyName",
                ItemsSource = entities.Select(e => new LocalizedModelElement<ModelEntityBase>(e, localizer)).OrderBy(e => e.FriendlyName).ToArray(),
                Height = 300
            };
            var window = new ModalWindow { Title = Properties.Resources.ModelEntityChooser_SelectEntities };
            var select = new Button { Content = Properties.Resources.ModelEntityChooser_Select, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 5, 0, 0) };
            // The dialog closes with true only if something is selected. Clicking Select with an
            // empty selection sets the result to false.
            select.Click += (s, e) => window.DialogResult = list.SelectedItems.Count > 0;
            var panel = new DockPanel { Margin = new Thickness(5) };
            DockPanel.SetDock(select, Dock.Bottom);
            panel.Children.Add(select);
            panel.Children.Add(list);
            window.Content = panel;
            window.ShowDialog();

            var chosen = list.SelectedItems.Cast<LocalizedModelElement<ModelEntityBase>>().Select(e => e.Element).ToArray();
            // The callback is called exactly once. It receives null unless the dialog result is
            // true and at least one entity is selected.
            selected(window.DialogResult == true && chosen.Length > 0 ? chosen : null);
        }
    }
}
