using System;
using System.Linq;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents an envrionment access.
	/// </summary>
	[Serializable]
	internal class AstEnvironmentAccess : AstSourceContext, IAstMemberAccessNode
	{
		#region constants
		/// <summary>
		/// Token type for parameter nodes created from environment values.
		/// </summary>
		private const int EnvironmentReferenceTokenType = QueryLanguageParser.PARAMETERACCESS;
		#endregion

		#region constructor
		/// <summary>
		/// Creates a new instance of the AstEnvironmentAccess class.
		/// </summary>
		public AstEnvironmentAccess() : base()
		{
		}

		/// <summary>
		/// Creates a new instance of the AstEnvironmentAccess class.
		/// </summary>
		public AstEnvironmentAccess(Antlr.Runtime.IToken token) : base(token)
		{

		}
		#endregion

		#region properties
		/// <summary>
		/// Gets the member access part.
		/// </summary>
		/// <value>The member access.</value>
		public AstMemberAccess MemberAccess { get; set; }

		/// <summary>
		/// Source entity or dataset from where this member is accessed.
		/// </summary>
		public string Source
		{
			get { return "Environment"; }
		}

		/// <summary>
		/// Gets the relation reference path.
		/// </summary>
		/// <value>The relation reference path.</value>
		public string[] RelationReferencePath
		{
			get
			{
				// A relation name that repeats in the path is kept. For example, CurrentUser plus
				// [A, A] gives [CurrentUser, A, A].
				string[] result = new string[] { this.MemberAccess.Source };
				if (this.MemberAccess.RelationReferencePath != null)
					result = result.Concat(this.MemberAccess.RelationReferencePath).ToArray();

				return result;
			}
		}

		/// <summary>
		/// Member being accessed on the source element.
		/// </summary>
		public string Member
		{
			get { return this.MemberAccess.Member; }
		}

		/// <summary>
		/// Determines if the last entity being referenced in this member access
		/// is a relation. Discriminating between a property access and relation access 
		/// might be neccessary for example in expressions like 'Customer.Country = null'.
		/// </summary>
		public bool IsRelation
		{
			get { return this.MemberAccess.MemberIsRelation; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is environment access.
		/// </summary>
		/// <value><c>true</c> if this instance is environment access; otherwise, <c>false</c>.</value>
		public bool IsEnvironmentAccess
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public DaldaViaCommonTree Value { get; private set; }

		#endregion

		#region methods
		/// <summary>
		/// Returns the CLR type of this element.
		/// </summary>
		/// <returns>Type</returns>
		/// <remarks>might return null if EvaluatesToType runs into a non-existent relation.</remarks>
		public override Type GetClrType()
		{
			return (this.Children[0] as AstMemberAccess).GetClrType();
		}

		internal DataModel.ModelEntityBase FindSourceEntity(DataModel.ModelElement modelElement)
		{
			DataModel.Model model = null;
			if (this.Model != null)
			{
				model = this.Model;
			}
			else
			{
				model = DataModel.Model.GetModel(modelElement);
			}
			// The first path element selects the environment root; only CurrentUser and
			// GlobalSettings are accepted.
			switch (this.RelationReferencePath[0])
			{
				case "CurrentUser":
					return model.Entities["APP_UserDetail"];

				case "GlobalSettings":
					return model.Entities["APP_GlobalSettings"];

                default:
					throw new SemanticException(String.Format("'Environment' has no member '{0}'", RelationReferencePath[0]));
			}
		}

		protected internal override bool IsEvaluatable()
		{
			// Always evaluatable, because the value is resolved from the environment in
			// ValidateEnvironment.
			return true;
		}

		/// <summary>
		/// Optimizes this instance.
		/// </summary>
		/// <param name="modelElement">The model element.</param>
		protected override void OptimizeTree(DataModel.ModelElement modelElement)
		{
			// OptimizedTree is Value, which stays null until ValidateEnvironment has run.
			if (!this.IsOptimized)
				this.OptimizedTree = this.Value;
		}

		/// <summary>
		/// Performs semantic _Validation of this instance.
		/// </summary>
		/// <param name="modelElement">The root model element (entity or dataset) for this syntax tree.</param>
		protected override void Validate(DataModel.ModelElement modelElement)
		{
            // SourceEntity must be set before base validation, which resolves members against it.
            SourceEntity = FindSourceEntity(modelElement);
			base.Validate(modelElement);
			
		}

		/// <summary>
		/// Performs _Validation of the environment at runtime. This traverses all knots and validates them with respect to the information they have available in their environment. Traversal is recursively in a Preorder-manner.
		/// (The term "Preorder" means "visit this knot first":) This is useful if the inputs depends on the result of the preceeding knot. In case of an assignment
		/// set an element to another elements value.
		/// </summary>
		/// <param name="modelElement">A ModelElement which is mandatory to validate the environment.</param>
		/// <exception cref="DaldaVia.Data.QueryLanguage.SemanticException">Thrown when this instance fails semantic validation for
		/// some reason. Check the detailed error information in this case for more details.</exception>
		protected override void ValidateEnvironment(DataModel.ModelElement modelElement)
		{
			base.ValidateEnvironment(modelElement);

			AstSourceContext sourceContext = this.FindAncestor<ISourceContextProvider>(this).SourceContext;
			QueryLanguageTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();

			var func = DataModel.ExpressionCompiler.CompileEnvironmentExpression<object>(TcqlTreeTranslator.ConvertToString(this, false), modelElement, IgnorePermissions);

			object value = null;
			// Throws a NullReferenceException if the environment has no entity under the root
			// name.
			EntityObject environmentEntity = this.Environment[this.RelationReferencePath[0]] as EntityObject;
			if (this.MemberAccess.RelationReferencePath != null && this.MemberAccess.RelationReferencePath.Count() > 0)
			{
				var name = String.Join(".", this.MemberAccess.RelationReferencePath);
				value = func.Function.Invoke(environmentEntity.GetMember(name) as EntityObject, this.Environment, null);
			}
			else
			{
				value = func.Function.Invoke(environmentEntity, this.Environment, null);
			}

			// Required to findproper Containermap and not the derived one
			string simpleProperty = this.Member;

			int ordinal = -1;
			bool isHistorized;
			int historizationId;
			string typeName;
			this.MemberAccess.SourceEntity.ContentMap.TryGetFullInfo(simpleProperty, out ordinal, out isHistorized, out historizationId, out typeName);

			// Plain, non-historized, non-Guid properties become shared named parameters;
			// uuid-named, historized and Guid properties are inlined as literals.
			if (!UuidNameCompare.EqualsNamePlusUuid(simpleProperty, this.MemberAccess.SourceEntity.Name) && !isHistorized && this.MemberAccess.SourceEntity.Properties[simpleProperty].GetType() != typeof(DataModel.GuidProperty)) // required to avoid conversion for uuid field refactor
			{
				// _Validation of the local environment is always possible at parse time.
				// We can safely execute an expression on the environment to retrieve the values
				// Set all local environment accesses to parameters => more efficient
				string name = string.Join("_", this.RelationReferencePath.Concat(new string[] { simpleProperty }));
				AstParameter param = adaptor.Create(EnvironmentReferenceTokenType, name) as AstParameter;
				this.Value = param;
				// A parameter already registered under this name keeps its first value, so
				// repeated accesses reuse one parameter.
				if (!sourceContext.Parameters.Select(p => p.Name).Contains(name))
					sourceContext.AddParameter(QueryParameter.CreateInternal(name, value));
			}
			else
			{
				this.Value = AstLiteral.CreateTokenFromClrValue(value);
				this.Value.Parent = this;
			}
		}
		#endregion
	}
}
