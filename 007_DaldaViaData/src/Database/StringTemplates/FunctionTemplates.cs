namespace DaldaVia.Data.Database.StringTemplates {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    public class FunctionTemplates : SqlTransformBase {
        public override string TransformText() {
            return this.GenerationEnvironment.ToString();
        }

        internal void Substring(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("SUBSTRING(");
            foreach (var v in System.Linq.Enumerable.Skip(it.Children, 1)) {
                this.callViaTypeName(v);
                if (v != System.Linq.Enumerable.Last(it.Children)) {
                    this.Write(",");
                }
            }
            this.Write(")");
        }

        internal void Iif(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.CaseWhenThen(((DaldaVia.Data.QueryLanguage.DaldaViaCommonTree)(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)))));
            this.CaseThen(((DaldaVia.Data.QueryLanguage.DaldaViaCommonTree)(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 2)))));
            this.CaseElse(((DaldaVia.Data.QueryLanguage.DaldaViaCommonTree)(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 3)))));
        }

        internal void CaseWhenThen(DaldaVia.Data.QueryLanguage.DaldaViaCommonTree it) {
            var literal = it as DaldaVia.Data.QueryLanguage.AstLiteral;
            if (literal?.IsBoolean == true) {
                this.Write("CASE WHEN CONVERT(bit, \'");
                this.Write(this.ToStringHelper.ToStringWithCulture(it));
                this.Write("\') = 1 THEN ");
            }
            else {
                this.Write("CASE WHEN ");
                this.callViaTypeName(it);
                this.Write(" THEN ");
            }
        }

        internal void CaseThen(DaldaVia.Data.QueryLanguage.DaldaViaCommonTree it) {
            this.callViaTypeName(it);
        }

        internal void CaseElse(DaldaVia.Data.QueryLanguage.DaldaViaCommonTree it) {
            if ((it != null)) {
                this.Write(" ELSE ");
                this.callViaTypeName(it);
            }
            this.Write(" END ");
        }

        internal void Len(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("LEN(");
            this.callViaTypeName(((DaldaVia.Data.QueryLanguage.DaldaViaCommonTree)(System.Linq.Enumerable.Last(it.Children))));
            this.Write(")");
        }

        internal void IndexOf(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("CHARINDEX(");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 2)));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void ToLower(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("LOWER(");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void ToUpper(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("UPPER(");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void Replace(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("REPLACE(");
            foreach (var v in System.Linq.Enumerable.Skip(it.Children, 1)) {
                this.callViaTypeName(v);
                if (v != System.Linq.Enumerable.Last(System.Linq.Enumerable.Skip(it.Children, 1))) {
                    this.Write(",");
                }
            }
            this.Write(")");
        }

        internal void Year(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEPART(yyyy, ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void Quarter(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEPART(qq, ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void IsoWeek(DaldaVia.Data.QueryLanguage.AstFunction it) {
            if ((this.Dialect == SqlDialect.SqlCompact)) {
                throw new System.NotImplementedException("SqlCompact currently does not support :IsoWeek");
            }
            if ((this.Dialect == SqlDialect.SqlServer)) {
                this.Write("DATEPART(isowk, ");
                this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                this.Write(")");
            }
        }

        internal void DayOfWeek(DaldaVia.Data.QueryLanguage.AstFunction it) {
            if ((this.Dialect == SqlDialect.SqlCompact)) {
                this.Write("((DATEPART(weekday, ");
                this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                this.Write(") % 8) - 1)");
            }
            else if ((this.Dialect == SqlDialect.SqlServer)) {
                this.Write("(( @@datefirst - 1 + datepart(weekday, ");
                this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                this.Write(") ) % 7)");
            }
        }

        internal void Month(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEPART(mm, ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void Day(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEPART(dd, ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void Now(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("GETDATE()");
        }

        internal void UtcNow(DaldaVia.Data.QueryLanguage.AstFunction it) {
            if ((this.Dialect == SqlDialect.SqlCompact)) {
                throw new System.NotSupportedException("SqlCompact currently does not support :UtcNow");
            }
            this.Write("SYSUTCDATETIME()");
        }

        internal void FirstOfMonth(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("(DATEADD(mm, DATEDIFF(mm,0,");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write("), 0))");
        }

        internal void LastOfMonth(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("(DATEADD(mm, DATEDIFF(mm,0,");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(") + 1, -1))");
        }

        internal void Date(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEADD(dd, 0, DATEDIFF(dd, 0, ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write("))");
        }

        internal void NewDate(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("CONVERT(DATETIME, CONVERT(NVARCHAR, \'");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write("-");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 2)));
            this.Write("-");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 3)));
            this.Write("\', 101), 101)");
        }

        internal void LastOfInterval(DaldaVia.Data.QueryLanguage.AstFunction it) {
            DaldaVia.Data.QueryLanguage.Functions.LastOfInterval payload = (it.Payload as DaldaVia.Data.QueryLanguage.Functions.LastOfInterval);
            if ((payload == null)) {
                throw new System.ArgumentException("Unknown payload type");
            }
            switch (payload.IntervalType) {
                case DaldaVia.Data.DataModel.TimeIntervalType.Day:
                    this.Write("CONVERT(DATETIME, CONVERT(NVARCHAR, ");
                    this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                    this.Write(", 101), 101)");
                    break;
                case DaldaVia.Data.DataModel.TimeIntervalType.Week:
                    if ((this.Dialect == SqlDialect.SqlCompact)) {
                        this.Write("DATEADD(dd, 0, DATEDIFF(dd, 0, DATEADD(DAY , ((7 - (DATEPART(dw, ");
                        this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                        this.Write(") - ");
                        this.Write(this.ToStringHelper.ToStringWithCulture(payload.GetFirstDayOfWeekOffset));
                        this.Write(")) % 7), ");
                        this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                        this.Write(")))");
                    }
                    else {
                        this.Write("DATEADD(dd, 0, DATEDIFF(dd, 0, DATEADD(DAY , ((7 - (DATEPART(dw, ");
                        this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                        this.Write(") + @@DATEFIRST - 14 - ");
                        this.Write(this.ToStringHelper.ToStringWithCulture(payload.GetFirstDayOfWeekOffset));
                        this.Write(")) % 7), ");
                        this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                        this.Write(")))");
                    }
                    break;
                case DaldaVia.Data.DataModel.TimeIntervalType.Month:
                    this.LastOfMonth(it);
                    break;
                case DaldaVia.Data.DataModel.TimeIntervalType.Quarter:
                    this.Write("DATEADD(dd, -1, DATEADD(mm, (-(DATEPART(mm, ");
                    this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                    this.Write(") - 1) % 3) + 3, (DATEADD(mm, DATEDIFF(mm, 0, ");
                    this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                    this.Write("), 0))))");
                    break;
                case DaldaVia.Data.DataModel.TimeIntervalType.Year:
                    this.Write("DATEADD(dd, -1, DATEADD(mm, -(DATEPART(mm, ");
                    this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                    this.Write(") - 1) + 12, (DATEADD(mm, DATEDIFF(mm, 0, ");
                    this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                    this.Write("), 0))))");
                    break;
                default:
                    throw new System.ArgumentException(string.Format("LastOfInterval: Unsupported interval type: {0}", payload.IntervalType.ToString()));
            }
        }

        internal void Today(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("CONVERT(DATETIME, CONVERT(NVARCHAR, GETDATE(), 101), 101)");
        }

        internal void AddDays(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEADD(day, ");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void AddMonths(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEADD(month, ");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void AddYears(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEADD(year, ");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void AddHours(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEADD(hour, ");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void AddMinutes(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEADD(minute, ");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void AddSeconds(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEADD(second, ");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void DurationInSeconds(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("DATEDIFF(SS, ");
            this.callViaTypeName((System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)) as DaldaVia.Data.QueryLanguage.DaldaViaCommonTree));
            this.Write(", ");
            this.callViaTypeName((System.Linq.Enumerable.Last(it.Children) as DaldaVia.Data.QueryLanguage.DaldaViaCommonTree));
            this.Write(")");
        }

        internal void SecondsToHours(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("(");
            this.callViaTypeName((System.Linq.Enumerable.Last(it.Children) as DaldaVia.Data.QueryLanguage.DaldaViaCommonTree));
            this.Write(" / CAST(3600 AS DECIMAL(38)))");
        }

        internal void IsNullOrEmpty(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("(CASE WHEN (");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(" IS NULL OR ");
            this.callViaTypeName(System.Linq.Enumerable.Last(it.Children));
            this.Write(" = \'\') THEN \'True\' ELSE \'False\' END)");
        }

        internal void FormatDateCanonical(DaldaVia.Data.QueryLanguage.AstFunction it) {
            if ((it.Payload as DaldaVia.Data.QueryLanguage.Functions.FormatDateCanonical).RenderTime) {
                this.Write("REPLACE(CONVERT(NVARCHAR(19), CONVERT(DATETIME, ");
                this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                this.Write(", 120), 120), \'/\', \'-\')");
            }
            else {
                this.Write("REPLACE(CONVERT(NVARCHAR(10), CONVERT(DATETIME, ");
                this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
                this.Write(", 120), 111), \'/\', \'-\')");
            }
        }

        internal void FormatDateAsPeriod(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("REPLACE(CONVERT(NVARCHAR(7), CONVERT(DATETIME, ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(", 120), 120), \'-\', \'/\')");
        }

        internal void FormatDate(DaldaVia.Data.QueryLanguage.AstFunction it) {
            if ((this.Dialect == SqlDialect.SqlCompact)) {
                throw new System.NotImplementedException("SqlCompact currently does not support :FormatDate");
            }
            this.Write("FORMAT(");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 2)));
            this.Write(", \'");
            this.Write(this.ToStringHelper.ToStringWithCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name));
            this.Write("\'");
            this.Write(")");
        }

        internal void ConvertToNumeric(DaldaVia.Data.QueryLanguage.AstFunction it) {
            DaldaVia.Data.QueryLanguage.Functions.ConvertToNumeric payload = (it.Payload as DaldaVia.Data.QueryLanguage.Functions.ConvertToNumeric);
            this.Write("CAST(");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(" AS DECIMAL(");
            this.Write(this.ToStringHelper.ToStringWithCulture(payload.Precision));
            this.Write(", ");
            this.Write(this.ToStringHelper.ToStringWithCulture(payload.Scale));
            this.Write("))");
        }

        internal void FormatNumber(DaldaVia.Data.QueryLanguage.AstFunction it) {
            if ((System.Linq.Enumerable.ElementAt(it.Children, 2).ToString() != "d")) {
                throw new System.NotSupportedException("Only \'d\' is supported as a format specifier to FormatNumber on SQL");
            }
            this.Write("CONVERT(nvarchar(30), ");
            this.callViaTypeName(System.Linq.Enumerable.ElementAt(it.Children, 1));
            this.Write(", 128)");
        }

        internal void CaseWhenGenerator(DaldaVia.Data.QueryLanguage.AstFunction it) {
            dynamic payload = it.Payload;
            this.Write("(CASE ");
            if ((payload.MatchingExpression != null)) {
                this.callViaTypeName(payload.MatchingExpression);
            }
            this.Write(" ");
            foreach (var tuple in payload.Tuples) {
                this.Write(" WHEN ");
                this.callViaTypeName(tuple.Item1);
                this.Write(" THEN ");
                this.callViaTypeName(tuple.Item2);
                this.Write(" ");
                if ((tuple != System.Linq.Enumerable.Last(payload.Tuples))) {
                    this.Write(" ");
                }
            }
            this.Write(" ELSE ");
            this.callViaTypeName(payload.ElseValue);
            this.Write(" END)");
        }

        internal void Soundex(DaldaVia.Data.QueryLanguage.AstFunction it) {
            this.Write("SOUNDEX(");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(")");
        }

        internal void Round(DaldaVia.Data.QueryLanguage.DaldaViaCommonTree it) {
            this.Write("ROUND(");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 1)));
            this.Write(", ");
            this.callViaTypeName(System.Linq.Enumerable.First(System.Linq.Enumerable.Skip(it.Children, 2)));
            this.Write(")");
        }

        internal void callViaTypeName(DaldaVia.Data.QueryLanguage.DaldaViaCommonTree it) {
            DaldaVia.Data.QueryLanguage.AstSourceContext sourceCtx = it.FindAncestor<DaldaVia.Data.QueryLanguage.ISourceContextProvider>(it).SourceContext;
            DaldaVia.Data.Database.StringTemplates.SelectTemplate selectTemplate = new DaldaVia.Data.Database.StringTemplates.SelectTemplate(this.Dialect, sourceCtx);
            selectTemplate.PrimaryCulture = this.PrimaryCulture;
            selectTemplate.callViaTypeName(it);
            this.Write(selectTemplate.TransformText());
        }

        internal void callViaTypeName(Antlr.Runtime.Tree.ITree it) {
            this.callViaTypeName(((DaldaVia.Data.QueryLanguage.DaldaViaCommonTree)(it)));
        }

        internal void DispatchFunction(string functionName, DaldaVia.Data.QueryLanguage.AstFunction it) {
            switch (functionName) {
                case "Substring" :
                    this.Substring(it);
                    break;
                case "Iif" :
                    this.Iif(it);
                    break;
                case "Len" :
                    this.Len(it);
                    break;
                case "IndexOf" :
                    this.IndexOf(it);
                    break;
                case "ToLower" :
                    this.ToLower(it);
                    break;
                case "ToUpper" :
                    this.ToUpper(it);
                    break;
                case "Replace" :
                    this.Replace(it);
                    break;
                case "Year" :
                    this.Year(it);
                    break;
                case "Quarter" :
                    this.Quarter(it);
                    break;
                case "IsoWeek" :
                    this.IsoWeek(it);
                    break;
                case "DayOfWeek" :
                    this.DayOfWeek(it);
                    break;
                case "Month" :
                    this.Month(it);
                    break;
                case "Day" :
                    this.Day(it);
                    break;
                case "Now" :
                    this.Now(it);
                    break;
                case "UtcNow" :
                    this.UtcNow(it);
                    break;
                case "FirstOfMonth" :
                    this.FirstOfMonth(it);
                    break;
                case "LastOfMonth" :
                    this.LastOfMonth(it);
                    break;
                case "LastOfInterval" :
                    this.LastOfInterval(it);
                    break;
                case "Today" :
                    this.Today(it);
                    break;
                case "AddDays" :
                    this.AddDays(it);
                    break;
                case "AddMonths" :
                    this.AddMonths(it);
                    break;
                case "AddYears" :
                    this.AddYears(it);
                    break;
                case "AddHours" :
                    this.AddHours(it);
                    break;
                case "AddMinutes" :
                    this.AddMinutes(it);
                    break;
                case "AddSeconds" :
                    this.AddSeconds(it);
                    break;
                case "DurationInSeconds" :
                    this.DurationInSeconds(it);
                    break;
                case "SecondsToHours" :
                    this.SecondsToHours(it);
                    break;
                case "IsNullOrEmpty" :
                    this.IsNullOrEmpty(it);
                    break;
                case "FormatDateCanonical" :
                    this.FormatDateCanonical(it);
                    break;
                case "FormatDateAsPeriod" :
                    this.FormatDateAsPeriod(it);
                    break;
                case "ConvertToNumeric" :
                    this.ConvertToNumeric(it);
                    break;
                case "CaseWhenGenerator" :
                    this.CaseWhenGenerator(it);
                    break;
                case "Soundex" :
                    this.Soundex(it);
                    break;
                case "Round" :
                    this.Round(it);
                    break;
                case "Date" :
                    this.Date(it);
                    break;
                case "NewDate" :
                    this.NewDate(it);
                    break;
                case "FormatNumber" :
                    this.FormatNumber(it);
                    break;
                case "FormatDate" :
                    this.FormatDate(it);
                    break;
                default :
                    throw new System.ArgumentException(("Unknown function with name " + functionName));
            }
        }

        public FunctionTemplates(SqlDialect dialect) : 
                base(dialect) {
        }
        
        public FunctionTemplates(System.Text.StringBuilder generationEnvironment, SqlDialect dialect) : 
                base(generationEnvironment, dialect) {
        }
    }
}
