namespace DaldaVia.Data.QueryLanguage.StringTemplates
{
	using System;
	using System.Linq;
	using System.Diagnostics;
	using DaldaVia.Common;
	using DaldaVia.Common.T4;
	using Antlr.Runtime;
	using Antlr.Runtime.Tree;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	public class TcqlTemplate : DaldaVia.Common.T4.FastTransformBase
	{
		/// <summary>
		/// Dispatches the translation of a single node based on its "TypeName" property.
		/// </summary>
		internal void abstractSyntaxTree(DaldaViaCommonTree it) {
            callViaTypeName(it);
		}
		
		
		internal void STMT(AstStatement it) {
			if (it.IsSubquery) {
				
				this.Write("(");
				
				foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
					
				callViaTypeName(item);
			
				}
				this.Write(")");
			}
			else {
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
				
				callViaTypeName(item);
			
			}}
		}
		
		
		internal void FROM(AstFrom it) {
			if (it.IsDeadQuery) {
				this.Write("From ");
				
				callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
				
				this.Write(" In DeadOf(");
				this.Write(this.ToStringHelper.ToStringWithCulture(it.SourceEntityName));
				this.Write(") ");
			}
			
			else {
			this.Write("From ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" In ");
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>().Skip(1)) {
				
				callViaTypeName(item);
			
			}
			this.Write(" ");
			}
		}
		
		
		internal void INCLUDE(DaldaViaCommonTree it) {
			
			this.Write(".");
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
					
					this.Write(it.ToString());
					
					this.Write("(\"");
					this.Write(this.ToStringHelper.ToStringWithCulture(item));
					this.Write("\")");
					if (item != it.Children.Cast<DaldaViaCommonTree>().Last()) {
			
			
					this.Write(".");
			
			
					}
			
			}
		}
		
		
		internal void INCLUDEALL() {
			
			this.Write(".Include(*)");
			
		}
		
		
		internal void INCLUDECONDITIONAL(DaldaViaCommonTree it) {
			
			this.Write(".Include(");
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
				
				callViaTypeName(item);
				
				this.Write(" ");
				if (item != it.Children.Cast<DaldaViaCommonTree>().Last()) {
			
			
					this.Write(",");
			
			
				}
			}
			this.Write(")");
		}
		
		
		internal void IDENTIFIER(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
		}
		
		
		internal void WHERE(DaldaViaCommonTree it) {
			this.Write("Where ");
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
				
				callViaTypeName(item);
				
			}
			this.WriteLine("");
		}
		
		
		internal void ORDERBY(AstOrderBy it) {
			
			this.Write("Order By ");
			
			foreach (AstOrderByExpression item in it.OrderByList) {
				
				callViaTypeName(item.SortExpression);
				
				this.Write(" ");
				this.Write(this.ToStringHelper.ToStringWithCulture(item.SortOrder));
				this.Write(" ");
				if (item != it.OrderByList.Last()) {
					this.Write(", ");
			
			
				}
			}
			this.WriteLine("");
		}
		
		
		internal void ORDERBYEXPRESSION(AstOrderByExpression it) {
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" ");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.SortOrder));
		}
		
		
		internal void SELECT(AstSelect it) {
			
			this.Write("Select ");
			
			if (it.HasTopClause) {
			
			
			this.Write(" Top(");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.TopCount));
			this.Write(") ");
			
			}
			if (it.VariableSelectList) {
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			}
			else {
			
			this.Write(it.Identifier.ToString());
			
			}
			this.Write("	");
		}
		
		
		internal void NEWWITHLITERAL(DaldaViaCommonTree it) {
			this.Write("New ");
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
			this.Write(" With ");
			this.WriteLine("");
			this.Write("{ ");
			this.WriteLine("");
			
			foreach( var item in ((DaldaViaCommonTree)it.Parent).Children.Cast<DaldaViaCommonTree>().Skip(1)) {
			this.Write("	");
			
				callViaTypeName(item);
			
				if (item != ((DaldaViaCommonTree)it.Parent).Children.Cast<DaldaViaCommonTree>().Skip(1).Last()) {
			
			
				this.Write(",");
			
			
				this.WriteLine("");
			
			
				}
			}
			this.WriteLine("");
			this.Write("}");
		}
		
		
		internal void MEMBERDECLARATOR(DaldaViaCommonTree it) {
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
		}
		
		
		internal void SOURCE(DaldaViaCommonTree it) {
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
				
				callViaTypeName(item);
				
			}
			this.Write(" ");
		}
		
		
		internal void CORRELATION(DaldaViaCommonTree it) {
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
				
				callViaTypeName(item);
				if (item != it.Children.Last()) {
			
			
					this.Write(".");
			
			
			}
			}
		}
		
		
		internal void MEMBERACCESS(AstMemberAccess it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Source));
			
			if (it.RelationReferencePath != null && it.RelationReferencePath.Count() > 0) {
			
				foreach (var path in it.RelationReferencePath) {
					this.Write(".");
					this.Write(this.ToStringHelper.ToStringWithCulture(path));
				}
			}
			this.Write(".");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Member));
			
		}
		
		
		internal void ENVIRONMENTACCESS(AstEnvironmentAccess it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Source));
			
			foreach (var path in it.RelationReferencePath) {
				this.Write(".");
				this.Write(this.ToStringHelper.ToStringWithCulture(path));
			}
			this.Write(".");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Member));
			
		}
		
		
		internal void callViaTypeName(DaldaViaCommonTree it) {
			if(it != null) {
				if(it.TypeName == "STMT") {
					STMT((AstStatement)it);
				} else
				if(it.TypeName == "FROM") {
					FROM((AstFrom)it);
				} else
				if(it.TypeName == "INCLUDE") {
					INCLUDE(it);
				} else
				if(it.TypeName == "INCLUDEALL") {
					INCLUDEALL();
				} else
				if(it.TypeName == "INCLUDECONDITIONAL") {
					INCLUDECONDITIONAL(it);
				} else
				if(it.TypeName == "IDENTIFIER") {
					IDENTIFIER(it);
				} else
				if(it.TypeName == "WHERE") {
					WHERE(it);
				} else
				if(it.TypeName == "ORDERBY") {
					ORDERBY((AstOrderBy)it);
				} else
				if(it.TypeName == "ORDERBYEXPRESSION") {
					ORDERBYEXPRESSION((AstOrderByExpression)it);
				} else
				if(it.TypeName == "SELECT") {
					SELECT((AstSelect)it);
				} else
				if(it.TypeName == "NEWWITHLITERAL") {
					NEWWITHLITERAL(it);
				} else
				if(it.TypeName == "MEMBERDECLARATOR") {
					MEMBERDECLARATOR(it);
				} else
				if(it.TypeName == "SOURCE") {
					SOURCE(it);
				} else
				if(it.TypeName == "CORRELATION") {
					CORRELATION(it);
				} else
				if(it.TypeName == "MEMBERACCESS") {
					MEMBERACCESS((AstMemberAccess)it);
				} else
				if(it.TypeName == "ENVIRONMENTACCESS") {
					ENVIRONMENTACCESS((AstEnvironmentAccess)it);
				} else
				if(it.TypeName == "AND") {
					AND(it);
				} else
				if(it.TypeName == "OR") {
					OR(it);
				} else
				if(it.TypeName == "PARAMETERACCESS") {
					PARAMETERACCESS(it);
				} else
				if(it.TypeName == "DOT") {
					DOT();
				} else
				if(it.TypeName == "LITERALSTRING") {
					LITERALSTRING(it);
				} else
				if(it.TypeName == "LITERALGUID") {
					LITERALGUID(it);
				} else
				if(it.TypeName == "STRINGLITERAL") {
					STRINGLITERAL(it);
				} else
				if(it.TypeName == "FUNCTION") {
					FUNCTION(it);
				} else
				if(it.TypeName == "SET") {
					SET(it);
				} else
				if(it.TypeName == "LITERALNUMERIC") {
					LITERALNUMERIC(it);
				} else
				if(it.TypeName == "NUMERICLITERAL") {
					NUMERICLITERAL(it);
				} else
				if(it.TypeName == "SIGNEDNUMERICLITERAL") {
					SIGNEDNUMERICLITERAL(it);
				} else
				if(it.TypeName == "BRACKETLEFT") {
					BRACKETLEFT(it);
				} else
				if(it.TypeName == "BRACKETRIGHT") {
					BRACKETRIGHT(it);
				} else
				if(it.TypeName == "PLUS") {
					PLUS(it);
				} else
				if(it.TypeName == "MINUS") {
					MINUS(it);
				} else
				if(it.TypeName == "MULT") {
					MULT(it);
				} else
				if(it.TypeName == "DIV") {
					DIV(it);
				} else
				if(it.TypeName == "MOD") {
					MOD(it);
				} else
				if(it.TypeName == "EQUAL") {
					EQUAL((AstRelationalOperator)it);
				} else
				if(it.TypeName == "DIFFERENT") {
					DIFFERENT(it);
				} else
				if(it.TypeName == "LESSTHAN") {
					LESSTHAN(it);
				} else
				if(it.TypeName == "GREATERTHAN") {
					GREATERTHAN(it);
				} else
				if(it.TypeName == "LTEQ") {
					LTEQ(it);
				} else
				if(it.TypeName == "GTEQ") {
					GTEQ(it);
				} else
				if(it.TypeName == "IN") {
					IN((AstInOperator)it);
				} else
				if(it.TypeName == "NOTIN") {
					NOTIN((AstInOperator)it);
				} else
				if(it.TypeName == "LITERALDATETIME") {
					LITERALDATETIME(it);
				} else
				if(it.TypeName == "LITERALDATE") {
					LITERALDATE(it);
				} else
				if(it.TypeName == "LITERALTIME") {
					LITERALTIME(it);
				} else
				if(it.TypeName == "LITERALBOOLEAN") {
					LITERALBOOLEAN(it);
				} else
				if(it.TypeName == "LITERALNULL") {
					LITERALNULL(it);
				} else
				if(it.TypeName == "AGGREGATIONFUNCTION") {
					AGGREGATIONFUNCTION((AstAggregateFunction)it);
				} else
				if(it.TypeName == "LIKE") {
					LIKE(it);
				} else
				if(it.TypeName == "NOTLIKE") {
					NOTLIKE(it);
				} else
				if(it.TypeName == "HASCHANGED") {
					HASCHANGED((AstHasChangedFunction)it);
				}}
		}
		
		
		internal void AND(DaldaViaCommonTree it) {
			
			this.Write("( ( ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" ) And ( ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(" ) )");
		}
		
		
		internal void OR(DaldaViaCommonTree it) {
			
			this.Write("( ( ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" ) Or ( ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(" ) )");
		}
		
		
		internal void PARAMETERACCESS(DaldaViaCommonTree it) {
			this.Write("@");
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
		}
		
		
		internal void DOT() {
			this.Write(".");
		}
		
		
		internal void LITERALSTRING(DaldaViaCommonTree it) {
			this.Write("\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(TCQLStringHelper.EscapeString(it.Text)));
			this.Write("\"");
		}
		
		
		internal void LITERALGUID(DaldaViaCommonTree it) {
			this.Write("{");
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
			this.Write("}");
		}
		
		
		internal void STRINGLITERAL(DaldaViaCommonTree it) {
			this.Write("\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(TCQLStringHelper.EscapeString(it.Text)));
			this.Write("\"");
		}
		
		
		internal void FUNCTION(DaldaViaCommonTree it) {
			this.Write(":");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Children.First().ToString()));
			this.Write("(");
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>().Skip(1)) {
				
				callViaTypeName(item);
				
				if (item != it.Children.Skip(1).Last()) {
			
			
					this.Write(", ");
			
			
			}
			}
			this.Write(")");
		}
		
		
		internal void SET(DaldaViaCommonTree it) {
			
			this.Write("Set(");
			
			foreach( var item in it.Children.Cast<DaldaViaCommonTree>()) {
				
				callViaTypeName(item);
				
				if (item != it.Children.Last()) {
			
			
					this.Write(", ");
			
			
				}
			}
			this.Write(")");
		}
		
		
		internal void LITERALNUMERIC(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Text));
		}
		
		
		internal void NUMERICLITERAL(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Text));
		}
		
		
		internal void SIGNEDNUMERICLITERAL(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Text));
		}
		
		
		internal void BRACKETLEFT(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
		}
		
		
		internal void BRACKETRIGHT(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
		}
		
		
		internal void PLUS(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" + ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void MINUS(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" - ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void MULT(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" * ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void DIV(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" / ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void MOD(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" % ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void EQUAL(AstRelationalOperator it) {
			
			if (it.IsAssignmentOperator) {
				this.Write(".");
				
				callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
				
				this.Write(" = ");
				
				callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
				
				} else {
				this.Write("(");
				
				callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
				
				this.Write(" = ");
				
				callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
				
				this.Write(")");
			}
		}
		
		
		internal void DIFFERENT(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" <> ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void LESSTHAN(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" < ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void GREATERTHAN(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" > ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void LTEQ(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" <= ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void GTEQ(DaldaViaCommonTree it) {
			
			this.Write("(");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" >= ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
			this.Write(")");
		}
		
		
		internal void IN(AstInOperator it) {
			this.Write("(");
			
			callViaTypeName(it.Left);
				this.Write(" In ");
				this.WriteLine("");
			
			if(it.IsRightOperandParameter) { 
				Logger.Write(LogLevel.Debug, "Right operand is a table value parameter and cannot be translated back to TCQL.");
			}
			else if (it.IsRightOperandInMemoryFunction)
			{
				this.Write("		");
				
				callViaTypeName(it.Right);
			}
			
			else if(it.IsRightOperandSet) { 
				this.Write("			");
				
				callViaTypeName(it.Right);
			}
			else {
				this.Write("			( ");
				
				foreach( var item in it.RightOperandList) {
				
				callViaTypeName(item);
				
				this.Write(" ");
				if (item != it.RightOperandList.Last()) {
			
			
					this.Write(", ");
			
			
				}
				}
				this.Write(" )");
			}
			this.Write(" )");
		}
		
		
		internal void NOTIN(AstInOperator it) {
			this.Write("(");
			
			callViaTypeName(it.Left);
				this.Write(" Not In ");
				this.WriteLine("");
			
			if(it.IsRightOperandParameter) { 
				Logger.Write(LogLevel.Debug, "Right operand is a table value parameter and cannot be translated back to TCQL.");
			}
			else if (it.IsRightOperandInMemoryFunction)
			{
				this.Write("		");
				
				callViaTypeName(it.Right);
			}
			
			else if(it.IsRightOperandSet) { 
				this.Write("			");
				
				callViaTypeName(it.Right);
			}
			else {
				this.Write("			( ");
				
				foreach( var item in it.RightOperandList) {
				
				callViaTypeName(item);
				
				this.Write(" ");
				if (item != it.RightOperandList.Last()) {
			
			
					this.Write(", ");
			
			
				}
				}
				this.Write(" )");
			}
			this.Write(" )");
		}
		
		
		internal void LITERALDATETIME(DaldaViaCommonTree it) {
			this.Write("#");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Text));
			this.Write("#");
		}
		
		
		internal void LITERALDATE(DaldaViaCommonTree it) {
			this.Write("#");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Text));
			this.Write("#");
		}
		
		
		internal void LITERALTIME(DaldaViaCommonTree it) {
			this.Write("#");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Text));
			this.Write("#");
		}
		
		
		internal void LITERALBOOLEAN(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
		}
		
		
		internal void LITERALNULL(DaldaViaCommonTree it) {
			this.Write(this.ToStringHelper.ToStringWithCulture(it));
		}
		
		
		internal void AGGREGATIONFUNCTION(AstAggregateFunction it) {
			this.Write("(");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.AggregateFunctionType));
			this.Write("(");
			
			callViaTypeName(it.Expression);
			
			this.Write("))");
		}
		
		
		internal void LIKE(DaldaViaCommonTree it) {
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" Like ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
			
		}
		
		
		internal void NOTLIKE(DaldaViaCommonTree it) {
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().First());
			
			this.Write(" Not Like ");
			
			callViaTypeName(it.Children.Cast<DaldaViaCommonTree>().Last());
		}
		
		
		internal void HASCHANGED(AstHasChangedFunction it) {
			this.Write(" HasChanged(");
			this.Write(this.ToStringHelper.ToStringWithCulture(it.Alias));
			this.Write(", ");
			
			callViaTypeName(it.LastSentAnchor);
			
			this.Write(", ");
			
			callViaTypeName(it.CurrentVersion);
			
			this.Write(", ");
			
			callViaTypeName(it.ReplicaId);
			
			this.Write(") ");
		}

        /// <summary>
        /// Returns the text generated so far.
        /// </summary>
        public override string TransformText() {
            return this.GenerationEnvironment.ToString();
        }

    }
}
