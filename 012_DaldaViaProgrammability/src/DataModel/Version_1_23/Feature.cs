/*
 * Defines upgrade batches that add localizations, entity views, saved report records and a
 * navigation command to an application data model. CreateBatches hands out the three batch
 * methods, of which only the last two have bodies. Each of these two first fills and saves
 * localizations and saves the model, then looks up existing records by a fixed Guid or name and
 * creates them only when absent, so a repeated run updates records in place. A report is written
 * only when both its owning entity view and its report definition are found.
 */
using DaldaVia.Data;
using DaldaVia.Data.Install;
using DaldaVia.Data.QueryLanguage;
using System.Collections.Generic;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_23 {
  [Feature("698C460B-E1CC-460A-9ABB-34E9FF87E94A", "Minor changes for 1.23.", false)]
  public class Feature {
    [Batch("67E3CB2B-50F1-4D2C-A25F-E78016BC95E9", BatchMode.Always)]
    public static void AddEntityViewReport(BatchParameters parameters) {
    }//Method

    [Batch("791EB055-D40D-45AA-B9CC-E5155AFA0FDC", BatchMode.Always)]
    public static void AddTimeReportList(BatchParameters parameters) {
      var model = parameters.Model;
      DataContext dataContext = parameters.DataContext;

      // Loads the stored application localizations, lets each localization class add its keys,
      // then writes them back; the friendly names set below refer to these keys through Translate
      // expressions.
      var applicationLocalizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
      Localization.Entities.SetLocalizations(applicationLocalizer);
      Localization.GenericKeys.SetLocalizations(applicationLocalizer);
      Localization.NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(applicationLocalizer);
      DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, applicationLocalizer);


      // Creates missing entity views and updates changed ones before the lookup below, which
      // searches for APP_DefaultTimeReportList by name.
      EntityViews.EntityViewDefinitions.CreateEntityViewsThatDoNotExist(parameters.Model);
      EntityViews.EntityViewDefinitions.UpdateAllChanged(parameters.Model);

      // Saves the model before any object is queried or created against its entities.
      dataContext.SaveModel(model);

      #region Time report ('All reports' component)
      // Fixed report key: the lookup finds a record from an earlier run, and a new record is
      // created with this same Guid so the next run finds it.
      System.Guid reportId = new System.Guid("7DD35F33-D2C1-49ED-B341-D2C2250E7A49");
      EntityObject report = dataContext.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", new[] { new QueryParameter("@Rid", reportId) });
      EntityObject timeReportEntityView = dataContext.SelectSingle("From V In EntityView Where V.EntityViewName = 'APP_DefaultTimeReportList' Select V");
      byte[] reportDefinition = null;
      // If the view is missing or no APP_TimeReport definition is returned, the whole report step
      // is skipped without error.
      if(timeReportEntityView != null && Reports.ReportDefinitions.GetDefinition("APP_TimeReport", out reportDefinition)) {
        if(report == null) {
          report = model.Entities["APP_EntityViewReport"].CreateEntityObject<EntityObject>(reportId, null);
          // Only a record created here is marked new; a found record keeps its identity and is
          // overwritten by the members below.
          report.MarkAsNew(true);
        }
        report.SetMember("EntityViewReportInvariantFriendlyName", "=:Translate('Report.APP_TimeReport.Name')");
        report.SetMember("EntityView", timeReportEntityView);
        report.SetMember("SortOrder", 0);
        report.SetMember("ReportDefinition", reportDefinition);
        dataContext.SaveObject(report);
      }
      #endregion

      #region Time report navigation command
      // May return null, in which case the command below is saved with no navigation section,
      // since that assignment is unconditional.
      EntityObject overtimeSection = dataContext.SelectSingle("From U In SYS_NavigationSection Where U.SYS_NavigationSectionName = 'Overtime' And U.SYS_UIModule.SYS_UIModuleName = 'UserManagement' Select U");
      // Declared dynamic so the properties below can be set by name; matching on name within the
      // UserManagement module makes a rerun update this command rather than add another.
      dynamic timeReportCommand = dataContext.SelectSingle("From U In SYS_NavigationCommand Where U.SYS_NavigationCommandName = 'TimeReport' And U.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'UserManagement' Select U");
      if(timeReportCommand == null)
      {
        timeReportCommand = model.Entities["SYS_NavigationCommand"].CreateEntityObject<EntityObject>();
      }

      timeReportCommand.NavigationCommandName = "TimeReport";
      timeReportCommand.NavigationCommandInvariantFriendlyName = "=:Translate('Report.APP_TimeReport.Name')";
      timeReportCommand.SortOrder = 60;
      timeReportCommand.ApplicationPartTypeName = "DaldaVia.Windows.Controls.ModelEntityControls.NamedList";
      timeReportCommand.NavigationSection = overtimeSection;

      // The list named here is the same entity view that the time report above is attached to.
      timeReportCommand.Configuration = "<NamedListConfiguration ListName=\"APP_DefaultTimeReportList\" ModelEntityNameSelected=\"False\" xmlns=\"http://www.daldavia.com/2009/ui/controls\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" />";

      dataContext.SaveObject(timeReportCommand);
      #endregion
    }//Method

    [Batch("7E00A49E-502E-40D0-95EF-0E728356C763", BatchMode.Always)]
    public static void AddInvoiceReports(BatchParameters parameters) {
      var model = parameters.Model;
      DataContext dataContext = parameters.DataContext;

      var applicationLocalizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
      Localization.Entities.SetLocalizations(applicationLocalizer);
      Localization.GenericKeys.SetLocalizations(applicationLocalizer);
      DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, applicationLocalizer);

      // Unlike the time-report batch, this one runs no entity-view step, so each report below
      // depends on APP_DefaultInvoiceList already existing.
      dataContext.SaveModel(model);

      System.Guid reportId;
      EntityObject report;
      EntityObject reportOwner;
      byte[] reportDefinition;

      #region Revenue 'per month' (of 'All reports' component)
      // Same lookup, create and overwrite pattern as the time report, keyed by this Guid and the
      // APP_SalesTrend definition.
      reportId = new System.Guid("662609AE-5C8C-4FAF-AE1F-AEAE13631007");
      report = dataContext.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", new[] { new QueryParameter("@Rid", reportId) });
      reportOwner = dataContext.SelectSingle("From V In EntityView Where V.EntityViewName = 'APP_DefaultInvoiceList' Select V");
      reportDefinition = null;
      if(reportOwner != null && Reports.ReportDefinitions.GetDefinition("APP_SalesTrend", out reportDefinition)) {
        if(report == null) {
          report = model.Entities["APP_EntityViewReport"].CreateEntityObject<EntityObject>(reportId, null);
          report.MarkAsNew(true);
        }
        report.SetMember("EntityViewReportInvariantFriendlyName", "=:Translate('Report.APP_SalesTrend.Name')");
        report.SetMember("EntityView", reportOwner);
        report.SetMember("SortOrder", 0);
        report.SetMember("ReportDefinition", reportDefinition);
        dataContext.SaveObject(report);
      }
      #endregion

      #region Revenue per 'customer' (of 'All reports' component)
      // Second report on the same invoice view; the view is queried again rather than reused from
      // the previous region.
      reportId = new System.Guid("072C402F-677A-4D5D-859A-E4D8B1C29AE7");
      report = dataContext.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", new[] { new QueryParameter("@Rid", reportId) });
      reportOwner = dataContext.SelectSingle("From V In EntityView Where V.EntityViewName = 'APP_DefaultInvoiceList' Select V");
      reportDefinition = null;
      if(reportOwner != null && Reports.ReportDefinitions.GetDefinition("APP_RevenuePerCustomer", out reportDefinition)) {
        if(report == null) {
          report = model.Entities["APP_EntityViewReport"].CreateEntityObject<EntityObject>(reportId, null);
          report.MarkAsNew(true);
        }
        report.SetMember("EntityViewReportInvariantFriendlyName", "=:Translate('Report.APP_RevenuePerCustomer.Name')");
        report.SetMember("EntityView", reportOwner);
        // Gets 1 where the sales trend report on the same view gets 0, giving the two reports
        // distinct sort values.
        report.SetMember("SortOrder", 1);
        report.SetMember("ReportDefinition", reportDefinition);
        dataContext.SaveObject(report);
      }
      #endregion
    }//Method

    /// <summary>
    /// The array keeps the list order: the empty batch, then the time-report batch, then the
    /// invoice-report batch.
    /// </summary>
    public static BatchDelegate[] CreateBatches() {
      List<BatchDelegate> batches = new List<BatchDelegate> {
        AddEntityViewReport,
        AddTimeReportList,
        AddInvoiceReports
      };
      return batches.ToArray();
    }//Method

  }//Class

}//Namespace
