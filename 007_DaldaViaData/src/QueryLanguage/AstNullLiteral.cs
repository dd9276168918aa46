/*
 * Node for a null literal; GetClrType returns null, so typed checks such as IN list validation
 * skip it.
 */
using System;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
	[Serializable]
	class AstNullLiteral : DaldaViaCommonTree
	{
		public AstNullLiteral()
		{
		}

		public AstNullLiteral(IToken token)
			: base(token)
		{
		}

		public override Type GetClrType()
		{
			return null;
		}
	}
}
