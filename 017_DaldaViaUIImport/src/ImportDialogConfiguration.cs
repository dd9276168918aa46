using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Import
{
    /// <summary>
    /// Configuration of an import dialog part: the id of the import definition it runs.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DataContract]
    public class ImportDialogConfiguration : ConfigurationViewModel
    {
        public static readonly DependencyProperty DefinitionIdProperty =
            DependencyProperty.Register("DefinitionId", typeof(string), typeof(ImportDialogConfiguration), new PropertyMetadata(null));

        private readonly ObservableCollection<KeyValuePair<string, string>> availableImportDefinitions = new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// The ImportDefinitionUuid of the definition, as text.
        /// </summary>
        [DataMember]
        public string DefinitionId
        {
            get { return (string)GetValue(DefinitionIdProperty); }
            set
            {
                SetValue(DefinitionIdProperty, value);
                OnPropertyChanged("DefinitionId");
            }
        }

        /// <summary>
        /// Id (key) and name (value) of each import definition of the connection, for the configuration view.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<KeyValuePair<string, string>> AvailableImportDefinitions
        {
            get { return availableImportDefinitions; }
        }

        public void LoadAvailableImportDefinitions(DataContextConnection connection)
        {
            // The view asks again when its connection or configuration changes; a definition is listed once.
            availableImportDefinitions.Clear();
            connection.DataContext.SelectAsync("From I In ImportDefinition Order By I.ImportDefinitionName Select I")
                .ObserveOnDispatcher()
                .Subscribe(
                    x =>
                    {
                        var definition = new KeyValuePair<string, string>(x.ObjectUuid.ToString(), (string)x.GetMember("ImportDefinitionName"));
                        if (!availableImportDefinitions.Contains(definition))
                        {
                            availableImportDefinitions.Add(definition);
                        }
                    },
                    ErrorDialog.ShowErrorMessage);
        }

        public override void Save()
        {
        }
    }

    /// <summary>
    /// Configuration of the import definition editor: the id of the definition it opens.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DataContract]
    public class ImportDefinitionViewConfiguration : ImportDialogConfiguration
    {
    }

    /// <summary>
    /// The editor's configuration view: the same choice of a definition as the import dialog's.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ImportDefinitionViewConfigurationView : ImportDialogConfigurationView
    {
    }
}
