using System;
using System.Globalization;
using Newtonsoft.Json;
using DaldaVia.Data.JsonConverters;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.DataModel
{
	/// <summary>
	///     Named Set Definition
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class NamedSetDefinition : ModelElement
	{
		private string query;
		private EvaluationPolicy evaluationPolicy;

		/// <summary>
		/// This is the cached parse tree of the query. It is built lazily by Ast and dropped
		/// whenever Query changes.
		/// </summary>
		private AstStatement ast;

		/// <summary>
		///     Initializes a new instance of the <see cref="NamedSetDefinition" /> class.
		/// </summary>
		public NamedSetDefinition()
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="NamedSetDefinition" /> class.
		/// </summary>
		/// <param name="element">The element.</param>
		public NamedSetDefinition(NamedSetDefinition element)
			: base(element)
		{
			EvaluationPolicy = element.EvaluationPolicy;
			Query = element.Query;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="NamedSetDefinition" /> class.
		/// </summary>
		/// <param name="properties">The properties.</param>
		public NamedSetDefinition(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, object>> properties)
			: base(properties)
		{
		}

		/// <summary>
		///     Gets or sets the evaluation policy.
		/// </summary>
		/// <value>The evaluation policy.</value>
		[JsonProperty]
		public EvaluationPolicy EvaluationPolicy
		{
			get { return evaluationPolicy; }
			set
			{
				// Only these two policies are accepted. Any other value, including an undefined
				// enum cast, throws and leaves the field unchanged.
				if (value != EvaluationPolicy.AlwaysExecuteQuery && value != EvaluationPolicy.ExecuteQueryOnce)
				{
					throw new ArgumentOutOfRangeException();
				}
				evaluationPolicy = value;
				OnPropertyChanged("EvaluationPolicy");
			}
		}

		/// <summary>
		///     Gets or sets the query.
		/// </summary>
		/// <value>The query.</value>
		[JsonProperty]
		public string Query
		{
			get { return query; }
			set
			{
				// Assigning the same text keeps the cached tree and raises no notification.
				if (query != value)
				{
					query = value;
					// The cached tree is invalidated so that the next Ast access parses the new
					// text.
					ast = null;
					OnPropertyChanged("Query");
				}
			}
		}

		internal AstStatement Ast
		{
			get
			{
				// The cache is assigned only after Parse returns. If parsing throws, the cache
				// stays empty and the next access parses again.
				if (ast == null)
				{
					var queryLanguageStatement = new QueryLanguageStatement(query);
					queryLanguageStatement.Parse();
					ast = queryLanguageStatement.StatementSyntaxTree;
				}
				return ast;
			}
			private set { ast = value; }
		}

		/// <summary>
		///     Accepts the specified visitor.
		/// </summary>
		/// <param name="visitor">The visitor.</param>
		public override void Accept(ModelElementVisitor visitor)
		{
			visitor.Visit(this);
		}

		/// <summary>
		///     Validate this element. And it's owned elements depending on the validateRecursively parameter.
		/// </summary>
		/// <param name="messages">The list the validation messages are added to.</param>
		/// <param name="validateRecursively">Whether owned elements are validated as well.</param>
		protected internal override void Validate(ref System.Collections.Generic.IList<PropertyValidationMessage> messages, bool validateRecursively)
		{
			base.Validate(ref messages, validateRecursively);
			// A null or empty query is reported as an error and is not parsed.
			if (!string.IsNullOrEmpty(Query))
			{
				try
				{
					// Change tracking on the parent model is switched off while the tree is
					// validated, so edits made during validation are not tracked. The finally
					// block restores it even when validation throws.
					var model = Parent as Model;
					bool? isSetTo = null;
					if (model != null)
					{
						isSetTo = model.TrackChanges;
						model.TrackChanges = false;
					}
					try
					{
						Ast.Validate(this, true, null);
						Ast.RemoveTransientRelations();
					}
					finally
					{
						if (model != null && isSetTo != null)
						{
							model.TrackChanges = (bool) isSetTo;
						}
					}
					// This runs only when validation completed without an exception, and after
					// tracking has been restored.
					Ast.FromClause.TransientRelations.Clear();
				}
				catch (AbstractSyntaxException ex)
				{
					// The query is the second format argument, so the message shows the query
					// before the error text.
					messages.Add(new PropertyValidationMessage
					{
						TypeName = GetType().Name,
						PropertyName = "Query",
						ErrorMessage =
							string.Format(CultureInfo.InvariantCulture,
								"The query '{1}' provided has syntax errors: {0}", ex.FriendlyMessge, Query)
					});
				}
				catch (SemanticException ex)
				{
					messages.Add(new PropertyValidationMessage
					{
						TypeName = GetType().Name,
						PropertyName = "Query",
						ErrorMessage =
							string.Format(CultureInfo.InvariantCulture, "The query '{1}' provided is not valid: {0}", ex.Message, Query)
					});
				}
			}
			else
			{
				messages.Add(new PropertyValidationMessage
				{
					TypeName = GetType().Name,
					PropertyName = "Query",
					ErrorMessage =
						string.Format(CultureInfo.InvariantCulture, "The query of the named set definition '{0}' must not be empty.",
							Name)
				});
			}
		}
	}
}
