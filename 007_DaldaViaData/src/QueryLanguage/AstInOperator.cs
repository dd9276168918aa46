/*
 * Represents an IN expression whose left operand is child 0 and whose right operand is child 1,
 * and yields a nullable boolean. During Validate, a parameter on the right must hold a DataTable.
 * A literal list on the right is type-checked against the left side and, when the root statement
 * accepts table-valued parameters, may be collapsed into one table parameter. ValidateEnvironment
 * resolves named sets and in-memory functions in a FROM context into query parameters.
 * AddParameters and the Substitute methods then rewrite child 1 into a single table parameter, a
 * set of per-value parameters, or a set holding one DBNull parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;
using System.Dynamic;
using System.ComponentModel;
using System.Collections;
using System.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Data.Extensibility;

namespace DaldaVia.Data.QueryLanguage
{
	[Serializable]
	sealed class AstInOperator : DaldaViaCommonTree
	{
		public AstInOperator()
		{
		}

		public AstInOperator(IToken token)
			: base(token)
		{
		}

		public DaldaViaCommonTree Left
		{
			// Left and Right assume at least two children; a child that is not a
			// DaldaViaCommonTree comes back as null.
			get { return Children[0] as DaldaViaCommonTree; }
		}

		public DaldaViaCommonTree Right
		{
			get { return Children[1] as DaldaViaCommonTree; }
		}

		public bool IsRightOperandParameter
		{
			get { return Children[1] is AstParameter; }
		}

		public bool IsRightOperandSet
		{
			get { return Children[1] is AstSet; }
		}

		public bool TargetSupportsTVP
		{
			get
			{
				// Climbs to the root of the tree; only an AstStatement root decides, so a detached
				// node or any other root yields false.
				var parent = (ITree)this;
				while (parent.Parent != null)
					parent = parent.Parent;
				var statement = parent as AstStatement;
				if (statement == null) return false;
				return statement.TargetSupportsTVP;
			}
		}

		public bool IsRightOperandInMemoryFunction
		{
			get
			{
				var function = Children[1] as AstFunction;
				// Compares the function's first child text, its name, against every registered
				// InMemoryFunction name.
				return (function != null && DynamicTypeProvider.GetFunctions<InMemoryFunction>().Any(f => f.Value.Name == function.Children[0].Text));
			}
		}

		public bool IsRightOperandInLiteralList
		{
			// The cast throws if child 1 is not a DaldaViaCommonTree; the check is on the parser
			// token type, not the CLR type.
			get { return ((DaldaViaCommonTree)Children[1]).Type == QueryLanguageParser.INLITERALLIST; }
		}

		/// <summary>
		/// Set by Validate from the first column of a parameter table, and by SubstituteWithValues
		/// from the table it builds.
		/// </summary>
		public bool IsRightOperandGuidList { get; private set; }

		public AstParameter RightParameter
		{
			get { return IsRightOperandParameter ? Children[1] as AstParameter : null; }
		}

		public IEnumerable<DaldaViaCommonTree> RightOperandList
		{
			// Returns a materialized snapshot of child 1's children, or null when the right
			// operand is a parameter.
			get { return IsRightOperandParameter ? null : ((DaldaViaCommonTree)Children[1]).Children.Cast<DaldaViaCommonTree>().ToList(); }
		}

		public bool Negated { get; set; }

		/// <summary>
		/// Set once the right side has been replaced by a DBNull placeholder; it suppresses the
		/// type-mismatch checks in Validate.
		/// </summary>
		public bool IsNullProxy { get; set; }

		public override Type GetClrType()
		{
			return typeof(Nullable<bool>);
		}

		protected internal override bool IsEvaluatable()
		{
			return Left.IsEvaluatable() && Right.IsEvaluatable();
		}

		protected override void Validate(ModelElement modelElement)
		{
			base.Validate(modelElement);

			var left = Children[0] as DaldaViaCommonTree;
			var rightParameter = Children[1] as AstParameter;
			
			if (rightParameter != null)
			{
				var leftType = left.GetClrType();
				var rightType = rightParameter.GetClrType();
				if (rightType != typeof(DataTable))
					throw new ArgumentException("A parameter right of the IN operator has to be of type System.Data.DataTable");

				// Only the first column of the parameter's current DataTable is inspected; both
				// Guid and Guid? count as a Guid list.
				var rightTable = rightParameter.QueryParameter.Value as DataTable;
				IsRightOperandGuidList = rightTable.Columns[0].DataType == typeof(Guid) || rightTable.Columns[0].DataType == typeof(Guid?);
			}

			if (IsRightOperandInLiteralList)
			{
				// True for a left type such as int?, false for int or string.
				var leftTypeNullable = left.GetClrType().IsGenericType && left.GetClrType().GetGenericTypeDefinition().Equals(typeof(Nullable<>));
				
				if (!IsRightOperandSet)
				{
					// when no null proxy and the getclrtype over all items does not
					// yield a shared type (which might be the null type if the set contains null ) => throw an exception
					foreach (var item in RightOperandList)
					{
						var rightItemType = item.GetClrType();
						// Items with no CLR type, such as null literals, skip every type check.
						if (rightItemType != null)
						{
							var rightItemTypeNullable = rightItemType.IsGenericType && item.GetClrType().GetGenericTypeDefinition().Equals(typeof(Nullable<>));

							// An exact mismatch is only accepted when either side is nullable or a
							// null proxy is in place; a left int against a string item throws
							// here.
							if (item.GetClrType() != left.GetClrType() && !leftTypeNullable && !rightItemTypeNullable && !IsNullProxy)
							{
								throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The operand type of the IN operator does not match. Left: {0} Right: {1}", left.GetClrType().ToString(), item.GetClrType().ToString()));
							}
							// For a nullable left side, a NullableConverter on that type must be
							// able to convert to the item type; for example, int? on the left
							// against an int item.
							if (left.GetClrType() != item.GetClrType() & leftTypeNullable && !IsNullProxy && !new NullableConverter(left.GetClrType()).CanConvertTo(item.GetClrType()))
							{
								throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The result types of the comparison expression are not equal and cannot be converted into each other. Left: {0} Right: {1}", left.GetClrType().ToString(), item.GetClrType().ToString()));
							}
							else if (left.GetClrType() != item.GetClrType() & rightItemTypeNullable && !IsNullProxy)
							{
								// Mirror of the check above for a nullable item against a
								// non-nullable left type.
								var nc = new NullableConverter(item.GetClrType());
								if ((rightItemTypeNullable && !nc.CanConvertTo(left.GetClrType())))
									throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The result types of the comparison expression are not equal and cannot be converted into each other. Left: {0} Right: {1}", left.GetClrType().ToString(), item.GetClrType().ToString()));
							}
						}
					}
					// Counts distinct node kinds with null literals excluded, so (1, 2, null)
					// gives a single kind, LITERALNUMERIC.
					var primitiveNodeTypes = RightOperandList.Select(m => m.Type).Where(x => x != QueryLanguageParser.LITERALNULL).Distinct().ToArray();
					var TVPCapable = TargetSupportsTVP;
					// The list is collapsed into a table-valued parameter only when the items
					// share one node kind (null literals are ignored in this count) and the root
					// statement can take a table-valued parameter.
					if (primitiveNodeTypes.Count() == 1 && TVPCapable)
					{
						// The source context comes from the nearest ancestor that provides one;
						// parameters are added to it and removed from it.
						AstSourceContext sourceContext = FindAncestor<ISourceContextProvider>(this).SourceContext;
						object[] items = null;
						int primitiveNodeType = primitiveNodeTypes.Single();
						switch (primitiveNodeType)
						{
							case QueryLanguageParser.LITERALBOOLEAN:
							case QueryLanguageParser.LITERALDATE:
							case QueryLanguageParser.LITERALDATETIME:
							case QueryLanguageParser.LITERALGUID:
							case QueryLanguageParser.LITERALNULL:
							case QueryLanguageParser.LITERALNUMERIC:
							case QueryLanguageParser.LITERALSTRING:
								items = RightOperandList.OfType<AstLiteral>().Select(ov => ov.Value).ToArray();
								break;
							case QueryLanguageParser.PARAMETERACCESS:
								// Parameter names that the source context cannot resolve become
								// null items.
								items = RightOperandList.OfType<AstParameter>().Select(x => x.Text).Select(x =>
								{
									object parameterValue = null;
									if (!sourceContext.TryGetParameterValue(x, out parameterValue))
									{
										return null;
									}
									return parameterValue;
								}).ToArray();
								// Collects, by name, the parameters used anywhere in the statement
								// outside this list. Parameters used only inside the list are
								// dropped from the source context, because their values move into
								// the new table.
								var usedOutside = ((AstStatement)sourceContext.Parent).FindElements<AstParameter>()
									.Where(p => p.Parent != this.Children[1])
									.ToLookup(x => x.Text);
								foreach(var toRemove in RightOperandList.OfType<AstParameter>().Where(p => !usedOutside.Contains(p.Text)))
								{
									sourceContext.RemoveParameter(toRemove.Text);
								}
								break;
						}
						// Substitution also requires every non-null value to share one runtime
						// type; for example, an int and a long among the items leave the list as
						// it is.
						if (items != null && items.Where(x => x != null).Select(x => x.GetType()).Distinct().ToArray().Count() == 1)
						{
							SubstituteWithValues(sourceContext, sourceContext.GetNextAlias(), items, TVPCapable);
						}
					}
				}
			}
		}

		protected override void ValidateEnvironment(ModelElement modelElement)
		{
			base.ValidateEnvironment(modelElement);
			AstSourceContext astSourceContext = FindAncestor<ISourceContextProvider>(this).SourceContext;

			// Named sets are only expanded when the nearest source context is a FROM clause.
			if (IsRightOperandSet && astSourceContext is AstFrom)
			{
				var set = Children[1] as AstSet;
				NamedSet targetSet = null;
				Environment.TryGetNamedSet(set.Name, out targetSet);

				if (targetSet != null && astSourceContext is AstFrom)
				{
					string memberName = null;
					if (!String.IsNullOrEmpty(set.Column))
					{
						memberName = set.Column;
					}
					else
					{
						// Without an explicit column, the name of the first property of the first
						// entity in the set is used; an empty set cannot supply one.
						memberName = targetSet.First().Entity.Properties.First().Name;
					}

					IEnumerable<object> items = targetSet.Select(o => o.GetMember(memberName, IgnorePermissions));
					// Values are fetched per element via GetMember. A table parameter is only used
					// when all non-null values share one type and the target allows it.
					var singleType = items.Where(x => x != null).Select(x => x.GetType()).Distinct().Count() == 1;
					AddParameters(astSourceContext, astSourceContext.GetNextAlias(), items.ToArray(), singleType && TargetSupportsTVP);
				}
				else
				{
					throw new SemanticException(string.Format("The set with name {0} does not exist", set.Name));
				}
			}
			else if (IsRightOperandInMemoryFunction && astSourceContext is AstFrom)
			{
				var function = Children[1] as AstFunction;
				string functionName = function.Children[0].Text;
				if (function != null)
				{
					// In-memory functions are not run here. A task is queued on the source
					// context, and running it checks the return type and calls the function's main
					// method. The task returns an Action that adds the parameters afterwards.
					Func<Action> mainMethodTask = () =>
					{
						Type returnType = (function.Payload as InMemoryFunction).GetClrReturnType(new object[]
						{
							function,
							modelElement
						});
						// The function's return type must implement IEnumerable, or a
						// SemanticException is raised.
						if (!typeof(IEnumerable).IsAssignableFrom(returnType))
						{
							throw new SemanticException(string.Format("{0} does not return a list of items an cannot be used in connection with the 'In' operation.", functionName));
						}
						IEnumerable items = InMemoryFunctionLinker.CallMainMethod(function) as IEnumerable;
						return () => AddParameters(astSourceContext, astSourceContext.GetNextAlias(), items.Cast<object>().ToArray(), TargetSupportsTVP);
					};
					astSourceContext.InMemoryMainMethodTasks.Add(mainMethodTask);
				}
			}
		}

		private void AddParameters(AstSourceContext sourceContext, string parameterNamePrefix, object[] items, bool supportsTVP)
		{
			// An empty item array is replaced with a null placeholder, so the IN list never ends
			// up empty.
			if (items.Count() > 0)
			{
				SubstituteWithValues(sourceContext, parameterNamePrefix, items, supportsTVP);
			}
			else
			{
				SubstituteWithNullParameter(sourceContext, parameterNamePrefix);	
			}
		}

		private void SubstituteWithValues(AstSourceContext sourceContext, string parameterNamePrefix, object[] items, bool supportsTVP)
		{
			QueryLanguageTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();

			if (supportsTVP)
			{
				// The table is built from the items and registered under the prefix alone; child 1
				// becomes a single parameter access to it.
				var table = TableValuedParameterHelper.BuildDataTable(items);
				IsRightOperandGuidList = table.Columns[0].DataType == typeof(Guid);
				var parameterName = parameterNamePrefix;
				sourceContext.AddParameter(QueryParameter.CreateInternal(parameterName, table));
				var ast = adaptor.Create(QueryLanguageParser.PARAMETERACCESS, parameterName);

				ReplaceChildren(1, 1, ast);
			}
			else
			{
				DaldaViaCommonTree setNode = adaptor.Create(adaptor.CreateToken(43, String.Empty)) as DaldaViaCommonTree;
				int parameterIndex = 0;
				foreach (object item in items)
				{
					// Per-value parameters are named prefix_0, prefix_1, and so on.
					var paramName = String.Format("{0}_{1}", parameterNamePrefix, parameterIndex);
					var param = adaptor.Create(QueryLanguageParser.PARAMETERACCESS, paramName);
					adaptor.AddChild(setNode, param);
					// A name already present in the source context gets a parameter-access node,
					// but no new value is added for it.
					if (!sourceContext.Parameters.Select(p => p.Name).Contains(paramName))
					{
						sourceContext.AddParameter(QueryParameter.CreateInternal(paramName, item));
						parameterIndex++;
					}
				}

				ReplaceChildren(1, 1, setNode);
			}
		}

		private void SubstituteWithNullParameter(AstSourceContext sourceContext, string parameterNamePrefix)
		{
			BaseTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();
			DaldaViaCommonTree setNode = adaptor.Create(adaptor.CreateToken(43, String.Empty)) as DaldaViaCommonTree;
			// The placeholder parameter is named prefix_NullProxy and holds DBNull.Value; it is
			// added only if that name is not present yet.
			var paramName = String.Format("{0}_{1}", parameterNamePrefix, "NullProxy");
			var param = adaptor.Create(QueryLanguageParser.PARAMETERACCESS, paramName);
			adaptor.AddChild(setNode, param);
			if (!sourceContext.Parameters.Select(p => p.Name).Contains(paramName))
			{
				sourceContext.AddParameter(QueryParameter.CreateInternal(paramName, DBNull.Value));
			}
			ReplaceChildren(1, 1, setNode);
			// Marks the node so that the later type checks in Validate accept the placeholder.
			IsNullProxy = true;
		}
	}
}
