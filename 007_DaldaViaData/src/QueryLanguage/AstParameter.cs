using System;
using System.Globalization;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
  /// <summary>
  /// Resolves a named query parameter at validation time and exposes its CLR type for type
  /// checking.
  /// </summary>
  [System.Serializable]
  internal sealed class AstParameter : DaldaViaCommonTree
  {
    private Type parameterType;

    public AstParameter()
    {
    }

    public AstParameter(IToken token)
      : base(token)
    {
    }

    public QueryParameter QueryParameter { get; private set; }

    /// <override />
    public override Type GetClrType()
    {
      // Null until validation finds the parameter; a null value also leaves it null, which callers
      // read as a literal null.
      return this.parameterType;
    }

    /// <override />
    protected internal override bool IsEvaluatable()
    {
      return true;
    }

    /// <override />
    protected override void Validate(ModelElement model)
    {
      // knock out condition
      bool throwValidationException = true;

      // Base validation runs first so child nodes are checked before the parameter lookup.
      base.Validate(model);

      // determine source context
      AstSourceContext astSourceContext = this.FindAncestor<ISourceContextProvider>(this).SourceContext;

      QueryParameter parameter = null;
      // The own context wins; the parent context is tried only for subqueries, so an outer
      // parameter is visible one level down.
      if (astSourceContext.TryGetParameter(this.Text, out parameter))
      {
        this.QueryParameter = parameter;

        // determine parameter type
        object paramValue = parameter.Value;
        if (paramValue != null)
        {
          // Entity objects compare by id, so they are typed as Guid to match Guid literals.
          if (paramValue is EntityObject)
          {
            this.parameterType = typeof(Guid); // GetClrType for the coresponding parameter node with id==syntaxType.LiteralHexidecimalGuid will return guid as well
          }
          else
          {
            this.parameterType = paramValue.GetType();
          }
        }
        else
        {
          this.parameterType = null; // null type indicates literal null
        }

        // knock out condition
        throwValidationException = false;
      }
      else if (astSourceContext.IsSubquery && astSourceContext.ParentSourceContext.TryGetParameter(this.Text, out parameter))
      {
        // determine sub-source context        
        this.QueryParameter = parameter;

        // determine parameter type
        object paramValue = parameter.Value;
        if (paramValue != null)
        {
          // As in the own-context branch, an entity object found in the parent context is typed
          // as Guid.
          this.parameterType = paramValue is EntityObject ? typeof(Guid) : paramValue.GetType();
        }
        else
        {
          this.parameterType = null; // null type indicates literal null
        }

        // knock out condition
        throwValidationException = false;
      }

      // Reached only when neither context defines the name.
      if (throwValidationException == true)
      {
        throw new AstException(string.Format(CultureInfo.InvariantCulture, "Parameter '{0}' has not been set.", this.Text));
      }
    }

  }
}
