using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.DataModel.Actions
{
    /// <summary>
    /// Execution context for model actions.
    /// </summary>
    public class ExecutionContext : ModelActionContext
    {
        EntityObject parameter;
        public System.Collections.Generic.IEnumerable<System.Guid> InputSetUuids { get; set; } 
        public System.Collections.Generic.IEnumerable<EntityObject> InputSet { get; set; }

        /// <summary>
        /// Assigning a different object validates it first and keeps the old value when validation
        /// reports any error.
        /// </summary>
        public EntityObject Parameter 
        {
            get => parameter; 
            set
            {
                // Reassigning the same instance skips validation entirely.
                if (!ReferenceEquals(parameter, value))
                {
                    System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();
                    System.Collections.Generic.List<ValidationRule> rules = new System.Collections.Generic.List<ValidationRule>();
                    // Assigning null clears the parameter without validation.
                    if (value != null)
                    {
                        value.Validate(out errors, out rules, IDataContext.Localizer);
                    }
                    if (errors.Count > 0)
                    {
                        // Only the first validation error becomes the exception message; the rest
                        // are dropped.
                        throw new System.Exception(errors[0]);
                    }

                    parameter = value;
                }
            } 
        }

        /// <summary>
        /// Gets or sets the action result.
        /// </summary>
        /// <value>The action result.</value>
        public IActionResult ActionResult { get; set; }

        /// <summary>
        /// Returns the script output.
        /// </summary>
        /// <value>The script output.</value>
        public string ScriptOutput { get; internal set; }

        /// <summary>
        /// For inserted set based methods, returns back all inserted
        /// entity objects
        /// </summary>
        /// <value>The inserted.</value>
        public EntityObject[] Inserted { get; internal set; }

        /// <summary>
        /// For deleted set based methods, returns back all deleted
        /// entity objects
        /// </summary>
        /// <value>The deleted.</value>
        public EntityObject[] Deleted { get; internal set; }
    }
}
