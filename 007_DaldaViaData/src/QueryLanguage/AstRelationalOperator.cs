/*
 * Validates and rewrites a two-operand comparison node in the query syntax tree. Validate checks
 * that both operand types match; for = or <> against a null literal, it either marks the node for
 * null conversion or, when the other side is a parameter, replaces both children with numeric
 * literals. ValidateEnvironment calls OptimizeTree to swap in optimized children, then checks
 * in-memory function operands. Inside a where clause, it also queues tasks on the source context
 * that later call a function's main method and replace that operand with a literal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime.Tree;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents a comparison operation.
	/// </summary>
	[Serializable]
	internal sealed class AstRelationalOperator : DaldaViaCommonTree
	{
		#region constants
		/// <summary>
		/// Token type ids of the generated parser.
		/// </summary>
		private const int EqualsTokenType = QueryLanguageParser.EQUAL;
		private const int NotEqualsTokenType = QueryLanguageParser.DIFFERENT;
		/// <summary>
		/// Token type used to build the 1 and 0 literals that replace a parameter-versus-null
		/// comparison.
		/// </summary>
		private const int IntegerTokenType = QueryLanguageParser.LITERALNUMERIC;
		#endregion

		#region constructor
		/// <summary>
		/// Creates a new instance of the AstRelationalOperator class.
		/// </summary>
		public AstRelationalOperator() : base()
		{ }

		/// <summary>
		/// Creates a new instance of the AstRelationalOperator class.
		/// </summary>
		public AstRelationalOperator(Antlr.Runtime.IToken token) : base(token)
		{ }
		#endregion

		#region properties
		/// <summary>
		/// Gets the left side of the comparison.
		/// </summary>
		public DaldaViaCommonTree Left
		{
			// Null when the node has no children; the methods below dereference Left and Right
			// directly, so they expect both children to be present.
			get { return this.Children.Count <= 0 ? null : this.Children[0] as DaldaViaCommonTree; }
		}
		/// <summary>
		/// Gets the right side of the comparison.
		/// </summary>
		public DaldaViaCommonTree Right
		{
			get { return this.Children.Count <= 1 ? null : this.Children[1] as DaldaViaCommonTree; }
		}

		/// <summary>
		/// Determines whether this expression is a null comparison expressions.
		/// </summary>
		/// <value><c>true</c> if this expression is a null comparison, otherwise, <c>false</c>.</value>
		/// <remarks>Just beware that this is not exactly returning the NeedsConversion state!</remarks>
		public bool IsNullCheck { get; set; }

		/// <summary>
		/// Determines whether this expression is a not-null comparison expressions.
		/// </summary>
		/// <value><c>true</c> if this expression is a not-null comparison, otherwise, <c>false</c>.</value>
		/// <remarks>Just beware that this is not exactly returning the NeedsConversion state!</remarks>
		public bool IsNotNullCheck { get; set; }

		public bool IsAssignmentOperator { get; set; }

		#endregion

		#region methods
		/// <summary>
		/// Returns the CLR type of this element.
		/// </summary>
		/// <returns>Type</returns>
		public override Type GetClrType()
		{
			return typeof(bool);
		}

		/// <summary>
		/// Determines whether this expression evaluates to a constant expression that can be replaced by a literal.
		/// </summary>
		/// <returns>true if this expression is evaluatable; otherwise, false</returns>
		/// <remarks>Relational expressions are evaluatable if the left and right ar evaluatable.</remarks>
		protected internal override bool IsEvaluatable()
		{
			// The node can be folded only when both operands can be evaluated on their own.
			return this.Left.IsEvaluatable() && this.Right.IsEvaluatable();
		}

		/// <summary>
		/// Performs semantic _Validation of this instance.
		/// </summary>
		/// <param name="model">The root model element (entity or dataset) for this syntax tree.</param>
		protected override void Validate(DataModel.ModelElement model)
		{
			base.Validate(model);

			// A comparison placed directly under a member declarator skips every type and null
			// check below.
			if (this.Parent is AstMemberDeclarator) return;

			Type leftType = this.Left.GetClrType();
			Type rightType = this.Right.GetClrType();


            // These as-casts yield null unless the operand is a null literal, so the pair tells
            // which side, if any, is the null.
            AstNullLiteral leftNullOperand = this.Left as AstNullLiteral;
            AstNullLiteral rightNullOperand = this.Right as AstNullLiteral;

            if (leftNullOperand == null && rightNullOperand == null)
            {
                // Neither side is a null literal, so the plain type-equality rules apply.
                ValidateHaveEqualTypes(leftType, rightType);
            }
            else
            {
                // A null literal with any operator other than = or <> passes without further
                // checks.
                if (this.Type == EqualsTokenType || this.Type == NotEqualsTokenType)
                {
                    // Each flag is true only for a parameter compared with a null literal on the
                    // opposite side.
                    bool leftIsParameter = this.Left is AstParameter && rightNullOperand != null;
                    bool rightIsParameter = this.Right is AstParameter && leftNullOperand != null;
                    // For example, with 'Name = null', no parameter is involved: a primitive type
                    // such as int throws, while string or int? marks the node for null conversion.
                    if (!leftIsParameter && !rightIsParameter)
                    {
                        // IsPrimitive is false for Nullable<T> and string, so only non-nullable
                        // value types such as int or bool are rejected.
                        if (leftNullOperand != null && rightType.IsPrimitive)
                        {
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Null cannot be used on {0}", rightType.ToString()));
                        }
                        else if (rightNullOperand != null && leftType.IsPrimitive)
                        {
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Null cannot be used on {0}", leftType.ToString()));
                        }
                        else
                        {
                            SetNeedsConversion();
                            return;
                        }
                    }

                    // The nearest ISourceContextProvider ancestor is dereferenced without a check,
                    // so one must exist for parameter null checks.
                    AstSourceContext sourceContext = FindAncestor<ISourceContextProvider>(this).SourceContext;
                    if (leftIsParameter)
                    {
                        // For example, '@p = null' rewrites both children to literals depending on
                        // whether @p is defined.
                        SubstituteParameterNullCheck(this, this.Left as AstParameter, sourceContext);
                    }
                    else
                    {
                        SubstituteParameterNullCheck(this, this.Right as AstParameter, sourceContext);
                    }
                }
            }
		}

        /// <summary>
        /// Performs same semantic checks as <see cref="M:Validate(DataModel.ModelElement)"/> plus additionaly check the environment.
        /// </summary>
        /// <param name="modelElement"></param>
        protected override void ValidateEnvironment(DataModel.ModelElement modelElement)
		{
			base.ValidateEnvironment(modelElement);

			// Optimized child trees are swapped in before the operand types are read below.
			OptimizeTree(modelElement);

			// This is an exact type comparison, unlike the 'is' test in Validate, so a subclass of
			// AstMemberDeclarator is checked here but skipped there.
			if (this.Parent.GetType() != typeof(AstMemberDeclarator))
			{
				Type leftType = this.Left.GetClrType();
				Type rightType = this.Right.GetClrType();

				AstFunction leftFunction = this.Left as AstFunction;
				AstFunction rightFunction = this.Right as AstFunction;

				// Each side that is an in-memory function is checked.
				if (leftFunction != null)
				{
					// For in-memory functions, the declared return type of the function is
					// compared with the other side instead of the node's own type.
					if (leftFunction.Payload is InMemoryFunction function)
					{
						ValidateInMemoryFunction(this, this.Left as AstFunction, modelElement);
						ValidateHaveEqualTypes(function.GetClrReturnType(leftFunction, modelElement), rightType);
					}
				}
				if (rightFunction != null)
				{
					if (rightFunction.Payload is InMemoryFunction function)
					{
						ValidateInMemoryFunction(this, this.Right as AstFunction, modelElement);
						ValidateHaveEqualTypes(leftType, function.GetClrReturnType(rightFunction, modelElement));
					}
				}
			}

			// Main-method tasks are queued only for comparisons that lie inside a where clause.
			if (this.FindAncestor<AstWhere>(this) != null)
			{
				InsertPotentialParams(this.Left as AstFunction);
				InsertPotentialParams(this.Right as AstFunction);
			}
		}

		/// <summary>
		/// Optimizes this instance.
		/// </summary>
		/// <param name="modelElement">The model element.</param>
		protected override void OptimizeTree(DataModel.ModelElement modelElement)
		{
			base.OptimizeTree(modelElement);
			IList<ISourceContextProvider> sourceContextProviders = FindAncestors<ISourceContextProvider>(this);
			// Children are replaced only when at least one source context provider is an ancestor.
			if (sourceContextProviders != null && sourceContextProviders.Count > 0)
			{
				IEnumerable<QueryParameter> parameters = sourceContextProviders.SelectMany(scp => scp.SourceContext.Parameters);

				if (this.Left.IsOptimized)
					this.ReplaceChildren(0, 0, this.Left.OptimizedTree);

				if (this.Right.IsOptimized)
					this.ReplaceChildren(1, 1, this.Right.OptimizedTree);
			}
		}

		/// <summary>
		/// Rules: EntityObject against Guid passes in either order; a null type skips every check;
		/// otherwise a Nullable&lt;T&gt; side must wrap exactly the other type. For example, int
		/// against int? passes, int against long throws at the first check, and int? against long
		/// throws at the second.
		/// </summary>
		private static void ValidateHaveEqualTypes(Type leftType, Type rightType)
		{
			if (leftType == typeof(EntityObject) && rightType == typeof(Guid))
				return;

			if (leftType == typeof(Guid) && rightType == typeof(EntityObject))
				return;

			if (leftType != null && rightType != null)
			{
				if (leftType != rightType &&
					(!leftType.IsNullableType() && !rightType.IsNullableType()))
				{
					throw new ArgumentException(
						String.Format(
							CultureInfo.InvariantCulture,
							"The result types of the comparison expression are not equal. Left: {0} Right: {1}",
							leftType.ToString(),
							rightType.ToString()
						)
					);
				}

				if (leftType != rightType &&
					(leftType.IsNullableType() && leftType.GetGenericArguments()[0] != rightType))
				{
					throw new ArgumentException(
						String.Format(
							CultureInfo.InvariantCulture,
							"The result types of the comparison expression are not equal and cannot be converted into each other. Left: {0} Right: {1}",
							leftType.ToString(),
							rightType.ToString()
						)
					);
				}

				if (leftType != rightType &&
					(rightType.IsNullableType() && rightType.GetGenericArguments()[0] != leftType))
				{
					throw new ArgumentException(
						String.Format(
							CultureInfo.InvariantCulture,
							"The result types of the comparison expression are not equal and cannot be converted into each other. Left: {0} Right: {1}",
							leftType.ToString(),
							rightType.ToString()
						)
					);
				}
			}
		}
        /// <summary>
        /// When the parameter is not defined in the source context, the node becomes '1 = 1', which
        /// is true for =; otherwise it becomes '0 = 1', which is false for =. With &lt;&gt;, these
        /// results are reversed.
        /// </summary>
        private static void SubstituteParameterNullCheck(AstRelationalOperator relationalOperator, AstParameter parameter, AstSourceContext sourceContext)
        {
            var adaptor = new QueryLanguageTreeAdaptor();
            object param1 = adaptor.Create(IntegerTokenType, "1");
            object param0 = adaptor.Create(IntegerTokenType, "0");
            // The lookup uses the parameter token text as its name.
            if (sourceContext.GetParameter(parameter.Text) == null)
            {
                relationalOperator.ReplaceChildren(0, 0, param1);
                relationalOperator.ReplaceChildren(1, 1, param1);
            }
            else
            {
                relationalOperator.ReplaceChildren(0, 0, param0);
                relationalOperator.ReplaceChildren(1, 1, param1);
            }
        }

        /// <summary>
        /// Each task is split in two: running the outer function calls the main method and computes
        /// the value, and the action it returns performs the tree replacement. A null function adds
        /// no task.
        /// </summary>
        private void InsertPotentialParams(AstFunction function)
		{
			if(function != null)
				this.FindAncestor<ISourceContextProvider>(this).SourceContext.InMemoryMainMethodTasks.Add(
					new Func<Action>(() => {
						if (function.Payload is InMemoryFunction inMemoryFunction && inMemoryFunction.HasMainMethod(function))
						{
							string name = function.Children[0].Text;
							var value = InMemoryFunctionLinker.CallMainMethod(function);
							// ChildIndex is read when the action runs, so the replacement targets
							// the function's position at that time.
							return () => new QueryLanguageTreeAdaptor().ReplaceChildren(this, function.ChildIndex, function.ChildIndex, AstLiteral.CreateTokenFromClrValue(value));
						}

						// Functions without a main method get an action that does nothing, so
						// every queued task still returns a callable action.
						return () => { };

					})
				);
		}

		#region
		/// <summary>
		/// Reached only from Validate with = or &lt;&gt;, so any operator other than = counts as a
		/// not-null check here.
		/// </summary>
		private void SetNeedsConversion()
		{
			this.NeedsConversion = true;
			// The non-generic Nullable class is used as the conversion target marker.
			this.ConversionTargetType = typeof(Nullable);

			if (this.Type == EqualsTokenType)
			{
				this.IsNullCheck = true;
			}
			else
			{
				this.IsNotNullCheck = true;
			}
		}

		private void ValidateInMemoryFunction(DaldaViaCommonTree parent, AstFunction function, DataModel.ModelElement modelElement)
		{
			// Outside a where clause, in-memory functions are not checked at all.
			if (function.Payload is InMemoryFunction inMemoryFunction && this.FindAncestor<AstWhere>(this) is AstWhere)
			{
				if (inMemoryFunction.HasMainMethod(function))
				{
					// The first child is skipped; InsertPotentialParams reads that child's Text as
					// a name.
					foreach (DaldaViaCommonTree c in function.Children.Skip(1))
					{
						// Arguments must be known before the query runs, because the main method
						// is called ahead of it.
						if (!(c is AstParameter || c is AstLiteral || c is AstNullLiteral || c.IsEvaluatable()))
							throw new SemanticException($"{function.Payload.GetType().Name} only supports constants or parameters in order to be executed before a query.");
					}
					
					var type = inMemoryFunction.GetClrReturnType(function, modelElement);

					// String implements IEnumerable<char>, so it is exempted to keep single string
					// results allowed.
					if (typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string))
						throw new SemanticException($"{function.Payload.GetType().Name} does not return a single item and cannot be used with a relational operation.");

					if (!inMemoryFunction.ValidateMainMethod(function, modelElement))
						throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "The parameter types of the Main method of {0} do not match", function.Payload.GetType().Name));
				}
				else
				{
					// Inside a where clause, a function without a main method is always rejected.
					throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "{0} has not Main method that only gets constants or parameters.\n Thefore, it cannot be executed in the context of a Where clause.", function.Payload.GetType().Name));
				}
			}
		}
		#endregion
		#endregion
	}
}
