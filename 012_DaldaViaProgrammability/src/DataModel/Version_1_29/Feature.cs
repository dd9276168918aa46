/*
 * Upgrades the APP_TemplateQuery entity so that a template query can hold either a textual Query
 * or a binary PythonScript. CreateBatches hands two batches to the installer in order. The first
 * adds the nullable PythonScript property, makes Query nullable and refreshes the views. The
 * second removes an older validation rule and sets up an IronPython trigger that checks the pair
 * of fields on insert and update. Both batches write changed application localizations and then
 * persist the model through SaveModel on the data context from BatchParameters.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_29 {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Globalization;
	using DaldaVia.UI.Common.Version;
	using DaldaVia.Data;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.DataModel.Actions;
	using DaldaVia.Programmability.DataModel;
	using DaldaVia.Programmability.DataModel.Localization;
	using DaldaVia.Programmability.DataModel.EntityViews;
	using DaldaVia.Data.Localization.Default;

	/// <summary>
	/// Provides methods that upgrade the solution to a certain version.
	/// </summary>
	[Feature("64875AB1-48FB-4D87-B970-AB99AC27EC42", "Minor changes for 1.29.", false)]
	public class Feature {

		/// <summary>
		/// Adds PythonScript properties to APP_TemplateQuery.
		/// </summary>
		/// <param name="parameters"></param>
		[Batch("B82D0EC8-F1B8-484F-AD1B-D38AF01343E1", BatchMode.OnceCreateNew, false)]
		public static void AddPythonScriptsToTemplateQueries(BatchParameters parameters) {
			var model = parameters.Model;
			var dataContext = parameters.DataContext;
			// add PythonScript property if it does not exist
			if (!model.Entities["APP_TemplateQuery"].Properties.Contains("PythonScript")) {
				// IsNullable is true so a query that uses only the textual Query stays valid. The
				// trigger in the next batch, not this property, requires exactly one of the two.
				// MaxStorageSize of int.MaxValue lets a script grow to the largest size an int can
				// express.
				model.Entities["APP_TemplateQuery"].Properties.Add(new BinaryProperty() {
					Name = "PythonScript",
					InvariantFriendlyName = "Python Script",
					MaxStorageSize = int.MaxValue,
					ElementGuid = new Guid("076B201C-BF41-4921-9209-2940372B9C4C"),
					IsNullable = true,
					Ownership = Ownership.ApplicationSpecific,
					StorageType = StorageType.DatabaseStore,
					ContentProcessing = ContentProcessing.None,
				});
			}
			// Change Query to be nullable
			model.Entities["APP_TemplateQuery"].Properties["Query"].IsNullable = true;

			// Add new localizations
			var localizationElements = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			// Entity localization strings are set into the loaded set.
			// SaveDirtyApplicationLocalizations then writes back only the entries marked as
			// changed.
			Entities.SetLocalizations(localizationElements);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizationElements);

			// Missing entity views are created first. UpdateAllChanged then refreshes the existing
			// ones against their current definitions.
			EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
			EntityViewDefinitions.UpdateAllChanged(model);

			// Changes to the model are held in memory until SaveModel writes them through the data
			// context.
			dataContext.SaveModel(model);
		}

		/// <summary>
		/// Replaces validation by trigger on template queries.
		/// </summary>
		[Batch("5DCCDFEF-F6DC-45ED-B411-B5A5FED20909", BatchMode.OnceCreateNew, false)]
		public static void ReplaceValidationByTrigger(BatchParameters parameters) {
			var model = parameters.Model;
			var dataContext = parameters.DataContext;
			// The Contains guard lets the batch run on a model where this rule is absent. The rule
			// name is matched exactly as it is stored.
			if (model.Entities["APP_TemplateQuery"].ValidationRules.Contains("EitherQueryOrPyhtonScriptMustBeSpecified")) {
				model.Entities["APP_TemplateQuery"].ValidationRules.Remove("EitherQueryOrPyhtonScriptMustBeSpecified");
			}
			// IronPython source run by the trigger. For each template query in the input set, it
			// raises a ValidationException when Query and PythonScript are both empty, or when
			// both are filled. A non-empty Query with a zero-length script therefore passes, and
			// so does a script with a null Query. The message is localized for the current user's
			// culture. The tab indentation and CRLF breaks form Python blocks and must be kept.
			var sourceCode = "clr.AddReference(\"System.Core\")\r\n" +
							 "clr.AddReference(\"DaldaVia.Common\")\r\n" +
							 "from System.Collections.Generic import List\r\n" +
							 "from System.Linq import Enumerable\r\n" +
							 "from System import Func\r\n" +
							 "from System.Globalization import CultureInfo\r\n" +
							 "from DaldaVia.Data.Localization.Default import *\r\n" +
							 "from DaldaVia.Data.DataModel import ValidationException\r\n" +
							 "\r\n" +
							 "import System\r\n" +
							 "clr.ImportExtensions(System.Linq)\r\n" +
							 "\r\n" +
							 "def do(actionContext):\r\n" +
							 "	dc = actionContext.DataContext\r\n" +
							 "\r\n" +
							 "	for templateQuery in actionContext.InputSet:\r\n" +
							 "		if ((templateQuery.APP_Query == None or String.IsNullOrEmpty(templateQuery.APP_Query)) and (templateQuery.APP_PythonScript == None or templateQuery.APP_PythonScript.Length == 0)) or ((templateQuery.APP_Query != None and not String.IsNullOrEmpty(templateQuery.APP_Query)) and (templateQuery.APP_PythonScript != None and templateQuery.APP_PythonScript.Length > 0)):\r\n" +
							 "			raise ValidationException(dc.Localizer.GetLocalizedText(\"Trigger.APP_TemplateQuery.APP_ValidateQueryAndPythonScript.ErrorMessage\", CultureInfo(dc.Environment.CurrentUser.CultureInfo.CultureInfoName)))";
			// trigger is assigned in both branches. The settings below therefore apply to a newly
			// created trigger and to one already present on the entity.
			DaldaVia.Data.DataModel.Triggers.Trigger trigger = null;
			if (!model.Entities["APP_TemplateQuery"].Triggers.Contains("ValidateQueryAndPythonScript")) {
				// The assignment inside Add keeps a reference to the new trigger. Its
				// IronPythonBinding is what the cast further down relies on.
				model.Entities["APP_TemplateQuery"].Triggers.Add((trigger = new DaldaVia.Data.DataModel.Triggers.Trigger() {
					Name = "ValidateQueryAndPythonScript",
					InvariantFriendlyName = "ValidateQueryAndPythonScript",
					ElementGuid = new System.Guid("AB32CDB7-0BFC-415A-BA82-D82F8302EEC2"),
					Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific,
					Binding = new DaldaVia.Data.DataModel.Actions.IronPythonBinding(),
				}));
			} else {
				trigger = model.Entities["APP_TemplateQuery"].Triggers["ValidateQueryAndPythonScript"];
			}
			trigger.ExecutionMode = DaldaVia.Data.DataModel.Triggers.TriggerExecutionMode.ImmediateAsynchronous;
			// Both flags are combined, so a later edit that clears the query or adds a second
			// source is checked as well.
			trigger.ExecutionTime = DaldaVia.Data.DataModel.Triggers.TriggerExecutionTime.Inserting | DaldaVia.Data.DataModel.Triggers.TriggerExecutionTime.Updating;
			((DaldaVia.Data.DataModel.Actions.IronPythonBinding)trigger.Binding).SourceCode = sourceCode;

			// Add new localizations
			var localizationElements = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			Entities.SetLocalizations(localizationElements);
			// Unlike the first batch, GenericKeys localizations are also applied here, alongside
			// the entity ones.
			GenericKeys.SetLocalizations(localizationElements);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizationElements);

			dataContext.SaveModel(model);
		}

		/// <summary>
		/// Creates the batches for this version.
		/// </summary>
		public static BatchDelegate[] CreateBatches() {
			// ReplaceValidationByTrigger is listed after AddPythonScriptsToTemplateQueries, whose
			// PythonScript property the trigger reads.
			return new BatchDelegate[] {
				AddPythonScriptsToTemplateQueries,
				ReplaceValidationByTrigger,
			};
		}
	}
}
