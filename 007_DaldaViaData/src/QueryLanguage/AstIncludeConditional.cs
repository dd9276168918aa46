using System;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents a conditional include.
	/// </summary>
	[Serializable]
	internal class AstIncludeConditional : DaldaViaCommonTree
	{
		#region constructor
		/// <summary>
		/// Creates a new instance of the AstIncludeConditional class.
		/// </summary>
		public AstIncludeConditional() : base()
		{ }

		/// <summary>
		/// Creates a new instance of the AstIncludeConditional class.
		/// </summary>
		public AstIncludeConditional(Antlr.Runtime.IToken token) : base(token)
		{ }
		#endregion

		#region properties
		/// <summary>
		/// Gets or sets the Alias attribute.
		/// </summary>
		public string Alias { get; set; }

        /// <summary>
        /// Gets or sets the BackreferenceName attribute.
        /// </summary>
        public string BackreferenceName { get; set; }

        /// <summary>
        /// Gets or sets the JoinType attribute.
        /// </summary>
        public string JoinType { get; set; }

        /// <summary>
        /// Gets or sets the Condition.
        /// </summary>
        public DaldaViaCommonTree Condition { get; set; }
		#endregion

		#region methods
		/// <summary>
		/// Performs semantic _Validation of this instance.
		/// </summary>
		/// <param name="modelElement">The root model element (entity or dataset) for this syntax tree.</param>
		protected override void Validate(DataModel.ModelElement modelElement)
        {
            // The check ignores case, so "MERGE" and "loop" are both accepted; a null or empty
            // JoinType is allowed. Base validation is not called, so children are not validated
            // here.
            if (!String.IsNullOrEmpty(JoinType) && JoinType.ToLower() != "merge" && JoinType.ToLower() != "loop")
				throw new ArgumentException("Only 'Merge' or 'Loop' are valid values.");
        }

        /// <summary>
        /// Left empty, so neither the children nor the Condition go through environment validation.
        /// </summary>
        protected override void ValidateEnvironment(DataModel.ModelElement modelElement)
        {
        }
		#endregion
	}
}
