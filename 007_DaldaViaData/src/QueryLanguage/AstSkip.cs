/*
 * Syntax-tree node carrying how many elements a query skips. Its validation adds no check beyond
 * the base tree's.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
    [Serializable]
    class AstSkip : DaldaViaCommonTree
    {
        public AstSkip()
        {
        }

        public AstSkip(IToken token)
            : base(token)
        {            
        }

        /// <summary>
        /// No range check is made, so a zero or negative count is stored as given.
        /// </summary>
        public int NumberOfElementsToSkip { get; set; }

        public AstMemberAccess OrderByMember { get; private set; }

        protected override void Validate(DaldaVia.Data.DataModel.ModelElement modelElement)
        {
            base.Validate(modelElement);
        }
    }
}
