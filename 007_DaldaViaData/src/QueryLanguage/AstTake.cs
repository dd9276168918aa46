/*
 * Syntax-tree node carrying how many elements a query takes. Its validation adds no check beyond
 * the base tree's.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;
using System.Diagnostics.CodeAnalysis;

namespace DaldaVia.Data.QueryLanguage
{
    [Serializable]
    class AstTake : DaldaViaCommonTree
    {
        public AstTake()
        {
        }

        public AstTake(IToken token)
            : base(token)
        {
        }      

        /// <summary>
        /// No range check is made, so a zero or negative count is stored as given.
        /// </summary>
        public int NumberOfElementsToTake { get; set; }       
        
        protected override void Validate(DaldaVia.Data.DataModel.ModelElement modelElement)
        {
            base.Validate(modelElement);
        }
    }
}
