using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xaml;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
  /// <summary>
  /// Interaction logic for InstallationGroupView.xaml
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public partial class InstallationGroupView : DocumentView
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="InstallationGroupView"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    [ImportingConstructor]
    public InstallationGroupView(InstallationGroupViewModel model): base(model)
    {
      // Registered before InitializeComponent so the markup can find the "ViewModel" resource
      // while it loads.
      Resources.Add("ViewModel", model);
      CommandBindings.Add(model.SaveCommandBinding);
      CommandBindings.Add(model.SaveAsCommandBinding);
      InitializeComponent();
      Model = model;
      DataContext = model;
      // Install and Uninstall share one handler and differ only in the flag passed to Change: true
      // for Install, false for Uninstall.
      CommandBindings.Add(new CommandBinding(AdministrationCommands.Install, (o, e) => ((InstallationGroupViewModel)Model).Change(true)));
      CommandBindings.Add(new CommandBinding(AdministrationCommands.Uninstall, (o, e) => ((InstallationGroupViewModel)Model).Change(false)));
    }

  }

  /// <summary>
  /// View model for the installation group
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public class InstallationGroupViewModel : SaveableScriptViewModel
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="InstallationGroupViewModel"/> class.
    /// </summary>
    public InstallationGroupViewModel()
    {
      DataContextConnection = AdministrationModule.DataContextConnection;
      Title = Properties.Resources.InstallationGroup_Title;
    }

    /// <summary>
    /// Saves as.
    /// </summary>
    public override void SaveAs()
    {
      var dialog = new SaveFileDialog { AddExtension = true, DefaultExt = ".xaml", Filter = Properties.Resources.InstallationGroup_SaveXamlFilter, Title = Properties.Resources.InstallationGroup_SaveXamlTitle };
      dialog.FileOk += (sender, e) => { };
      bool? dialogResult = dialog.ShowDialog();
      string filePath = dialog.FileName;
      // ShowDialog returns null or false when the user cancels, so only an explicit true writes
      // the file.
      if (dialogResult != null && (bool)dialogResult)
      {
        Save(filePath);
      }
    }

    /// <summary>
    /// Installs (true) or removes (false) the features of the installation group in the editor on
    /// the connection, in system mode, as the shell's feature commands do.
    /// </summary>
    public void Change(bool install)
    {
      try
      {
        var features = ((InstallationGroup)XamlServices.Parse(ScriptDocument.Text)).Components.OfType<Feature>().ToArray();
        var context = DataContextConnection.FullDataContext;
        context.EnableSystemMode();
        try
        {
          var manager = InstallationManager.Create(context, null, DaldaViaApplication.Current.DataModelLanguage);
          if (install)
            manager.ActivateAndInstallFeatures(features);
          else
            manager.RemoveFeatures(features, true);
        }
        finally
        {
          context.DisableSystemMode();
        }
        context.RefreshModel();
        EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(DataContextConnection.DataContext.Model);
        RadWindow.Alert(Properties.Resources.InstallationGroup_InstallSuccessful);
      }
      catch (Exception ex)
      {
        Logger.Write(LogLevel.Error, ex);
        ErrorDialog.ShowErrorMessage(Properties.Resources.InstallationGroup_InstallFailed, ex.ToString());
      }
    }
  }
}
