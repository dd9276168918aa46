/*
 * Represents an identifier node typed as EntityObject. Its alias is looked up from the enclosing
 * source context's query alias on first read and then cached.
 */
using System;

using Antlr.Runtime;

using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
    [Serializable]
    class AstIdentifier : DaldaViaCommonTree
    {
        public AstIdentifier() : base() { }
        
        public AstIdentifier(IToken token) : base(token) { }

        string alias;

        public string Alias
        {
            get
            {
                // A null or empty lookup result is not kept, so the lookup repeats on every read
                // until it returns text.
                if (string.IsNullOrEmpty(alias))
                {
                    alias = FindAncestor<ISourceContextProvider>(this).SourceContext.AliasForQuery;
                }
                return alias;
            }
        }

        public override Type GetClrType()
        {
            return typeof(EntityObject);
        }
    }
}
