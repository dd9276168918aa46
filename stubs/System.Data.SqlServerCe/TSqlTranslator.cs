// Part of the SQL Server Compact stand-in: turns the T-SQL the data layer sends into SQLite statements.
namespace System.Data.SqlServerCe
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>One statement to run: SQLite text, or schema work done in code.</summary>
    internal sealed class TSqlStep
    {
        public string Sql { get; set; }

        public Action<TSqlSchema> Ddl { get; set; }
    }

    internal enum TokKind
    {
        Word,
        Name,
        Text,
        Number,
        Param,
        Op,
        Comma,
        Semi,
        Dot,
        Group,
    }

    /// <summary>A token; a Group is a parenthesised list of tokens.</summary>
    internal sealed class Tok
    {
        public Tok(TokKind kind, string text, List<Tok> items = null)
        {
            this.Kind = kind;
            this.Text = text;
            this.Items = items;
        }

        public TokKind Kind { get; }

        public string Text { get; }

        public List<Tok> Items { get; }

        public bool Is(string word) => this.Kind == TokKind.Word && string.Equals(this.Text, word, StringComparison.OrdinalIgnoreCase);

        public bool IsOp(string op) => this.Kind == TokKind.Op && this.Text == op;
    }

    internal static class TSqlTranslator
    {
        private static readonly ConcurrentDictionary<string, TSqlStep[]> Cache = new ConcurrentDictionary<string, TSqlStep[]>();

        /// <summary>Words that never end an operand, so a following '+' is not an addition of theirs.</summary>
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "ON", "AS", "SET", "VALUES", "WHEN", "THEN", "ELSE", "CASE", "IN", "IS",
            "LIKE", "BETWEEN", "BY", "HAVING", "JOIN", "UNION", "ALL", "DISTINCT", "TOP", "INTO", "EXISTS", "LIMIT", "OFFSET", "ORDER",
            "GROUP", "INNER", "LEFT", "RIGHT", "OUTER", "CROSS", "UPDATE", "DELETE", "INSERT", "ESCAPE", "RETURN", "EXCEPT", "INTERSECT",
        };

        public static List<TSqlStep> Translate(string text)
        {
            if (Cache.Count > 2000)
            {
                Cache.Clear();
            }

            // Text holding several statements separated by semicolons is split here, and each
            // statement becomes its own step. SQL Server Compact, by contrast, rejects more than
            // one statement in a single command.
            return Cache.GetOrAdd(text, t => Split(Nest(Tokenize(t))).SelectMany(TranslateStatement).DefaultIfEmpty(new TSqlStep { Sql = "SELECT 1 WHERE 0" }).ToArray()).ToList();
        }

        public static List<Tok> Parse(string text) => Nest(Tokenize(text));

        public static string Emit(IEnumerable<Tok> tokens)
        {
            var sb = new StringBuilder();
            Tok previous = null;
            foreach (var t in tokens)
            {
                bool tight = previous == null || previous.Kind == TokKind.Dot || t.Kind == TokKind.Dot || t.Kind == TokKind.Comma
                    || (t.Kind == TokKind.Group && (previous.Kind == TokKind.Word || previous.Kind == TokKind.Name));
                sb.Append(tight ? string.Empty : " ").Append(t.Kind == TokKind.Group ? "(" + Emit(t.Items) + ")" : t.Text);
                previous = t;
            }

            return sb.ToString();
        }

        public static string Unquote(string name) => name.Length > 1 && (name[0] == '[' || name[0] == '"') ? name.Substring(1, name.Length - 2) : name;

        public static string Quote(string text) => "'" + text.Replace("'", "''") + "'";

        public static List<List<Tok>> SplitOn(List<Tok> tokens, TokKind kind)
        {
            var parts = new List<List<Tok>> { new List<Tok>() };
            foreach (var t in tokens)
            {
                if (t.Kind == kind)
                {
                    parts.Add(new List<Tok>());
                }
                else
                {
                    parts[parts.Count - 1].Add(t);
                }
            }

            return parts;
        }

        public static Tok Group(IEnumerable<Tok> items) => new Tok(TokKind.Group, null, items.ToList());

        /// <summary>
        /// Rewrites the T-SQL of one statement or expression: CONVERT and CAST, date parts, ISNULL,
        /// table hints, INFORMATION_SCHEMA views, TOP and OFFSET/FETCH, and '+' (tsql_add, which
        /// concatenates strings and adds numbers).
        /// </summary>
        public static List<Tok> Rewrite(List<Tok> seq, ref bool informationSchema)
        {
            var output = new List<Tok>();
            var limits = new List<KeyValuePair<int, List<Tok>>>();
            for (int i = 0; i < seq.Count; i++)
            {
                var t = seq[i];
                var next = i + 1 < seq.Count ? seq[i + 1] : null;
                bool call = next != null && next.Kind == TokKind.Group;
                if (t.Kind == TokKind.Group)
                {
                    output.Add(Group(Rewrite(t.Items, ref informationSchema)));
                }
                else if (call && (t.Is("CONVERT") || t.Is("CAST")))
                {
                    var items = next.Items;
                    int asIndex = items.FindLastIndex(x => x.Is("AS"));
                    var type = t.Is("CAST") ? items.Skip(asIndex + 1) : SplitOn(items, TokKind.Comma)[0];
                    var args = t.Is("CAST") ? new List<List<Tok>> { items.Take(asIndex).ToList() } : SplitOn(items, TokKind.Comma).Skip(1).ToList();
                    output.Add(new Tok(TokKind.Word, "tsql_convert"));
                    output.Add(Group(Join(new[] { new List<Tok> { new Tok(TokKind.Text, Quote(Emit(type))) } }.Concat(args), ref informationSchema)));
                    i++;
                }
                else if (call && (t.Is("DATEADD") || t.Is("DATEDIFF") || t.Is("DATEPART")) && next.Items.Count > 1 && next.Items[0].Kind == TokKind.Word)
                {
                    var args = SplitOn(next.Items, TokKind.Comma);
                    args[0] = new List<Tok> { new Tok(TokKind.Text, Quote(next.Items[0].Text.ToLowerInvariant())) };
                    output.Add(t);
                    output.Add(Group(Join(args, ref informationSchema)));
                    i++;
                }
                else if (call && t.Is("ISNULL"))
                {
                    output.Add(new Tok(TokKind.Word, "ifnull"));
                }
                else if (call && t.Is("WITH") && output.Count > 0 && (output[output.Count - 1].Kind == TokKind.Name || output[output.Count - 1].Kind == TokKind.Word)
                    && next.Items.All(x => x.Kind == TokKind.Word || x.Kind == TokKind.Comma))
                {
                    // Table hints such as WITH (UpdLock): SQLite locks the whole file anyway.
                    i++;
                }
                else if (t.Is("INFORMATION_SCHEMA") && next != null && next.Kind == TokKind.Dot && i + 2 < seq.Count)
                {
                    output.Add(new Tok(TokKind.Word, "temp"));
                    output.Add(next);
                    output.Add(new Tok(TokKind.Word, "tsql_" + Unquote(seq[i + 2].Text).ToLowerInvariant()));
                    informationSchema = true;
                    i += 2;
                }
                else if (t.Is("TOP") && next != null && output.Count > 0 && (output[output.Count - 1].Is("SELECT") || output[output.Count - 1].Is("DISTINCT")))
                {
                    limits.Add(new KeyValuePair<int, List<Tok>>(output.Count, Rewrite(new List<Tok> { next }, ref informationSchema)));
                    i++;
                }
                else if ((t.Kind == TokKind.Name || t.Kind == TokKind.Word) && next != null && next.Kind == TokKind.Dot && i + 3 < seq.Count && seq[i + 3].IsOp("=")
                    && output.Count > 0 && (output[output.Count - 1].Is("SET") || output[output.Count - 1].Kind == TokKind.Comma)
                    && seq.Take(i).Any(x => x.Is("UPDATE")) && !seq.Take(i).Any(x => x.Is("WHERE")))
                {
                    // UPDATE t SET t.c = ...: SQLite takes only the bare column name there.
                    i++;
                }
                else if (t.Is("OFFSET") && next != null)
                {
                    // OFFSET m ROWS [FETCH NEXT n ROWS ONLY] becomes LIMIT n OFFSET m.
                    var offset = Rewrite(new List<Tok> { next }, ref informationSchema);
                    var count = new List<Tok> { new Tok(TokKind.Number, "-1") };
                    i += 2;
                    if (i + 1 < seq.Count && seq[i + 1].Is("FETCH"))
                    {
                        count = Rewrite(new List<Tok> { seq[i + 3] }, ref informationSchema);
                        i += 5;
                    }

                    output.Add(new Tok(TokKind.Word, "LIMIT"));
                    output.AddRange(count);
                    output.Add(new Tok(TokKind.Word, "OFFSET"));
                    output.AddRange(offset);
                }
                else
                {
                    output.Add(t);
                }
            }

            for (int k = limits.Count - 1; k >= 0; k--)
            {
                // The TOP of a SELECT goes to the end of that SELECT: before a UNION or at the end.
                int end = output.FindIndex(limits[k].Key, x => x.Is("UNION") || x.Is("EXCEPT") || x.Is("INTERSECT"));
                output.InsertRange(end < 0 ? output.Count : end, new[] { new Tok(TokKind.Word, "LIMIT") }.Concat(limits[k].Value));
            }

            RewritePlus(output);
            return output;
        }

        private static IEnumerable<TSqlStep> TranslateStatement(List<Tok> statement)
        {
            while (statement.Count == 1 && statement[0].Kind == TokKind.Group)
            {
                // A bare "(select ...)" is run as the query inside.
                statement = statement[0].Items;
            }

            if (statement.Count == 0)
            {
                yield break;
            }

            if (statement.Count > 2 && statement[0].Is("CREATE") && statement[1].Is("TABLE"))
            {
                yield return new TSqlStep { Sql = TSqlSchema.CreateTable(statement) };
                yield break;
            }

            if (statement.Count > 4 && statement[0].Is("ALTER") && statement[1].Is("TABLE"))
            {
                var step = TSqlSchema.AlterTable(statement);
                if (step != null)
                {
                    yield return step;
                    yield break;
                }
            }

            bool informationSchema = false;
            var sql = Emit(Rewrite(statement, ref informationSchema));
            if (informationSchema)
            {
                yield return new TSqlStep { Ddl = schema => schema.RefreshInformationSchema() };
            }

            yield return new TSqlStep { Sql = sql };
        }

        private static List<Tok> Join(IEnumerable<List<Tok>> args, ref bool informationSchema)
        {
            var result = new List<Tok>();
            foreach (var arg in args)
            {
                if (result.Count > 0)
                {
                    result.Add(new Tok(TokKind.Comma, ","));
                }

                result.AddRange(Rewrite(arg, ref informationSchema));
            }

            return result;
        }

        /// <summary>Replaces each binary "a + b" by "tsql_add(a, b)", keeping T-SQL precedence.</summary>
        private static void RewritePlus(List<Tok> s)
        {
            for (int i = 1; i < s.Count - 1; i++)
            {
                if (!s[i].IsOp("+") || !IsOperandEnd(s[i - 1]))
                {
                    continue;
                }

                int start = PrimaryStart(s, i - 1);
                while (start >= 2 && s[start - 1].Kind == TokKind.Op && "*/%+-".Contains(s[start - 1].Text) && IsOperandEnd(s[start - 2]))
                {
                    start = PrimaryStart(s, start - 2);
                }

                if (start >= 1 && (s[start - 1].IsOp("-") || s[start - 1].IsOp("+")) && (start == 1 || !IsOperandEnd(s[start - 2])))
                {
                    start--;
                }

                int end = PrimaryEnd(s, i + 1);
                while (end + 2 < s.Count && s[end + 1].Kind == TokKind.Op && "*/%".Contains(s[end + 1].Text))
                {
                    end = PrimaryEnd(s, end + 2);
                }

                var arguments = s.GetRange(start, i - start).Concat(new[] { new Tok(TokKind.Comma, ",") }).Concat(s.GetRange(i + 1, end - i)).ToList();
                s.RemoveRange(start, end - start + 1);
                s.InsertRange(start, new[] { new Tok(TokKind.Word, "tsql_add"), Group(arguments) });
                i = start + 1;
            }
        }

        private static bool IsOperandEnd(Tok t)
        {
            return t.Kind == TokKind.Name || t.Kind == TokKind.Text || t.Kind == TokKind.Number || t.Kind == TokKind.Param || t.Kind == TokKind.Group
                || (t.Kind == TokKind.Word && (t.Is("END") || !Keywords.Contains(t.Text)));
        }

        private static bool IsFunctionName(Tok t) => t.Kind == TokKind.Word && !Keywords.Contains(t.Text);

        private static int PrimaryStart(List<Tok> s, int end)
        {
            int start = end;
            if (s[end].Is("END"))
            {
                for (int depth = 0; start >= 0; start--)
                {
                    depth += s[start].Is("END") ? 1 : s[start].Is("CASE") ? -1 : 0;
                    if (depth == 0)
                    {
                        break;
                    }
                }
            }
            else if (s[end].Kind == TokKind.Group)
            {
                start = end > 0 && IsFunctionName(s[end - 1]) ? end - 1 : end;
            }

            while (start >= 2 && s[start - 1].Kind == TokKind.Dot)
            {
                start -= 2;
            }

            return Math.Max(start, 0);
        }

        private static int PrimaryEnd(List<Tok> s, int start)
        {
            if (s[start].IsOp("-") || s[start].IsOp("+"))
            {
                return PrimaryEnd(s, start + 1);
            }

            int end = start;
            if (s[start].Is("CASE"))
            {
                for (int depth = 0; end < s.Count; end++)
                {
                    depth += s[end].Is("CASE") ? 1 : s[end].Is("END") ? -1 : 0;
                    if (depth == 0)
                    {
                        break;
                    }
                }
            }
            else if (IsFunctionName(s[start]) && start + 1 < s.Count && s[start + 1].Kind == TokKind.Group)
            {
                end = start + 1;
            }

            while (end + 2 < s.Count && s[end + 1].Kind == TokKind.Dot)
            {
                end += 2;
            }

            return Math.Min(end, s.Count - 1);
        }

        private static List<List<Tok>> Split(List<Tok> tokens) => SplitOn(tokens, TokKind.Semi).Where(p => p.Count > 0).ToList();

        private static List<Tok> Nest(List<Tok> flat)
        {
            var stack = new Stack<List<Tok>>();
            var current = new List<Tok>();
            foreach (var t in flat)
            {
                if (t.IsOp("("))
                {
                    stack.Push(current);
                    current = new List<Tok>();
                }
                else if (t.IsOp(")"))
                {
                    if (stack.Count == 0)
                    {
                        throw new SqlCeException(0, "There was an error parsing the query. [ Token in error = ) ]");
                    }

                    var group = Group(current);
                    current = stack.Pop();
                    current.Add(group);
                }
                else
                {
                    current.Add(t);
                }
            }

            if (stack.Count > 0)
            {
                throw new SqlCeException(0, "There was an error parsing the query. [ Missing ) ]");
            }

            return current;
        }

        private static List<Tok> Tokenize(string sql)
        {
            var tokens = new List<Tok>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '-' && At(sql, i + 1) == '-')
                {
                    while (i < sql.Length && sql[i] != '\n')
                    {
                        i++;
                    }
                }
                else if (c == '/' && At(sql, i + 1) == '*')
                {
                    int close = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = close < 0 ? sql.Length : close + 2;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n' || c == 'X' || c == 'x') && At(sql, i + 1) == '\''))
                {
                    // N'...' is a plain string here; X'...' a blob literal.
                    int quote = c == '\'' ? i : i + 1;
                    i = quote + 1;
                    while (i < sql.Length && (sql[i] != '\'' || At(sql, i + 1) == '\''))
                    {
                        i += sql[i] == '\'' ? 2 : 1;
                    }

                    i++;
                    tokens.Add(new Tok(TokKind.Text, (c == 'X' || c == 'x' ? "X" : string.Empty) + sql.Substring(quote, i - quote)));
                }
                else if (c == '[' || c == '"')
                {
                    i = sql.IndexOf(c == '[' ? ']' : '"', i + 1) + 1;
                    if (i == 0)
                    {
                        throw new SqlCeException(0, "There was an error parsing the query. [ Unclosed identifier ]");
                    }

                    tokens.Add(new Tok(TokKind.Name, sql.Substring(start, i - start)));
                }
                else if (c == '0' && (At(sql, i + 1) == 'x' || At(sql, i + 1) == 'X'))
                {
                    i += 2;
                    while (i < sql.Length && Uri.IsHexDigit(sql[i]))
                    {
                        i++;
                    }

                    var hex = sql.Substring(start + 2, i - start - 2);
                    tokens.Add(new Tok(TokKind.Text, "X'" + (hex.Length % 2 == 1 ? "0" : string.Empty) + hex + "'"));
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(sql, i + 1))))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.' || ((sql[i] == 'e' || sql[i] == 'E') && (char.IsDigit(At(sql, i + 1)) || At(sql, i + 1) == '-'))))
                    {
                        i += sql[i] == 'e' || sql[i] == 'E' ? 2 : 1;
                    }

                    tokens.Add(new Tok(TokKind.Number, sql.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
                    {
                        i++;
                    }

                    var word = sql.Substring(start, i - start);
                    tokens.Add(c == '@' ? new Tok(TokKind.Param, word.ToLowerInvariant()) : new Tok(TokKind.Word, word));
                }
                else
                {
                    i++;
                    var two = i < sql.Length ? sql.Substring(start, 2) : null;
                    if (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "||")
                    {
                        i++;
                    }

                    var text = sql.Substring(start, i - start);
                    tokens.Add(new Tok(c == ',' ? TokKind.Comma : c == ';' ? TokKind.Semi : c == '.' ? TokKind.Dot : TokKind.Op, text));
                }
            }

            return tokens;
        }

        private static char At(string s, int index) => index < s.Length ? s[index] : '\0';
    }
}
