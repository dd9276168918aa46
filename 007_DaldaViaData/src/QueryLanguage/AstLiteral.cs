/*
 * Holds a literal node's CLR value, parsed once from the token text according to its token type.
 * It also converts back: CreateTokenFromClrValue builds a token node whose text this same parser
 * can read again. When asked, string values can be swapped for a generated parameter token. The
 * Is* checks and GetClrType all compare the runtime type of Value.
 */
using System;
using DaldaVia.Common;
using Antlr.Runtime;
using System.Globalization;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// Encapsulates a node in a typed query language AST that represents a literal.
    /// </summary>
    [Serializable]
    internal class AstLiteral : DaldaViaCommonTree
    {
        /// <summary>
        /// The token types of the generated QueryLanguageParser that literal nodes use.
        /// </summary>
        private const int LogicalToken = QueryLanguageParser.LITERALBOOLEAN;
        private const int DateToken = QueryLanguageParser.LITERALDATE;
        private const int DateTimeToken = QueryLanguageParser.LITERALDATETIME;
        private const int GuidToken = QueryLanguageParser.LITERALGUID;
        private const int NullToken = QueryLanguageParser.LITERALNULL;
        private const int NumericToken = QueryLanguageParser.LITERALNUMERIC;
        private const int StringToken = QueryLanguageParser.LITERALSTRING;
        private const int TimeToken = QueryLanguageParser.LITERALTIME;
        /// <summary>
        /// Parameter-access token, used when a string value is replaced by a generated parameter
        /// name.
        /// </summary>
        private const int StringParameterToken = QueryLanguageParser.PARAMETERACCESS;

        /// <summary>
        /// The constructors are private; within this code, instances come from CreateAstLiteral
        /// with Value already set.
        /// </summary>
        private AstLiteral()
        {

        }

        private AstLiteral(IToken token)
            : base(token)
        {

        }

        /// <summary>
        /// Gets and sets the literal value that this node represents within in AST.
        /// </summary>
        public object Value { get; private set; }
        
        /// <summary>
        /// Gets the number of digits after the decimal point of the literal's value.
        /// 0 is returned if the value does not represent a decimal value.
        /// </summary>
        public int Scale
        {
            get
            {
                if (this.Value != null && this.Value is decimal)
                {
                    // Element 3 of decimal.GetBits is the flags word, where bits 16 and up hold
                    // the scale (0–28). For 1.25m the scale is 2, and for 7m it is 0.
                    return (decimal.GetBits((decimal)this.Value)[3] >> 16) & 0x1F;
                }

                return 0;
            }
        }

        /// <summary>
        /// Determines whether this node carriers a boolean literal value.
        /// </summary>
        public bool IsBoolean
        {
            get
            {
                return this.GetClrType() == typeof(bool);
            }
        }

        /// <summary>
        /// Determins whether this node carries a string literal value.
        /// </summary>
        public bool IsString
        {
            get
            {
                return this.GetClrType() == typeof(string);
            }
        }

        /// <summary>
        /// Determins whether this node carries a DateTime literal value.
        /// </summary>
        public bool IsDateTime
        {
            get
            {
                return this.GetClrType() == typeof(DateTime);
            }
        }

        /// <summary>
        /// Determins whether this node carriers a numeric literal value.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                // Numeric literals are always parsed to decimal, so only decimal counts as numeric
                // here.
                return this.GetClrType() == typeof(decimal);
            }
        }

        #region [Conversions]
        public static AstLiteral CreateAstLiteral(IToken token)
        {
            // The token text is converted right away, so a malformed literal fails when the node
            // is created.
            return new AstLiteral(token) { Value = AstLiteral.CreateClrValue(token.Text, token.Type) };
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public override Type GetClrType()
        {
            return this.Value.GetType();
        }

        internal static DaldaViaCommonTree CreateTokenFromClrValue(object value)
        {
            var adaptor = new QueryLanguageTreeAdaptor();

            if (value != null)
            {
                Type valueType = value.GetType();
                if (valueType == typeof(string))
                {
                    return adaptor.Create(StringToken, (string)value) as DaldaViaCommonTree;
                }
                else if (valueType == typeof(bool))
                {
                    bool boolValue = (bool)value;
                    // "True"/"False" round-trips through the case-insensitive comparison in
                    // CreateClrValue.
                    return adaptor.Create(
                      LogicalToken,
                      (boolValue ? "True" : "False")) as DaldaViaCommonTree;
                }
                else if (valueType == typeof(DateTime))
                {
                    DateTime dateTimeValue = (DateTime)value;
                    // The sortable "s" format gives yyyy-MM-ddTHH:mm:ss. Replacing T with a space
                    // matches the datetime literal text, which CreateClrValue turns back to T
                    // before parsing.
                    return adaptor.Create(
                      DateTimeToken,
                      dateTimeValue.ToString("s").Replace("T", " ")) as DaldaViaCommonTree;
                }
                else if (valueType == typeof(int) || valueType == typeof(decimal))
                {
                    // Integers are widened to decimal. Invariant "g" formatting keeps the
                    // decimal's scale, so 12.50m becomes "12.50".
                    return adaptor.Create(
                      NumericToken,
                      Convert.ToDecimal(value).ToString("g", CultureInfo.InvariantCulture)) as DaldaViaCommonTree;
                }
                else if (valueType == typeof(Guid))
                {
                    Guid guidValue = (Guid)value;
                    return adaptor.Create(
                      GuidToken,
                      guidValue.ToString()) as DaldaViaCommonTree;
                }
                else
                {
                    // Any other type, such as long or double, is logged and rejected.
                    var msg = string.Format(
                          CultureInfo.InvariantCulture,
                          "Value '{0}' cannot be converted to a corresponding literal", value);
                    Logger.Write(LogLevel.Error, msg);

                    throw new InvalidOperationException(msg);
                }
            }
            else
            {
                return adaptor.Create(NullToken, "Null") as DaldaViaCommonTree;
            }
        }

        internal static DaldaViaCommonTree CreateTokenFromClrValueAsParam(object value, bool wrapStringInParam)
        {
            // The conversion runs first, so unsupported types still throw even when the string
            // wrap is requested.
            var val = AstLiteral.CreateTokenFromClrValue(value);
            if (wrapStringInParam && value is string)
            {
                // Strings are replaced by a parameter token named "P" plus 32 hex digits from a
                // new Guid, unique on each call. The literal built above is discarded in this
                // case.
                return new QueryLanguageTreeAdaptor().Create(StringParameterToken, "P" + Guid.NewGuid().ToString("N")) as DaldaViaCommonTree;
            }

            return val;
        }

        internal static object CreateClrValue(string text, int tokenType)
        {
            switch (tokenType)
            {
                case StringToken:
                    // Escaped quotes are unescaped first, and then each single quote is doubled:
                    // a\'b becomes a'b and then a''b, while \" becomes ".
                    return text.Replace("\\'", "'").Replace("'", "''").Replace("\\\"", "\"");
                case LogicalToken:
                    // Case-insensitive, so any text other than "true" in some casing yields false.
                    return text.ToUpper(CultureInfo.InvariantCulture) == "TRUE";
                case DateToken:
                    // Fixed positions are read as yyyy?MM?dd: year from chars 0–3, month from 5–6,
                    // day from 8–9. The separators are not checked.
                    return new DateTime(
                        int.Parse(text.Substring(0, 4), CultureInfo.InvariantCulture),
                        int.Parse(text.Substring(5, 2), CultureInfo.InvariantCulture),
                        int.Parse(text.Substring(8, 2), CultureInfo.InvariantCulture)
                        );
                case DateTimeToken:
                    // Restores the ISO 'T' separator. A null provider means the current culture,
                    // and text without an offset is taken as local time.
                    return DateTime.Parse(
                        text.Replace(' ', 'T'),
                        null,
                        System.Globalization.DateTimeStyles.AssumeLocal);
                case TimeToken:
                    // Positions are read as hh?mm?ss from chars 0–1, 3–4 and 6–7.
                    return new TimeSpan(
                        int.Parse(text.Substring(0, 2), CultureInfo.InvariantCulture),
                        int.Parse(text.Substring(3, 2), CultureInfo.InvariantCulture),
                        int.Parse(text.Substring(6, 2), CultureInfo.InvariantCulture));
                case NumericToken:
                    // Only a leading sign and a decimal point are allowed, so no exponent, spaces
                    // or group separators. "-3.50" parses to -3.50m with scale 2.
                    return decimal.Parse(text, System.Globalization.NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                case GuidToken:
                    return Guid.Parse(text);
                default:
                    // Token types without a case, including the null and parameter tokens, throw
                    // here, and tokenNames supplies a readable type name for the message.
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Value '{0}' cannot be converted to the corresponding CLR type {1}", text, QueryLanguageParser.tokenNames[tokenType]));
            }
        }
        #endregion

        protected internal override bool IsEvaluatable()
        {
            // A literal needs no context, so it can always be evaluated.
            return true;
        }
    }
}
