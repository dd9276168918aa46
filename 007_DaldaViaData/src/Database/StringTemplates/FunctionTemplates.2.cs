/*
 * Turns a parsed query-language function call into SQL text for the dialect chosen at
 * construction. DispatchFunction picks a renderer by exact function name, and each renderer writes
 * fixed SQL fragments with Write around its arguments, which it reads by position from the node's
 * Children. Every argument subtree goes through callViaTypeName, which renders it in a fresh
 * SelectTemplate that shares this template's dialect and PrimaryCulture and gets the source
 * context of the nearest ancestor, then appends that text. A few renderers branch on Dialect, and
 * some throw for SqlCompact. TransformText returns whatever has been written so far.
 */
namespace DaldaVia.Data.Database.StringTemplates {
    using System;
    using System.Text;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.QueryLanguage.Functions;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Common;
    using System.Linq;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Base\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class FunctionTemplates : SqlTransformBase {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText() {
            // Nothing is rendered here: the result is just the buffer that the render methods
            // below have filled, so a caller must run DispatchFunction (or another render method)
            // first and read TransformText afterwards, as callViaTypeName does with its nested
            // template.
            return this.GenerationEnvironment.ToString();
        }
        
        #line 11 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
        /// <summary>
        /// The dialect goes to the base type; the methods below branch on the Dialect property
        /// (IsoWeek, DayOfWeek, UtcNow, LastOfInterval) and pass it on to every nested
        /// SelectTemplate.
        /// </summary>
        public FunctionTemplates(SqlDialect dialect) : 
                base(dialect) {
        }
        
        /// <summary>
        /// Same as the dialect-only constructor, but also hands the given StringBuilder to the base
        /// type.
        /// </summary>
        public FunctionTemplates(StringBuilder generationEnvironment, SqlDialect dialect) : 
                base(generationEnvironment, dialect) {
        }
        
        #line default
        #line hidden
        
        #line 141 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

/// <summary>
/// Emits SUBSTRING with every child from index 1 on as a comma-separated argument, so child 0 is
/// never rendered; e.g. children [f, s, 2, 3] give "SUBSTRING(s,2,3)". With only child 0 the output
/// is "SUBSTRING()".
/// </summary>
internal void Substring(AstFunction it) {

#line default
#line hidden
            this.Write("SUBSTRING(");

#line 143 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

 // Arguments are passed straight through in source order, so the query-language argument order
 // must already match the SQL SUBSTRING order.
 foreach (var child in it.Children.Skip(1)) {
        callViaTypeName(child);

#line default
#line hidden

#line 146 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

        // The comma is skipped only for the very last child, found by reference comparison, so no
        // trailing comma is written.
        if (child != it.Children.Last()) {
#line default
#line hidden
            this.Write(",");

#line 146 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
    }

#line default
#line hidden
            this.Write(")");

#line 149 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Renders a three-argument conditional as CASE WHEN child1 THEN child2 ELSE child3 END.
/// Skip(n).First() throws InvalidOperationException when the node has fewer than four children, and
/// each cast throws if a child isn't a DaldaViaCommonTree.
/// </summary>
internal void Iif(AstFunction it) {
    // The order of these three calls is the order of the SQL clauses; CaseWhenThen opens the CASE
    // and CaseElse closes it, so none of them can be reordered or dropped.
    CaseWhenThen((DaldaViaCommonTree) it.Children.Skip(1).First());
    CaseThen((DaldaViaCommonTree) it.Children.Skip(2).First());
    CaseElse((DaldaViaCommonTree) it.Children.Skip(3).First());
}

/// <summary>
/// Writes the opening "CASE WHEN &lt;condition&gt; THEN " of a CASE expression; the value that
/// follows THEN is written afterwards by CaseThen.
/// </summary>
internal void CaseWhenThen(DaldaViaCommonTree it) {
    // A boolean literal isn't a predicate in T-SQL, so it can't stand after WHEN on its own; it is
    // quoted, converted to bit and compared with 1 to turn it into one.
    if (it is AstLiteral && ((AstLiteral) it).IsBoolean) {

#line default
#line hidden
            this.Write("CASE WHEN CONVERT(bit, \'");

#line 157 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
// The literal's text comes from the node's culture-aware string form, not from callViaTypeName,
// and is placed inside the single quotes written around it.
this.Write(this.ToStringHelper.ToStringWithCulture(it));

#line default
#line hidden
            this.Write("\') = 1 THEN ");

#line 157 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

    } else {

#line default
#line hidden
            // Any other condition is rendered through callViaTypeName and must itself render as an
            // SQL predicate for the CASE to be valid.
            this.Write("CASE WHEN ");

#line 159 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it); 
#line default
#line hidden
            this.Write(" THEN ");

#line 159 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
}

internal void CaseThen(DaldaViaCommonTree it) {
    callViaTypeName(it);
}

/// <summary>
/// Writes the optional ELSE part and always closes the CASE with END, so every CaseWhenThen needs
/// exactly one CaseElse call after it.
/// </summary>
internal void CaseElse(DaldaViaCommonTree it) {

#line default
#line hidden

#line 165 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

    // With null no ELSE is written, and SQL then yields NULL when the condition fails.
    if (it != null) {

#line default
#line hidden
            this.Write(" ELSE ");

#line 167 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it); 
#line default
#line hidden

#line 167 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
    
#line default
#line hidden
            // END is written outside the null check, so it is emitted even when the ELSE part is
            // left out.
            this.Write(" END ");

#line 169 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits LEN of a single argument.
/// </summary>
internal void Len(AstFunction it) {

#line default
#line hidden
            this.Write("LEN(");

#line 172 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 // The argument is the last child rather than child 1, which is the same node when exactly one
 // argument follows child 0.
 callViaTypeName((DaldaViaCommonTree) it.Children.Last()); 
#line default
#line hidden
            this.Write(")");

#line 172 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits CHARINDEX with the two arguments swapped: child 1 is the string searched and child 2 the
/// text to find, while CHARINDEX takes the text to find first. For example, children [f, name, 'x']
/// give "CHARINDEX('x', name)". The value is the SQL CHARINDEX result, a 1-based position or 0 when
/// not found.
/// </summary>
internal void IndexOf(AstFunction it) {

#line default
#line hidden
            this.Write("CHARINDEX(");

#line 175 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 // Child 2 must be written first here; swapping these two calls would search the wrong string.
 callViaTypeName(it.Children.Skip(2).First()); 
#line default
#line hidden
            this.Write(", ");

#line 175 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 175 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits LOWER of child 1; any children after it are ignored.
/// </summary>
internal void ToLower(AstFunction it) {

#line default
#line hidden
            this.Write("LOWER(");

#line 178 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 178 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits UPPER of child 1; any children after it are ignored.
/// </summary>
internal void ToUpper(AstFunction it) {

#line default
#line hidden
            this.Write("UPPER(");

#line 181 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 181 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits REPLACE with every child from index 1 on as a comma-separated argument, in source order;
/// e.g. children [f, s, 'a', 'b'] give "REPLACE(s,'a','b')".
/// </summary>
internal void Replace(AstFunction it) {

#line default
#line hidden
            this.Write("REPLACE(");

#line 184 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

 foreach (var child in it.Children.Skip(1)) {
        callViaTypeName(child);

#line default
#line hidden

#line 187 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

        // Compares against the last argument (by reference) so that no comma follows it; when
        // arguments are present this is the same node as Children.Last().
        if (child != it.Children.Skip(1).Last()) {
#line default
#line hidden
            this.Write(",");

#line 187 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
    }

#line default
#line hidden
            this.Write(")");

#line 190 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Year, Quarter, Month and Day each emit DATEPART of child 1 with the matching datepart (yyyy, qq,
/// mm, dd), so each returns an integer, not a date.
/// </summary>
internal void Year(AstFunction it) {

#line default
#line hidden
            this.Write("DATEPART(yyyy, ");

#line 193 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 193 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Quarter gives 1 to 4; months 1-3 give 1, months 10-12 give 4.
/// </summary>
internal void Quarter(AstFunction it) {

#line default
#line hidden
            this.Write("DATEPART(qq, ");

#line 196 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 196 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits DATEPART(isowk, child1) for SqlServer. SqlCompact throws NotImplementedException before
/// anything is written, and only the SqlServer branch writes any text.
/// </summary>
internal void IsoWeek(AstFunction it) {

#line default
#line hidden

#line 199 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 // The check comes before any Write, so the buffer holds no partial text when it throws.
 if (this.Dialect == SqlDialect.SqlCompact) { throw new NotImplementedException("SqlCompact currently does not support :IsoWeek"); } 
#line default
#line hidden

#line 200 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 if (this.Dialect == SqlDialect.SqlServer) {
#line default
#line hidden
            this.Write("DATEPART(isowk, ");

#line 201 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 201 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
}

/// <summary>
/// Returns the weekday as 0 to 6, computed differently for the two dialects.
/// </summary>
internal void DayOfWeek(AstFunction it) {

#line default
#line hidden

#line 204 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 if (this.Dialect == SqlDialect.SqlCompact) { 
#line default
#line hidden
            // DATEPART(weekday) is 1 to 7, so "% 8" leaves it unchanged and the result is that
            // value minus 1; e.g. weekday 1 gives 0 and weekday 7 gives 6.
            this.Write("((DATEPART(weekday, ");

#line 205 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(") % 8) - 1)");

#line 205 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 } else if (this.Dialect == SqlDialect.SqlServer) {
#line default
#line hidden
            // Adding @@datefirst - 1 before "% 7" cancels the session's first-day setting, so 0 is
            // always Sunday. With DATEFIRST 7 a Sunday has weekday 1: (7 - 1 + 1) % 7 = 0. With
            // DATEFIRST 1 the same Sunday has weekday 7: (1 - 1 + 7) % 7 = 0, and Monday gives (1
            // - 1 + 1) % 7 = 1.
            this.Write("(( @@datefirst - 1 + datepart(weekday, ");

#line 206 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(") ) % 7)");

#line 206 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
}

internal void Month(AstFunction it) {

#line default
#line hidden
            this.Write("DATEPART(mm, ");

#line 209 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 209 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

internal void Day(AstFunction it) {

#line default
#line hidden
            this.Write("DATEPART(dd, ");

#line 212 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 212 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits the server's local current time; no children are read.
/// </summary>
internal void Now(AstFunction it) {

#line default
#line hidden
            this.Write("GETDATE()");

#line 215 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

internal void UtcNow(AstFunction it) {
    // SqlCompact throws NotSupportedException here, while IsoWeek throws NotImplementedException,
    // so a caller that catches dialect failures must handle both types.
    if (Dialect == SqlDialect.SqlCompact) { throw new NotSupportedException("SqlCompact currently does not support :UtcNow"); }
    
#line default
#line hidden
            this.Write("SYSUTCDATETIME()");

#line 218 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Counts whole months between day 0 of the datetime type and child 1 with DATEDIFF, then adds that
/// many months back onto day 0, which yields the first day of child 1's month at midnight; e.g. the
/// 17th of a month at 14:30 becomes the 1st of that month at 00:00.
/// </summary>
internal void FirstOfMonth(AstFunction it) {

#line default
#line hidden
            this.Write("(DATEADD(mm, DATEDIFF(mm,0,");

#line 221 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write("), 0))");

#line 221 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Adds the month count plus one onto day -1, the last day of the month before day 0. DATEADD
/// clamps the day to the end of the target month, so this lands on the last day of child 1's month
/// at midnight, e.g. day 30 for a 30-day month and 28 or 29 for February.
/// </summary>
internal void LastOfMonth(AstFunction it) {

#line default
#line hidden
            this.Write("(DATEADD(mm, DATEDIFF(mm,0,");

#line 224 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(") + 1, -1))");

#line 224 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// DATEDIFF counts whole days since day 0 and DATEADD turns that count back into a datetime, which
/// drops the time of day; e.g. the 5th at 18:45 becomes the 5th at 00:00.
/// </summary>
internal void Date(AstFunction it) {

#line default
#line hidden
            this.Write("DATEADD(dd, 0, DATEDIFF(dd, 0, ");

#line 227 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write("))");

#line 227 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Builds the date text by writing children 1, 2 and 3 joined with hyphens inside one single-quoted
/// literal and converting it with style 101, so each child has to render as a bare number for the
/// literal to parse; e.g. renderings Y, M and D give 'Y-M-D'.
/// </summary>
internal void NewDate(AstFunction it) {

#line default
#line hidden
            this.Write("CONVERT(DATETIME, CONVERT(NVARCHAR, \'");

#line 230 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write("-");

#line 230 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(2).First()); 
#line default
#line hidden
            this.Write("-");

#line 230 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(3).First()); 
#line default
#line hidden
            this.Write("\', 101), 101)");

#line 230 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits the end of the day, week, month, quarter or year that contains child 1; the interval comes
/// from the node's payload, not from a child.
/// </summary>
internal void LastOfInterval(AstFunction it) {
    // The payload must be a LastOfInterval; anything else, including null, is rejected with
    // ArgumentException before any text is written.
    var payload = it.Payload as LastOfInterval;

    if (payload == null)
        throw new ArgumentException("Unknown payload type");

    switch (payload.IntervalType) {
        case TimeIntervalType.Day:

#line default
#line hidden
            // Style 101 text carries only month, day and year, so converting child 1 to it and
            // back drops the time and gives midnight of the same day.
            this.Write("CONVERT(DATETIME, CONVERT(NVARCHAR, ");

#line 236 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(", 101), 101)");

#line 236 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

            break;
        case TimeIntervalType.Week:

#line default
#line hidden

#line 239 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 // The week end is reached by adding (7 - (DATEPART(dw, x) - offset)) % 7 days to x and cutting
 // the result to midnight; e.g. dw 3 with offset 1 adds (7 - 2) % 7 = 5 days.
 if (this.Dialect == SqlDialect.SqlCompact) { 
#line default
#line hidden
            this.Write("DATEADD(dd, 0, DATEDIFF(dd, 0, DATEADD(DAY , ((7 - (DATEPART(dw, ");

#line 240 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(") - ");

#line 240 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
// The offset comes from the payload's GetFirstDayOfWeekOffset and is written into the SQL as
// literal text via the culture-aware string helper.
this.Write(this.ToStringHelper.ToStringWithCulture(payload.GetFirstDayOfWeekOffset));
#line default
#line hidden
            this.Write(")) % 7), ");

#line 240 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")))");

#line 240 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else { 
#line default
#line hidden
            // SQL Server also adds @@DATEFIRST (less 14, which keeps the modulo operand positive)
            // so the session's first-day setting does not move the result. The SqlCompact branch
            // leaves this term out.
            this.Write("DATEADD(dd, 0, DATEDIFF(dd, 0, DATEADD(DAY , ((7 - (DATEPART(dw, ");

#line 241 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            // With offset 0 and DATEFIRST 7, a Sunday (dw 1) adds (7 - (1 + 7 - 14 - 0)) % 7 = 13
            // % 7 = 6 days and a Saturday (dw 7) adds 7 % 7 = 0, so both land on that Saturday.
            // With DATEFIRST 1 the same Sunday has dw 7 and gives (7 - (7 + 1 - 14)) % 7 = 6 as
            // well.
            this.Write(") + @@DATEFIRST - 14 - ");

#line 241 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(payload.GetFirstDayOfWeekOffset));
#line default
#line hidden
            this.Write(")) % 7), ");

#line 241 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 // Child 1 is rendered a second time here, through a new nested template, so its SQL appears twice
 // in the output.
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")))");

#line 241 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
            break;
        case TimeIntervalType.Month:
            // Month reuses LastOfMonth, which reads child 1 of the same node.
            LastOfMonth(it);
            break;
        case TimeIntervalType.Quarter:

#line default
#line hidden
            // Adds (-(m - 1) % 3) + 3 months to the first of child 1's month m and subtracts one
            // day. T-SQL "%" keeps the dividend's sign, so month 5 gives -4 % 3 = -1, plus 3 is 2
            // months to the 1st of month 7, minus one day gives the last day of month 6; months 4
            // and 6 give 3 and 1 months and reach the same day.
            this.Write("DATEADD(dd, -1, DATEADD(mm, (-(DATEPART(mm, ");

#line 246 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(") - 1) % 3) + 3, (DATEADD(mm, DATEDIFF(mm, 0, ");

#line 246 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write("), 0))))");

#line 246 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

            break;
        case TimeIntervalType.Year:

#line default
#line hidden
            // Adds 12 - (m - 1) months to the first of child 1's month m and subtracts one day;
            // e.g. month 5 adds 8 months to reach the 1st of month 1 of the next year, and the day
            // before is the last day of month 12.
            this.Write("DATEADD(dd, -1, DATEADD(mm, -(DATEPART(mm, ");

#line 249 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(") - 1) + 12, (DATEADD(mm, DATEDIFF(mm, 0, ");

#line 249 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write("), 0))))");

#line 249 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"

            break;
        default:
            // Any interval type not handled above throws ArgumentException that names the type;
            // nothing has been written by then.
            throw new ArgumentException(String.Format("LastOfInterval: Unsupported interval type: {0}", payload.IntervalType.ToString()));
    }
}

/// <summary>
/// Today's date at midnight, made by the same style-101 round trip as the Day case of
/// LastOfInterval; no children are read.
/// </summary>
internal void Today(AstFunction it) {

#line default
#line hidden
            this.Write("CONVERT(DATETIME, CONVERT(NVARCHAR, GETDATE(), 101), 101)");

#line 257 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// AddDays and the other Add* methods emit DATEADD(unit, amount, date), where the amount is the
/// last child and the date is child 1; e.g. children [f, d, 3] give "DATEADD(day, 3, d)".
/// </summary>
internal void AddDays(AstFunction it) {

#line default
#line hidden
            this.Write("DATEADD(day, ");

#line 260 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            this.Write(", ");

#line 260 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 260 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Same layout as AddDays with the month unit; DATEADD clamps the day to the end of a shorter
/// target month.
/// </summary>
internal void AddMonths(AstFunction it) {

#line default
#line hidden
            this.Write("DATEADD(month, ");

#line 263 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            this.Write(", ");

#line 263 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 263 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

internal void AddYears(AstFunction it) {

#line default
#line hidden
            this.Write("DATEADD(year, ");

#line 266 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            this.Write(", ");

#line 266 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 266 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

internal void AddHours(AstFunction it) {

#line default
#line hidden
            this.Write("DATEADD(hour, ");

#line 269 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            this.Write(", ");

#line 269 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 269 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

internal void AddMinutes(AstFunction it) {

#line default
#line hidden
            this.Write("DATEADD(minute, ");

#line 272 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            this.Write(", ");

#line 272 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 272 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

internal void AddSeconds(AstFunction it) {

#line default
#line hidden
            this.Write("DATEADD(second, ");

#line 275 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            this.Write(", ");

#line 275 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 275 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Renders the last child twice, once for the NULL test and once for the comparison with '', inside
/// a searched CASE.
/// </summary>
internal void IsNullOrEmpty(AstFunction it) {

#line default
#line hidden
            this.Write("(CASE WHEN (");

#line 278 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            this.Write(" IS NULL OR ");

#line 278 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Last()); 
#line default
#line hidden
            // The result is the string 'True' or 'False', not a bit or a predicate, so callers
            // have to compare it as text.
            this.Write(" = \'\') THEN \'True\' ELSE \'False\' END)");

#line 278 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// The payload must be a FormatDateCanonical; it is read with "as" and not checked, so any other
/// payload fails with NullReferenceException at RenderTime.
/// </summary>
internal void FormatDateCanonical(AstFunction it) {
    var payload = it.Payload as FormatDateCanonical;

    // With RenderTime, style 120 text truncated to 19 characters gives yyyy-mm-dd hh:mi:ss.
    if (payload.RenderTime) {

#line default
#line hidden
            this.Write("REPLACE(CONVERT(NVARCHAR(19), CONVERT(DATETIME, ");

#line 283 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(", 120), 120), \'/\', \'-\')");

#line 283 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else {

#line default
#line hidden
            // Without RenderTime, style 111 gives yyyy/mm/dd in 10 characters, and REPLACE swaps
            // the slashes for hyphens to give yyyy-mm-dd.
            this.Write("REPLACE(CONVERT(NVARCHAR(10), CONVERT(DATETIME, ");

#line 284 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(", 120), 111), \'/\', \'-\')");

#line 284 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}
}

/// <summary>
/// Style 120 text truncated to NVARCHAR(7) keeps only yyyy-mm, and REPLACE turns that into yyyy/mm.
/// </summary>
internal void FormatDateAsPeriod(AstFunction it) {

#line default
#line hidden
            this.Write("REPLACE(CONVERT(NVARCHAR(7), CONVERT(DATETIME, ");

#line 289 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(", 120), 120), \'-\', \'/\')");

#line 289 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits CAST(child1 AS DECIMAL(precision, scale)) with both numbers taken from the payload, which
/// must be a ConvertToNumeric; e.g. Precision 10 and Scale 2 give DECIMAL(10, 2). SQL rejects the
/// cast if scale exceeds precision.
/// </summary>
internal void ConvertToNumeric(AstFunction it) {
    var payload = it.Payload as ConvertToNumeric;

#line default
#line hidden
            this.Write("CAST(");

#line 292 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(" AS DECIMAL(");

#line 292 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
// Precision and Scale are written as literal text through the culture-aware string helper, not
// rendered as subtrees.
this.Write(this.ToStringHelper.ToStringWithCulture(payload.Precision));
#line default
#line hidden
            this.Write(", ");

#line 292 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(payload.Scale));
#line default
#line hidden
            this.Write("))");

#line 292 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits CONVERT(nvarchar(30), child1, 128); child 2 is the format specifier and is only checked,
/// never rendered.
/// </summary>
internal void FormatNumber(AstFunction it) {
    // The string form of child 2 must be exactly "d" (ordinal comparison); anything else throws
    // NotSupportedException before any text is written.
    if (it.Children.ElementAt(2).ToString() != "d")
        throw new NotSupportedException("Only 'd' is supported as a format specifier to FormatNumber on SQL");
#line default
#line hidden
            this.Write("CONVERT(nvarchar(30), ");

#line 297 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.ElementAt(1)); 
#line default
#line hidden
            this.Write(", 128)");

#line 297 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits a CASE expression built from the payload's MatchingExpression, Tuples and ElseValue, all
/// read dynamically. A payload without these members fails at run time with a binder exception, not
/// at compile time.
/// </summary>
internal void CaseWhenGenerator(AstFunction it) {
    dynamic matchPayload = it.Payload;

    // This is all very dynamic to avoid introducing a dependency from DaldaVia.Data to DaldaVia.Data.Generators through a type reference
    Write("(CASE ");
    // When MatchingExpression is set this is a simple CASE and each WHEN value is compared with
    // it; when it is null each WHEN item must itself render as a predicate.
    if (matchPayload.MatchingExpression != null) {
        callViaTypeName(matchPayload.MatchingExpression);
    }
    Write(" ");
    // Each tuple becomes " WHEN Item1 THEN Item2 " in enumeration order; e.g. tuples (1, 'a') and
    // (2, 'b') with x give "(CASE x  WHEN 1 THEN 'a'   WHEN 2 THEN 'b'  ELSE ...". Because the
    // arguments are dynamic, the callViaTypeName overload is picked from their run-time type.
    foreach (dynamic matchTuple in matchPayload.Tuples) {
        Write(" WHEN ");
        callViaTypeName(matchTuple.Item1);
        Write(" THEN ");
        callViaTypeName(matchTuple.Item2);
        Write(" ");
        // This only adds one more space between tuples; it has no effect on the SQL meaning.
        if (matchTuple != Enumerable.Last(matchPayload.Tuples)) {
            Write(" ");
        }
    }
    Write(" ELSE ");
    // ELSE is always written, so ElseValue has to be a renderable node.
    callViaTypeName(matchPayload.ElseValue);
    Write(" END)");
}

/// <summary>
/// Emits SOUNDEX of child 1; any children after it are ignored.
/// </summary>
internal void Soundex(AstFunction it) {

#line default
#line hidden
            this.Write("SOUNDEX(");

#line 317 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(")");

#line 317 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Emits ROUND(child1, child2), the value and the length in that order. It takes a
/// DaldaViaCommonTree, and DispatchFunction passes its AstFunction to it unchanged.
/// </summary>
internal void Round(DaldaViaCommonTree it) {

#line default
#line hidden
            this.Write("ROUND(");

#line 320 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(1).First()); 
#line default
#line hidden
            this.Write(", ");

#line 320 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 callViaTypeName(it.Children.Skip(2).First()); 
#line default
#line hidden
            this.Write(")");

#line 320 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
}

/// <summary>
/// Renders one subtree by creating a new SelectTemplate for it and appending that template's output
/// to this buffer, so each argument is rendered in isolation and its text lands at the current
/// write position.
/// </summary>
internal void callViaTypeName(DaldaViaCommonTree it) {
    // The source context comes from the nearest ancestor that implements ISourceContextProvider,
    // searched from the node itself, so every argument node must sit under such a provider.
    var st_ctx = it.FindAncestor<ISourceContextProvider>(it).SourceContext;
    var st = new SelectTemplate(Dialect, st_ctx);

#line default
#line hidden

#line 324 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 // PrimaryCulture must be copied before rendering so that culture-dependent literals in the
 // subtree are formatted the same way as in this template.
 st.PrimaryCulture = this.PrimaryCulture; 
#line default
#line hidden

#line 324 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 st.callViaTypeName(it); 
#line default
#line hidden

#line 324 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 // TransformText is read only after st.callViaTypeName has filled the nested buffer; reading it
 // earlier would append nothing.
 this.Write(st.TransformText()); 
#line default
#line hidden
}

/// <summary>
/// ANTLR child lists are typed as ITree; the cast requires every child to be a
/// DaldaViaCommonTree.
/// </summary>
internal void callViaTypeName(Antlr.Runtime.Tree.ITree it) {
    callViaTypeName((DaldaViaCommonTree) it);
}

/// <summary>
/// Maps a function name to its renderer by exact, case-sensitive string comparison, and each branch
/// returns right after rendering. A new function needs both a renderer method and a branch here,
/// and the chosen renderer alone decides which children are read and in what order.
/// </summary>
internal void DispatchFunction(string functionName, AstFunction it) {
    
#line default
#line hidden

#line 330 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
// The branches are tested top to bottom, and at most one renderer runs per call.
if (functionName == "Substring") { 
#line default
#line hidden

#line 330 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Substring(it); 
#line default
#line hidden

#line 330 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 330 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 331 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Iif") { 
#line default
#line hidden

#line 331 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Iif(it); 
#line default
#line hidden

#line 331 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 331 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 332 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Len") { 
#line default
#line hidden

#line 332 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Len(it); 
#line default
#line hidden

#line 332 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 332 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 333 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "IndexOf") { 
#line default
#line hidden

#line 333 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
IndexOf(it); 
#line default
#line hidden

#line 333 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 333 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 334 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "ToLower") { 
#line default
#line hidden

#line 334 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
ToLower(it); 
#line default
#line hidden

#line 334 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 334 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 335 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "ToUpper") { 
#line default
#line hidden

#line 335 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
ToUpper(it); 
#line default
#line hidden

#line 335 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 335 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 336 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Replace") { 
#line default
#line hidden

#line 336 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Replace(it); 
#line default
#line hidden

#line 336 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 336 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 337 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Year") { 
#line default
#line hidden

#line 337 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Year(it); 
#line default
#line hidden

#line 337 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 337 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 338 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Quarter") { 
#line default
#line hidden

#line 338 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Quarter(it); 
#line default
#line hidden

#line 338 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 338 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 339 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "IsoWeek") { 
#line default
#line hidden

#line 339 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
IsoWeek(it); 
#line default
#line hidden

#line 339 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 339 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 340 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "DayOfWeek") { 
#line default
#line hidden

#line 340 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
DayOfWeek(it); 
#line default
#line hidden

#line 340 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 340 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 341 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Month") { 
#line default
#line hidden

#line 341 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Month(it); 
#line default
#line hidden

#line 341 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 341 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 342 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Day") { 
#line default
#line hidden

#line 342 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Day(it); 
#line default
#line hidden

#line 342 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 342 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 343 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Now") { 
#line default
#line hidden

#line 343 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Now(it); 
#line default
#line hidden

#line 343 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 343 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 344 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "UtcNow") { 
#line default
#line hidden

#line 344 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
UtcNow(it); 
#line default
#line hidden

#line 344 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 344 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 345 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "FirstOfMonth") { 
#line default
#line hidden

#line 345 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
FirstOfMonth(it); 
#line default
#line hidden

#line 345 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 345 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 346 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "LastOfMonth") { 
#line default
#line hidden

#line 346 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
LastOfMonth(it); 
#line default
#line hidden

#line 346 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 346 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 347 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "LastOfInterval") { 
#line default
#line hidden

#line 347 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
// LastOfInterval is the only renderer reached from here that throws ArgumentException for a
// missing or wrong payload type.
LastOfInterval(it); 
#line default
#line hidden

#line 347 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 347 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 348 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Today") { 
#line default
#line hidden

#line 348 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Today(it); 
#line default
#line hidden

#line 348 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 348 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 349 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "AddDays") { 
#line default
#line hidden

#line 349 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
AddDays(it); 
#line default
#line hidden

#line 349 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 349 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 350 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "AddMonths") { 
#line default
#line hidden

#line 350 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
AddMonths(it); 
#line default
#line hidden

#line 350 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 350 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 351 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "AddYears") { 
#line default
#line hidden

#line 351 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
AddYears(it); 
#line default
#line hidden

#line 351 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 351 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 352 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "AddHours") { 
#line default
#line hidden

#line 352 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
AddHours(it); 
#line default
#line hidden

#line 352 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 352 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 353 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "AddMinutes") { 
#line default
#line hidden

#line 353 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
AddMinutes(it); 
#line default
#line hidden

#line 353 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 353 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 354 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "AddSeconds") { 
#line default
#line hidden

#line 354 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
AddSeconds(it); 
#line default
#line hidden

#line 354 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 354 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 355 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "IsNullOrEmpty") { 
#line default
#line hidden

#line 355 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
IsNullOrEmpty(it); 
#line default
#line hidden

#line 355 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 355 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 356 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "FormatDateCanonical") { 
#line default
#line hidden

#line 356 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
FormatDateCanonical(it); 
#line default
#line hidden

#line 356 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 356 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 357 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "FormatDateAsPeriod") { 
#line default
#line hidden

#line 357 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
FormatDateAsPeriod(it); 
#line default
#line hidden

#line 357 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 357 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 358 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "ConvertToNumeric") { 
#line default
#line hidden

#line 358 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
ConvertToNumeric(it); 
#line default
#line hidden

#line 358 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 358 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 359 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "CaseWhenGenerator") { 
#line default
#line hidden

#line 359 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
// The payload of CaseWhenGenerator is bound dynamically, so a mismatch shows up only when this
// branch runs.
CaseWhenGenerator(it); 
#line default
#line hidden

#line 359 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 359 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 360 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Soundex") { 
#line default
#line hidden

#line 360 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Soundex(it); 
#line default
#line hidden

#line 360 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 360 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 361 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Round") { 
#line default
#line hidden

#line 361 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
// Round receives the AstFunction as a DaldaViaCommonTree and reads children 1 and 2.
Round(it); 
#line default
#line hidden

#line 361 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 361 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 362 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "Date") { 
#line default
#line hidden

#line 362 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
Date(it); 
#line default
#line hidden

#line 362 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 362 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 363 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "NewDate") { 
#line default
#line hidden

#line 363 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
NewDate(it); 
#line default
#line hidden

#line 363 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 363 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 364 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
if (functionName == "FormatNumber") { 
#line default
#line hidden

#line 364 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
FormatNumber(it); 
#line default
#line hidden

#line 364 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 return; 
#line default
#line hidden

#line 364 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
} else
#line default
#line hidden

#line 365 "D:\Projects\DaldaVia.NET\main-v2\DaldaVia.Data\Database\StringTemplates\FunctionTemplates.tt"
 {
    // A name that matches no branch, including one that differs only in letter case, ends here
    // with ArgumentException that names it, and nothing has been written.
    throw new ArgumentException("Unknown function with name " + functionName);
}
}

#line default
#line hidden
    }
}
