/*
 * Two upgrade batches for the data model. AddCompensatoryTime builds or reuses a compensatory-time
 * entity and sets its default list, form and duration interface, then saves the model. It then
 * adds a navigation command beside an existing sick-leave command and refreshes localizations and
 * entity views before saving again. SetRunsOnUIThreadOfExistingActionsToFalse clears the UI-thread
 * flag on every model action. CreateBatches hands both methods out as delegates in that order, and
 * both are declared with runOnce false.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Programmability.DataModel.Localization;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_25
{
  /// <summary>
  /// The Feature attribute gives the GUID, description and flag for this feature, and the class
  /// holds the batch methods that CreateBatches returns.
  /// </summary>
  [Feature(
    "C0CE8744-2D4A-4909-B793-3246B930ACF1",
    "Minor changes for 1.25.",
    false)]
  public class Feature
  {
    // APP_CompensatoryTime

    [
       Batch(
          identifier: "6FBA3FB6-F415-4330-B949-1284598D6A72",
          mode: BatchMode.Up,
          runOnce: false)
    ]
    public static void AddCompensatoryTime(BatchParameters parameters)
    {
      Model model = parameters.Model;
      DataContext dataContext = parameters.DataContext;

      // Both branches below assign the entity, so the settings after the if/else always work on a
      // real entity.
      ModelEntityBase entity = null;

      // When the entity is missing it is built in full. When it exists it is reused, so a rerun
      // does not add a second one.
      if (!model.Entities.Contains("APP_CompensatoryTime"))
      {
        // The element GUIDs are fixed, so each build gives the same identities. The relation needs
        // APP_UserDetail in the model. The duration formula multiplies the end-minus-begin
        // difference by 24, so a difference of 0.5 becomes 12. When IsWholeDay is false, the
        // second rule only compares :Day of begin and end.
        entity = new ModelEntity()
        {
          ElementGuid = new Guid("4F77E1F9-CDDF-4C67-AF3D-75A61E6DBAC2"),
          Name = "CompensatoryTime",
          InvariantFriendlyName = "Compensatory Time",
          Ownership = Ownership.ApplicationSpecific,
        };

        // Add Property Start Time
        entity.Properties.Add(new DateTimeProperty()
        {
          Name = "BeginTime",
          InvariantFriendlyName = "First day of compensatory time",
          IsNullable = false,
          FractionalSecondsPrecision = 0,
          ShowTime = true,
          Ownership = Ownership.ApplicationSpecific,
          ElementGuid = new Guid("BFCC055F-3704-4A0F-913F-BBD6E3E5FDA3")
        });

        // Add End Time Property
        entity.Properties.Add(new DateTimeProperty()
        {
          Name = "EndTime",
          InvariantFriendlyName = "Last day of compensatory time",
          IsNullable = false,
          FractionalSecondsPrecision = 0,
          ShowTime = true,
          Ownership = Ownership.ApplicationSpecific,
          ElementGuid = new Guid("4E7E65CD-154D-4815-8448-88F2890D502E")
        });

        // Add Text Property
        entity.Properties.Add(new TextProperty()
        {
          Name = "Description",
          InvariantFriendlyName = "Description",
          MaxStorageSize = 500,
          IsNullable = true,
          ElementGuid = new Guid("32668135-5891-4F8D-A174-8DBE50DFAB7F"),
          Ownership = Ownership.ApplicationSpecific
        });

        // Add Boolean property
        entity.Properties.Add(new BooleanProperty()
        {
          Name = "IsWholeDay",
          InvariantFriendlyName = "All-Day",
          IsNullable = false,
          DefaultValueExpression = "True",
          ElementGuid = new Guid("061E3497-DCB9-42DB-957A-174CCD723112"),
          Ownership = Ownership.ApplicationSpecific
        });

        // Add calculated property DurationInHours
        entity.Properties.Add(new CalculatedProperty()
        {
          Name = "DurationInHours",
          InvariantFriendlyName = "Duration [h]",
          Formula = "(Current.EndTime - Current.BeginTime) * 24",          
          ElementGuid = new Guid("ED0C4ED0-AD9D-4A8E-B29F-7C00EBF50966"),
          Ownership = Ownership.ApplicationSpecific
        });

        // Add relation to user
        entity.Relations.Add(new Relation()
        {
          Name = "UserDetail",
          InvariantFriendlyName = "User",
          Target = model.Entities["APP_UserDetail"],
          BackReferenceName = "UserDetailsOfCompensatoryTime",
          BackReferenceInvariantFriendlyName = "Compensatory Time",
          IsNullable = false,
          ElementGuid = new Guid("25E6B0EE-74DF-442E-92B9-457AD964A793"),
          Ownership = Ownership.ApplicationSpecific
        });

        // Add validation rule Begin EndTime
        entity.ValidationRules.Add(new ValidationRule()
        {
          Name = "ValidateCompensatoryTimeBeginEndTime",
          Condition = "Current.EndTime >= Current.BeginTime",
          Message = "The end time has to be after or equals begin time.",
          ElementGuid = new Guid("4C5C1268-5143-472A-A013-C9E369263D5A"),
          Ownership = Ownership.ApplicationSpecific
        });

        // Add validation rule BeginTimeEndTime same day
        entity.ValidationRules.Add(new ValidationRule()
        {
          Name = "ValidateBeginTimeEndTimeSameDay",
          Condition = ":Iif(Current.IsWholeDay = False, :Day(Current.BeginTime) = :Day(Current.EndTime), True)",
          Message = "Begin and end have to be within the same calendar day if 'All-Day' is not selected.",
          ElementGuid = new Guid("F8701DD5-8E9E-45BF-B293-146EA3A0F0ED"),
          Ownership = Ownership.ApplicationSpecific
        });

        // Add the entity to the model
        model.Entities.Add(entity);
      }
      else
      {
        // An existing entity skips all member creation, so members added to this batch later would
        // not reach it.
        entity = model.Entities["APP_CompensatoryTime"];
      }

      // These defaults are set on both paths, so a rerun puts them back.
      entity.DefaultListName = "APP_DefaultCompensatoryTimeList";
      entity.DefaultRelationListName = "APP_DefaultCompensatoryTimeList";
      entity.DefaultFormName = "APP_CompensatoryTimeForm";

      // The interface is added only when no implemented interface already has this type name,
      // which keeps reruns from adding it twice.
      if (entity.ImplementedInterfaces.FirstOrDefault(i => i.InterfaceTypeName == "DaldaVia.Data.DataModel.IDuration") == null)
      {
        entity.AddImplementedInterface("DaldaVia.Data.DataModel.IDuration");
      }

      // The model is saved here, before the navigation work, and saved again at the end after the
      // entity views change.
      dataContext.SaveModel(model);

      // Add NavigationCommand only if there is none.
      EntityObject navigationCommand = dataContext.SelectSingle(
        @"From C In SYS_NavigationCommand Where C.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'UserManagement' And C.SYS_NavigationSection.SYS_NavigationSectionName = 'Holiday' And C.SYS_NavigationCommandName = 'SickLeave' Select C");

      // Do stuff only if there is one already available.
      if (navigationCommand != null)
      {
        // Looking up an existing CompensatoryTime command first means a rerun updates it instead
        // of cloning another one.
        EntityObject newNavigationCommand = dataContext.SelectSingle(
        @"From C In SYS_NavigationCommand Where C.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'UserManagement' And C.SYS_NavigationSection.SYS_NavigationSectionName = 'Holiday' And C.SYS_NavigationCommandName = 'CompensatoryTime' Select C");
        if (newNavigationCommand == null)
        {
          // The clone copies the sick-leave command, including its navigation section. Only the
          // members set below are changed.
          newNavigationCommand = navigationCommand.Clone();
        }
        
        // Set the configuration for this navigation command
        string configuration =
@"<NamedListConfiguration ModelEntityName=""APP_CompensatoryTime"" xmlns=""http://www.daldavia.com/2009/ui/controls"" xmlns:tddv=""clr-namespace:DaldaVia.Data.DataModel.View;assembly=DaldaVia.Data"">
  <NamedListConfiguration.Parameters>
    <tddv:ParameterCollection />
  </NamedListConfiguration.Parameters>
</NamedListConfiguration>";
        // The list configuration names the new entity as its ModelEntityName.
        newNavigationCommand.SetMember("Configuration", configuration);
        // The leading '=' and :Translate make this value an expression that uses a localization
        // key.
        newNavigationCommand.SetMember("NavigationCommandInvariantFriendlyName", @"=:Translate('Navigation.UserManagement.Holiday.CompensatoryTime')");
        newNavigationCommand.SetMember("NavigationCommandName", @"CompensatoryTime");
        // The fallback is 70. When the sick-leave SortOrder is a double such as 60.0, the result
        // is 60 + 10 = 70, which places the new command after it. A null or non-double value keeps
        // 70.
        int newSortOrder = 70;
        if (navigationCommand.GetMember("SortOrder") is double)
        {
          newSortOrder = (int)((double)(navigationCommand.GetMember("SortOrder"))) + 10;
        }
        newNavigationCommand.SetMember("SortOrder", newSortOrder);
        // This saves either the new clone or the updated existing command.
        dataContext.SaveObject(newNavigationCommand);
      }

      // Update localization
      DefaultLocalizer localizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);

      // The shared localization sets are reapplied to the loaded application localizations.
      Entities.SetLocalizations(localizations);
      GenericKeys.SetLocalizations(localizations);
      NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizations);
      // Only the changed localizations are written back.
      DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizations);

      // Update EntityViews
      EntityViews.EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
      // Views are first created for entities that lack them, and then the changed ones are
      // updated.
      EntityViews.EntityViewDefinitions.UpdateAllChanged(model); 

      // This second save stores the model changes made by the entity-view updates.
      dataContext.SaveModel(model);
    }

    [
       Batch(
          identifier: "B30FFEDF-3904-410E-8A34-50056E2063E0",
          mode: BatchMode.Up,
          runOnce: false)
    ]
    public static void SetRunsOnUIThreadOfExistingActionsToFalse(BatchParameters parameters)
    {
      Model model = parameters.Model;
      DataContext dataContext = parameters.DataContext;
      
      // There is no filter, so every action is reset, and running the batch again changes nothing
      // more.
      foreach (ModelAction modelAction in model.Actions)
      {
        modelAction.RunsOnUIThread = false;
      }
      
      // The whole model is saved once, after all actions are changed.
      dataContext.SaveModel(model);
    }

    /// <summary>
    /// The array order sets the order of the batches: the entity and navigation changes come before
    /// the action flag reset.
    /// </summary>
    public static BatchDelegate[] CreateBatches()
    {
      return new BatchDelegate[]{
        AddCompensatoryTime,
        SetRunsOnUIThreadOfExistingActionsToFalse
        };
    }
  }
}
