/*
 * Represents a has-changed function call in a parsed query, whose result type is bool. Its
 * operands are read by child position: the alias is child 0 when there is more than one child, and
 * children 1 to 3 are the last-sent anchor, current version and replica id. Validation checks the
 * alias against the source context of an enclosing ISourceContextProvider and throws
 * SemanticException if they differ.
 */
using System;
using System.Globalization;

using Antlr.Runtime;

using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
    [Serializable]
    class AstHasChangedFunction : DaldaViaCommonTree
    {
        public AstHasChangedFunction() : base() { }
        
        public AstHasChangedFunction(IToken token) : base(token) { }

        public string Alias
        {
            get
            {
                // Validate compares this value with the context alias, so a call with no alias
                // child passes only if that alias is also empty.
                if (Children.Count <= 1)
                {
                    return string.Empty;
                }
                else
                {
                    return Children[0].Text;
                }
            }
        }

        public string AliasOfSource
        {
            get
            {
                // This reads the enclosing context's query alias, not the alias written in the
                // call.
                return FindAncestor<ISourceContextProvider>(this).SourceContext.AliasForQuery;
            }
        }

        public DaldaViaCommonTree LastSentAnchor
        {
            get
            {
                // These accessors assume children 1 to 3 exist and return null for a child that is
                // not a DaldaViaCommonTree.
                return Children[1] as DaldaViaCommonTree;
            }
        }

        public DaldaViaCommonTree CurrentVersion
        {
            get
            {
                return Children[2] as DaldaViaCommonTree;
            }
        }

        public DaldaViaCommonTree ReplicaId
        {
            get
            {
                return Children[3] as DaldaViaCommonTree;
            }
        }

        public override Type GetClrType()
        {
            return typeof(bool);
        }

        protected override void Validate(ModelElement modelElement)
        {
            base.Validate(modelElement);

            AstSourceContext sourceContext = FindAncestor<ISourceContextProvider>(this).SourceContext;

            // This is an ordinal, case-sensitive string comparison.
            if (Alias != sourceContext.Alias)
            {
                throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Unknown alias '{0}'", Alias));
            }
        }
    }
}
