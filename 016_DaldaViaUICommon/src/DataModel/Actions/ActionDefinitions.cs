/*
 * Keeps model actions' Python source in step with .py files embedded in this assembly and creates
 * the cancel-import action when absent. GetSource reads the resource named after the action;
 * UpdatePythonCode and UpdateAllChanged copy it into the action's SourceCodeBinding only when the
 * text differs, and CreateActionsThatDoNotExist adds missing actions with their source attached.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using System;
using System.IO;
using System.Linq;
using DaldaVia.Common;

namespace DaldaVia.UI.Common.DataModel.Actions
{
	public static class ActionDefinitions
	{
		#region Methods
		public static string GetSource(string actionName)
		{
			// The resource name is "<actionName>.py" scoped to the ActionDefinitions type's
			// namespace; a missing resource gives a null stream, so the StreamReader constructor
			// throws.
			using (Stream source = typeof(ActionDefinitions).Assembly.GetManifestResourceStream(typeof(ActionDefinitions), String.Format("{0}.py", actionName)))
			using (StreamReader sr = new StreamReader(source))
			{
				return sr.ReadToEnd();
			}
		}

		public static void UpdatePythonCode(Model model, string actionName)
		{
			// The resource is read before the lookup, so a missing .py throws even when the model
			// has no such action.
			var sourceCode = GetSource(actionName);
			ModelAction action = null;
			if (model.Actions.TryGetValue(actionName, out action))
			{
				SourceCodeBinding binding = action.Binding as SourceCodeBinding;
				if ((binding != null) && (binding.SourceCode != sourceCode))
				{
					binding.SourceCode = sourceCode;
				}
			}

		}

		public static void UpdateAllChanged(Model model)
		{
			// Only application-specific actions are refreshed, and each one needs a matching
			// resource.
			foreach (ModelAction action in (from x in model.Actions
									   where x.Ownership == Ownership.ApplicationSpecific
									   select x))
			{
				// Failures are logged per action, so one missing or unreadable resource doesn't
				// stop the rest.
				try
				{
					var sourceCode = GetSource(action.Name);
					SourceCodeBinding binding = action.Binding as SourceCodeBinding;
					if ((binding != null) && (binding.SourceCode != sourceCode))
					{
						Logger.Write(LogLevel.Verbose, "Updating action: {0}", action.Name);
						binding.SourceCode = sourceCode;
					}
				}
				catch (Exception ex)
				{
					Logger.Write(LogLevel.Error, "Failed to update action '{0}': {1}", action.Name, ex.Message);
				}
			}
		}

		public static void CreateCancelImportAction(Model model)
		{
			#region Action : APP_CancelImportAction
			// APP_CancelImportAction
			if (!model.Actions.Contains("APP_CancelImportAction"))
			{
				// Built only when no action of this name exists, so repeated calls leave an
				// existing one untouched; both Show expressions are the text "False".
				ModelAction action = new ModelAction()
				{
					// ModelAction configuration
					Name = "APP_CancelImportAction",
					InvariantFriendlyName = "Cancel",
					ElementGuid = new Guid("5C2EBDE6-528B-4C3B-B15B-196C664AB785"),
					ShowInFormsExpression = "False",
					ShowInListsExpression = "False",
				};

				model.Actions.Add(action);

				action.Binding = new IronPythonBinding()
				{
					Name = "CancelImportActionBinding",
					SourceCode = ActionDefinitions.GetSource(action.Name)
				};
			}
			#endregion
		}

		public static void CreateActionsThatDoNotExist(Model targetModel)
		{
			CreateCancelImportAction(targetModel);
		}
		#endregion Methods
	}
}
