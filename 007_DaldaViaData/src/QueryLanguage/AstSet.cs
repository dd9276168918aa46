/*
 * Resolves a reference to a named set in the model during validation. It looks up the definition
 * by name, rejects EveryQuery sets that are not inside a statement, and stores the definition.
 * When no column was given, it derives one by parsing the set's own query. The node is evaluatable
 * only for sets with the Logon policy, and its CLR type is always object.
 */
using System;
using System.Globalization;
using System.Linq;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
  [System.Serializable]
  internal sealed class AstSet : DaldaViaCommonTree
  {
    public AstSet()
    {
    }

    public AstSet(IToken token)
      : base(token)
    {
    }

    public string Name { get; set; }

    public string Column { get; set; }

    public NamedSetDefinition NamedSetDefintion { get; set; }

    /// <override />
    public override Type GetClrType()
    {
      return typeof(object);
    }

    /// <override />
    protected internal override bool IsEvaluatable()
    {
      // This is null until Validate has stored the definition, so the node is not evaluatable
      // before validation.
      return this.NamedSetDefintion != null && this.NamedSetDefintion.EvaluationPolicy == EvaluationPolicy.Logon;
    }

    /// <override />
    protected override void Validate(ModelElement modelElement)
    {
      base.Validate(modelElement);

      // Falls back to this node's own Model when the element yields none.
      Model model = Model.GetModel(modelElement);
      if (model == null)
        model = this.Model;

      NamedSetDefinition namedSetDefinition;

      if (!model.NamedSetDefinitions.TryGetValue(this.Name, out namedSetDefinition))
        throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Unknown Named Set '{0}'", this.Name));

      // Named sets with EvaluationPolicy.EveryQuery may only be used in queries and not in persmissions
      if (namedSetDefinition.EvaluationPolicy == EvaluationPolicy.EveryQuery && this.FindAncestor<AstStatement>(this) == null)
        throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Named set '{0}' has EvaluationPolicy EveryQuery and may only be used in queries and not in permissions.", this.Name));

      // Stored before the column is derived, so the definition stays set even if parsing the set's
      // query below throws.
      this.NamedSetDefintion = namedSetDefinition;

      // An explicitly given column is kept. Otherwise the named set's query is parsed to pick one.
      if (string.IsNullOrEmpty(this.Column))
      {
        var namedSetLanguageStatement = new QueryLanguageStatement(namedSetDefinition.Query);
        namedSetLanguageStatement.Parse();

        // With a variable select list, the first declarator's identifier becomes the column.
        // Otherwise the first property of the from-clause entity is used.
        if (namedSetLanguageStatement.StatementSyntaxTree.SelectClause.VariableSelectList)
        {
          // There is only one variable allowed
          var selectMemberDeclarator = namedSetLanguageStatement.StatementSyntaxTree.SelectClause.SelectList[0];
          if (selectMemberDeclarator != null)
            this.Column = selectMemberDeclarator.Identifier;
        }
        else
        {
          // Take simply the first and only property in the projection list
          this.Column = model.Entities[namedSetLanguageStatement.StatementSyntaxTree.FromClause.SourceEntityName].Properties.First().Name;
        }
      }
    }

    /// <override />
    protected override void ValidateEnvironment(ModelElement modelElement)
    {
      base.ValidateEnvironment(modelElement);

      NamedSetDefinition namedSetDefinition;
      // Repeats only the name lookup from Validate, with the same model fallback.
      if (!(Model.GetModel(modelElement) ?? this.Model).NamedSetDefinitions.TryGetValue(this.Name, out namedSetDefinition))
        throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Unknown Named Set '{0}'", this.Name));
    }

  }
}
