/*
 * Builds the query syntax tree for the ANTLR parser. Create maps each token type to a typed node
 * class. AddChild runs as each child is attached to its parent; before delegating to the base
 * adaptor, it copies facts from the child's subtree into typed properties of the parent or the
 * child. The statement root receives its from, where, select, order-by, skip and take clauses,
 * from nodes gather source, alias, includes and correlations, and select nodes gather their select
 * list through BuildAstSelect. ErrorNode turns a parse error into an exception instead of
 * returning a node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// <para>Class for creating nodes of an abstract syntax tree</para>
	/// <para>AstAdaptor() method creates the relevant node</para>
	/// <para>AddChild() method adds the nodes into tree using the translation rules defined in QueryLanguage.g file</para>
	/// <para>ErrorNode() method throws an exception when error node is created</para>
	/// </summary>
	internal class QueryLanguageTreeAdaptor : CommonTreeAdaptor
	{
		public QueryLanguageTreeAdaptor() 
		{
		}

		#region ITreeAdaptor Members

		/// <summary>
		/// Creates node and returns to the caller
		/// </summary>
		/// <param name="payload"></param>
		/// <returns></returns>
		public override object Create(IToken payload)
		{
			// A null payload, or a token type not listed, falls through to a plain
			// DaldaViaCommonTree.
			if (payload != null)
			{
				// Several operators share one node class, and the node keeps the token, so its
				// Type still tells, for example, MINUS from PLUS.
				switch (payload.Type)
				{
					case QueryLanguageParser.STMT:
						return new AstStatement(payload);

					case QueryLanguageParser.FROM:
						return new AstFrom(payload);

					case QueryLanguageParser.SELECT:
						return new AstSelect(payload);

					case QueryLanguageParser.WHERE:
						return new AstWhere(payload);

					case QueryLanguageParser.MEMBERACCESS:
						return new AstMemberAccess(payload);
						
					case QueryLanguageParser.ENVIRONMENTACCESS:
						return new AstEnvironmentAccess(payload);

					case QueryLanguageParser.LITERALBOOLEAN:
					case QueryLanguageParser.LITERALDATE:
					case QueryLanguageParser.LITERALDATETIME:
					case QueryLanguageParser.LITERALGUID:
					case QueryLanguageParser.LITERALNUMERIC:
					case QueryLanguageParser.LITERALSTRING:
					case QueryLanguageParser.LITERALTIME:
						// All seven literal kinds go through the AstLiteral factory, which
						// receives the token and builds the node; LITERALNULL gets its own class
						// below.
						return AstLiteral.CreateAstLiteral(payload);

					case QueryLanguageParser.LITERALNULL:
						return new AstNullLiteral(payload);

					case QueryLanguageParser.MEMBERDECLARATOR:
						return new AstMemberDeclarator(payload);

					case QueryLanguageParser.FUNCTION:
						return new AstFunction(payload);

					case QueryLanguageParser.DIV:
					case QueryLanguageParser.MINUS:
					case QueryLanguageParser.MOD:
					case QueryLanguageParser.MULT:
					case QueryLanguageParser.PLUS:
						return new AstBinaryOperator(payload);

					case QueryLanguageParser.DIFFERENT:
					case QueryLanguageParser.EQUAL:
					case QueryLanguageParser.GREATERTHAN:
					case QueryLanguageParser.GTEQ:
					case QueryLanguageParser.LESSTHAN:
					case QueryLanguageParser.LIKE:
					case QueryLanguageParser.LTEQ:
					case QueryLanguageParser.NOTLIKE:
						return new AstRelationalOperator(payload);

					case QueryLanguageParser.IN:
					case QueryLanguageParser.NOTIN:
						return new AstInOperator(payload);

					case QueryLanguageParser.AND:
					case QueryLanguageParser.OR:
						return new AstLogicalOperator(payload);

					case QueryLanguageParser.PARAMETERACCESS:
						return new AstParameter(payload);

					case QueryLanguageParser.AGGREGATIONFUNCTION:
						return new AstAggregateFunction(payload);

					case QueryLanguageParser.ORDERBY:
						return new AstOrderBy(payload);

					case QueryLanguageParser.HASCHANGED:
						return new AstHasChangedFunction(payload);

					case QueryLanguageParser.ORDERBYEXPRESSION:
						return new AstOrderByExpression(payload);

					case QueryLanguageParser.SKIP:
						return new AstSkip(payload);

					case QueryLanguageParser.TAKE:
						return new AstTake(payload);

					case QueryLanguageParser.SET:
						return new AstSet(payload);

					case QueryLanguageParser.INCLUDECONDITIONAL:
						return new AstIncludeConditional(payload);

					case QueryLanguageParser.IDENTIFIER:
						return new AstIdentifier(payload);
				}
			}
			return new DaldaViaCommonTree(payload);
		}

		/// <summary>
		/// Adds child nodes 
		/// </summary>
		/// <param name="t"></param>
		/// <param name="child"></param>
		public override void AddChild(object t, object child)
		{			
			// Children that are not DaldaViaCommonTree skip all the bookkeeping below and are only
			// attached by the base adaptor.
			if (child is DaldaViaCommonTree)
			{
				// Special handling for envorinment access because member access is a child
				AstEnvironmentAccess envNode = child as AstEnvironmentAccess;
				if (envNode != null)
				{
					// This reads the child's own first child, so it relies on the environment
					// access subtree being complete before it is attached; a first child that is
					// not AstMemberAccess leaves MemberAccess null.
					envNode.MemberAccess = ((DaldaViaCommonTree)child).Children[0] as AstMemberAccess;
				}

				// Special handling for AstSet because properties provided as children
				AstSet astSetNode = child as AstSet;
				if (astSetNode != null)
				{
					// Child 0's text becomes Name, and child 1's text becomes Column only when
					// that child exists.
					astSetNode.Name = (((DaldaViaCommonTree)child).Children[0] as DaldaViaCommonTree).Text;
					if (((DaldaViaCommonTree)child).Children.Count > 1)
					{
						astSetNode.Column = (((DaldaViaCommonTree)child).Children[1] as DaldaViaCommonTree).Text;
					}
				}

				// Special handling for In/NotIn because the binary operator needs to know about the node type
				AstInOperator inOperator = child as AstInOperator;
				if (inOperator != null)
				{
					// NOTIN marks the negated form; IN is the plain in.
					inOperator.Negated = (inOperator.Type == QueryLanguageParser.NOTIN);
				}

				// Null unless the parent is the statement root; it is checked further down.
				AstStatement rootNode = t as AstStatement;

				// special handling to detect aggregation function
				AstAggregateFunction aggregateFunction = child as AstAggregateFunction;
				if (aggregateFunction != null)
				{
					// Child 0 names the function, and child 1, when present, is the aggregated
					// expression.
					if (aggregateFunction.Children != null && aggregateFunction.Children.Count > 1)
					{
						aggregateFunction.Expression = aggregateFunction.Children[1] as DaldaViaCommonTree;
					}

					DaldaViaCommonTree ctree = aggregateFunction.Children[0] as DaldaViaCommonTree;
					if (ctree != null)
					{
						// The match is case-sensitive and "Avg" maps to Average; any other name
						// leaves AggregateFunctionType unchanged.
						switch (ctree.Text)
						{
							case "Sum":
								aggregateFunction.AggregateFunctionType = AggregateFunction.Sum;
								break;
							case "Min":
								aggregateFunction.AggregateFunctionType = AggregateFunction.Min;
								break;
							case "Max":
								aggregateFunction.AggregateFunctionType = AggregateFunction.Max;
								break;
							case "Avg":
								aggregateFunction.AggregateFunctionType = AggregateFunction.Average;
								break;
							case "Count":
								aggregateFunction.AggregateFunctionType = AggregateFunction.Count;
								break;
							case "CountDistinct":
								aggregateFunction.AggregateFunctionType = AggregateFunction.CountDistinct;
								break;
						}//EoS
					}
				}

				// root node is storing the information in class level properties
				if (rootNode != null)
				{
					// Each clause type is stored on the root by assignment, so a second clause of
					// the same type would overwrite the first.
					switch (((DaldaViaCommonTree)child).Type)
					{
						case QueryLanguageParser.FROM:
							AstFrom fromClause = child as AstFrom;
							if (fromClause != null)
							{
								rootNode.FromClause = fromClause;
							}
							break;
						case QueryLanguageParser.WHERE:
							AstWhere whereClause = child as AstWhere;
							if (whereClause != null)
							{
								rootNode.WhereClause = whereClause;
							}
							break;
						case QueryLanguageParser.SELECT:
							AstSelect selectClause = child as AstSelect;
							if (selectClause != null)
							{
								rootNode.SelectClause = selectClause;

								// Get the number of max elements to select
								DaldaViaCommonTree astTopNode = selectClause.Children.FirstOrDefault(c => c.Type == QueryLanguageParser.Top) as DaldaViaCommonTree;
								if (astTopNode != null)
								{
									selectClause.HasTopClause = true;
									// The top node's first child holds the count, so a text of
									// "10" gives TopCount 10; Convert.ToInt32 throws on
									// non-numeric text or on values beyond Int32.
									selectClause.TopCount = Convert.ToInt32(astTopNode.Children[0].Text);
									// This deletes the select clause's last child, so the Top node
									// is expected to be the last child when the select clause is
									// attached.
									selectClause.DeleteChild(selectClause.Children.Count - 1);
								}
							}
							break;
						case QueryLanguageParser.ORDERBY:								
								// Returns null when the child is not an AstOrderBy, and
								// OrderByClause is then set to null.
								rootNode.OrderByClause = BuildOrderByClause((DaldaViaCommonTree)child);
							break;

						case QueryLanguageParser.SKIP:
							AstSkip astSkipNode = child as AstSkip;
							// The first child's text gives the count, so "20" sets
							// NumberOfElementsToSkip to 20; the parsing rules are the same as for
							// TopCount.
							astSkipNode.NumberOfElementsToSkip = Convert.ToInt32(astSkipNode.Children.First().Text);
							rootNode.SkipClause = astSkipNode;
							break;

						case QueryLanguageParser.TAKE:
							AstTake astTakeNode = child as AstTake;
							// Parsed the same way as the skip count, from the first child's text.
							astTakeNode.NumberOfElementsToTake = Convert.ToInt32(astTakeNode.Children.First().Text);
							rootNode.TakeClause = astTakeNode;
							break;
					}
				}

				// This part is keyed on the parent being a from clause, independent of the root
				// check above.
				AstFrom astFromNode = t as AstFrom;
				if (astFromNode != null)
				{
					switch (((DaldaViaCommonTree)child).Type)
					{
						case QueryLanguageParser.IDENTIFIER:
							// An identifier directly under the from clause is taken as its alias.
							astFromNode.Alias = ((DaldaViaCommonTree)child).Text;
							break;

                        case QueryLanguageParser.DEAD:
                            astFromNode.IsDeadQuery = true;
                            break;

						case QueryLanguageParser.SOURCE:
							// Child 0 names the source entity; children from index 1 onward
							// describe includes.
							astFromNode.SourceEntityName = (((DaldaViaCommonTree)child).Children[0] as DaldaViaCommonTree).Text;
							if (((DaldaViaCommonTree)child).Children.Count > 1)
							{
								for (int index = 1; index < ((DaldaViaCommonTree)child).Children.Count; index++)
								{
									// Processing stops at the first error node, so includes after
									// it are not recorded.
									if (((CommonTree)child).Children[index] is CommonErrorNode)
									{
										break;
									}

									CommonTree includeTree = (CommonTree)((CommonTree)child).Children[index];
									if (includeTree.Type == QueryLanguageParser.INCLUDEALL)
									{
										astFromNode.IncludeAll = true;
									}
									else if (includeTree.Type == QueryLanguageParser.INCLUDECONDITIONAL)
									{
										// Conditional include children are positional: 0 is the
										// alias, 1 the backreference name, 2 the condition, and an
										// optional 3 the join type.
										AstIncludeConditional include = includeTree as AstIncludeConditional;
										include.Alias = includeTree.Children[0].Text;
										include.BackreferenceName = includeTree.Children[1].Text;
										include.Condition = includeTree.Children[2] as DaldaViaCommonTree;
										if (includeTree.Children.Count > 3)
										{
											include.JoinType = includeTree.Children[3].Text;
										}
										astFromNode.BackreferenceIncludes.Add(include);
									}
									else
									{
										// Any other include node lists entity names as its
										// children. Each name is added with leading and trailing
										// double quotes trimmed, so a quoted Orders becomes
										// Orders. Processing stops at the first error node.
										foreach (CommonTree includeCommonTree in includeTree.Children.Cast<CommonTree>())
										{
											if (includeCommonTree is CommonErrorNode)
											{
												break;
											}
											astFromNode.Includes.Add(includeCommonTree.Text.Trim('\"'));
										}
									}
								}
							}
							break;

						case QueryLanguageParser.DOT:
						case QueryLanguageParser.INCLUDE:
							// For these token types, the node's own text, not a child's, is the
							// entity name.
							astFromNode.SourceEntityName = (((DaldaViaCommonTree)child).Text);
							break;
						case QueryLanguageParser.CORRELATION:
							// Child 0 names the source entity, and each later child's text, with
							// quotes trimmed, is appended to Correlations in order.
							astFromNode.SourceEntityName = ((DaldaViaCommonTree)((DaldaViaCommonTree)child).Children[0]).Text;
							if (((DaldaViaCommonTree)child).Children.Count > 1)
							{
								for (int index = 1; index < ((DaldaViaCommonTree)child).Children.Count; index++)
								{
									astFromNode.Correlations.Add(((DaldaViaCommonTree)((DaldaViaCommonTree)child).Children[index]).Text.Trim('\"'));
								}
							}
							break;
					}
				}

				// A parent cannot be both select and where, so at most one of the two branches
				// runs for each child.
				AstSelect astSelectNode = t as AstSelect;
				if (astSelectNode != null)
				{
					// Inside AstSelect
					BuildAstSelect((DaldaViaCommonTree)child, astSelectNode);
				}
				else
				{
					AstWhere astWhereNode = t as AstWhere;
					if (astWhereNode != null)
					{
						// Inside AstWhere
						if (astWhereNode.SearchCondition == null)
						{
							// Only the first child of a where clause becomes SearchCondition;
							// later children are still attached but not referenced by it.
							astWhereNode.SearchCondition = ((DaldaViaCommonTree)child);
						}
					}
				}
			}
			// This runs for every child after the bookkeeping, so the typed properties point at
			// the same node objects that end up in Children.
			base.AddChild(t, child);
		}

		/// <summary>
		/// Throws an exception when an error node is created
		/// </summary>
		/// <param name="input"></param>
		/// <param name="start"></param>
		/// <param name="stop"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		public override object ErrorNode(ITokenStream input, IToken start, IToken stop, RecognitionException e)
		{
			// Throwing here aborts tree building whenever the parser asks for an error node. The
			// exception carries the input text, line, index, rule invocation stack and offending
			// token text.
			throw new AntlrSyntaxException(e.Message, e, input.ToString(), e.Line, e.Index, "TODO: override getErrorMessage to generate user-friendly error messages", BaseRecognizer.GetRuleInvocationStack(new StackTrace(e)), e.Token.Text);
		}

		#endregion
		
		private static void BuildAstSelect(DaldaViaCommonTree commonTreeChild, AstSelect select)
		{
			// Child 0 may be a NEWWITHLITERAL identifier, and children 1 onward are treated as
			// member declarators; the select list is replaced with a new one each time this branch
			// runs.
			if (commonTreeChild.Children != null && commonTreeChild.Children.Count > 1)
			{
				// select * into and select {x to y} into AstSelect node processing
				IList<Antlr.Runtime.Tree.ITree> children = commonTreeChild.Children;
				select.SelectList = new List<AstMemberDeclarator>();
				if (children[0].Type == QueryLanguageParser.NEWWITHLITERAL && !String.IsNullOrEmpty(children[0].Text))
				{
					select.Identifier = (DaldaViaCommonTree)children[0];
				}

				for (int index = 1; index < children.Count; index++)
				{
					AstMemberDeclarator memberDeclarator = children[index] as AstMemberDeclarator;
					// A relational operator at the head of a declarator is flagged with
					// IsAssignmentOperator; a declarator with any other head is added unchanged.
					var operatorToken = memberDeclarator.Children[0] as AstRelationalOperator;
					if (operatorToken != null) operatorToken.IsAssignmentOperator = true;
					select.SelectList.Add(memberDeclarator);
				}

				if (select.SelectList != null)
				{
					select.VariableSelectList = true;
				}
				else
				{
					select.VariableSelectList = false;
				}

				return;
			}

			// select * into single node
			if (commonTreeChild.Type == QueryLanguageParser.NEWWITHLITERAL)
			{
				// A NEWWITHLITERAL node with empty text leaves Identifier unchanged.
				if (commonTreeChild.Type == QueryLanguageParser.NEWWITHLITERAL && !String.IsNullOrEmpty(commonTreeChild.Text))
				{
					select.Identifier = commonTreeChild;
				}
			}
			else
			{
				if (commonTreeChild.Type == QueryLanguageParser.MEMBERDECLARATOR)
				{
					// Single declarators accumulate across calls in a list created on first use.
					if (select.SelectList == null)
					{
						select.SelectList = new List<AstMemberDeclarator>();
					}
					AstMemberDeclarator memberDeclaratorNode = commonTreeChild as AstMemberDeclarator;
					select.SelectList.Add(memberDeclaratorNode);
				}
				else if (commonTreeChild.Type == QueryLanguageParser.IDENTIFIER)
				{
					select.Identifier = commonTreeChild;
				}
				else if (commonTreeChild.Type == QueryLanguageParser.WITH)
				{
					foreach (DaldaViaCommonTree child in commonTreeChild.Children.Cast<DaldaViaCommonTree>())
					{
						string options = child.Text;
						// Only the exact option text VersionInfoOnly has an effect; other WITH
						// options are read and ignored.
						if (options == "VersionInfoOnly")
						{
							select.ReadVersionInfoOnly = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each child of the order-by node is a sort item: child 0 is the sort expression and an
		/// optional child 1 is the direction.
		/// </summary>
		private static AstOrderBy BuildOrderByClause(DaldaViaCommonTree child)
		{
			AstOrderBy orderByNode = child as AstOrderBy;
			if (orderByNode != null)
			{
				foreach (DaldaViaCommonTree sortTree in orderByNode.Children.Cast<DaldaViaCommonTree>())
				{
					// The direction text is parsed case-sensitively into SortOrder, so it must
					// match a member name exactly or Enum.Parse throws; without a direction the
					// item defaults to Asc.
					orderByNode.OrderByList.Add(new AstOrderByExpression
					{
						SortExpression = sortTree.Children[0] as DaldaViaCommonTree,
						SortOrder = (sortTree.Children.Count > 1 ? (SortOrder)Enum.Parse(typeof(SortOrder), ((DaldaViaCommonTree)sortTree.Children[1]).Text, false) : SortOrder.Asc)
					});
				}
				return orderByNode;
			}
			return null;
		}
	}//EoC
}
