namespace DaldaVia.Programmability.DataModel.Actions
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Resources;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.DataModel.Actions;
	using Convert = System.Convert;

	/// <summary>
	/// Helper methods to update actions in business model.
	/// </summary>
	public static class ActionDefinitions
	{
		/// <summary>
		/// Returns the source code of the action.
		/// </summary>
		/// <param name="actionName">Name of the action.</param>
		/// <returns>Source code of the action</returns>
		public static string GetSource(string actionName)
		{
			// The resource is looked up in the namespace of this class as "<actionName>.py". A
			// missing resource gives a null stream, which the StreamReader constructor rejects.
			using (var stream = typeof(ActionDefinitions).Assembly.GetManifestResourceStream(typeof(ActionDefinitions), actionName + ".py"))
			using(var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Updates the Python code.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <param name="actionName">Name of the action.</param>
		public static void UpdatePythonCode(Model model, string actionName)
		{
			var source = GetSource(actionName);
			ModelAction action = null;
			// Actions that are missing, or not bound to source code, are left unchanged.
			if (model.Actions.TryGetValue(actionName, out action))
			{
				if (action.Binding is SourceCodeBinding binding)
				{
					// Source code is assigned only when it differs, so unchanged actions are not
					// modified.
					if (binding.SourceCode != source)
					{
						binding.SourceCode = source;
					}
				}
			}
		}

		/// <summary>
		/// Updates the source code of all locally owned actions in the specified model.
		/// </summary>
		/// <param name="model">The model.</param>
		public static void UpdateAllChanged(Model model)
		{
			// Only locally owned actions are refreshed. A failure for one action, such as a
			// missing resource, is logged, and the loop goes on with the others.
			foreach (var action in model.Actions.Where(a => a.Ownership == Data.DataModel.Ownership.ApplicationSpecific))
			{
				try
				{
					var source = GetSource(action.Name);
					if (action.Binding is SourceCodeBinding binding)
					{
						if (binding.SourceCode != source)
						{
							Common.Logger.Write(Common.LogLevel.Debug, "Updating action: {0}", action.Name);
							binding.SourceCode = source;
						}
					}
				}
				catch (Exception ex)
				{
					Common.Logger.Write(Common.LogLevel.Error, "Failed to update action '{0}': {1}", action.Name, ex.Message);
				}
			}
		}

		/// <summary>
		/// Creates the invoice actions that do not exist in the specified model.
		/// </summary>
		/// <param name="model">The target model.</param>
		public static void CreateInvoiceActions(Model model)
		{
            // Each invoice action is created only when absent, so existing actions and their code
            // are never replaced here.
            if (!model.Actions.Contains("APP_CreateInvoiceAction"))
            {
                var modelAction = new ModelAction
                {
                    Name = "APP_CreateInvoiceAction",
                    ElementGuid = new Guid("3982F8EB-6E3E-4736-BC2E-027A68B01746"),
                };
                // The action needs at least one timesheet as input; both referenced entities must
                // exist in the model, or the indexer lookup fails.
                modelAction.Conditions.Add(
                    new ModelEntityTypeCondition
                    {
                        Name = "TimesheetCondition",
                        ModelEntityName = "APP_Timesheet",
                        ModelEntity = model.Entities["APP_Timesheet"],
                        MinimumInputSetSize = 1,
                    }
                );
                modelAction.Parameter = new TypedParameter();
                modelAction.Parameter.ModelEntity = model.Entities["APP_CreateInvoiceParameter"];

                model.Actions.Add(modelAction);

                // The binding is set after the action is added to the model, and its source is
                // loaded from the embedded resource of the same name.
                modelAction.Binding = new IronPythonBinding
                {
                    Name = "IronPythonBinding",
                    SourceCode = GetSource(modelAction.Name),
                };
            }
            // {53971DE1-7CC9-47A9-8101-E29BD0CE564C} Create action.
            if (!model.Actions.Contains("APP_DeleteInvoiceAction"))
            {
                var modelAction = new ModelAction
                {
                    Name = "APP_DeleteInvoiceAction",
                    ElementGuid = new Guid("48B13FAE-CB80-46B9-B3A6-98D40572A586"),
                };
                modelAction.Conditions.Add(
                    new ModelEntityTypeCondition
                    {
                        Name = "InvoiceCondition",
                        ModelEntityName = "APP_Invoice",
                        ModelEntity = model.Entities["APP_Invoice"],
                        MinimumInputSetSize = 1,
                    }
                );

                model.Actions.Add(modelAction);

                modelAction.Binding = new IronPythonBinding
                {
                    Name = "IronPythonBinding",
                    SourceCode = GetSource(modelAction.Name),
                };
            }
		}

		/// <summary>
		/// Creates the actions that do not exist in the specified model.
		/// </summary>
		/// <param name="targetModel">The target model.</param>
		public static void CreateActionsThatDoNotExist(Model targetModel)
		{
			// Currently covers only the invoice actions.
			CreateInvoiceActions(targetModel);
		}
	}
}
