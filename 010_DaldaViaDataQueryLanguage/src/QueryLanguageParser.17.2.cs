/*
 * Holds the fixed token-type sets that QueryLanguageParser reads while it parses a query. Each
 * field is an Antlr.Runtime BitSet built from ulong words, and its name gives one element and the
 * rule it sits in, in the form element_in_rule plus a numeric suffix. The Antlr runtime's Parser
 * takes sets like these in Match and PushFollow and uses them when it meets a token it did not
 * expect, to decide whether that token can be stepped over or one can be taken as missing. All
 * fields are static readonly and built once before first use, so every parser instance shares
 * them. Fields whose names contain synpred mostly repeat the values of the rule fields that have
 * the same element and suffix.
 */
namespace  DaldaVia.Data.QueryLanguage 
{
using System.Collections.Generic;
using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;
using Stack 		= Antlr.Runtime.Collections.StackList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;


public partial class QueryLanguageParser : Parser
{
    /// <summary>
    /// Private and static, so only QueryLanguageParser can read these sets and no instance of this
    /// class exists. A BitSet built from a ulong array keeps bit n in word n/64. A one-word array
    /// can therefore hold only types below 64, and a two-word array whose first word is 0x0UL holds
    /// only types from 64 up. readonly fixes each field's reference but not the set's contents, and
    /// every parse shares these objects, so code that receives one should read it and not change
    /// it.
    /// </summary>
    private static class Follow {
        /// <summary>
        /// The six entries from fromClause to selectClause follow one alternative of statement in
        /// order, and each value lists what may come after that element.
        /// _whereClause_in_statement810 holds the same value as _fromClause_in_statement808, so a
        /// change meant to apply after both clauses has to be made in both fields.
        /// </summary>
        public static readonly BitSet _fromClause_in_statement808 = new BitSet(new ulong[]{0x0UL,0x0000040000040000UL});
        public static readonly BitSet _whereClause_in_statement810 = new BitSet(new ulong[]{0x0UL,0x0000040000040000UL});
        /// <summary>
        /// _orderByClause_in_statement813, _skipClause_in_statement815 and
        /// _takeClause_in_statement818 share one two-word value. It differs from the value after
        /// fromClause and whereClause in this group, so recovery after order, skip and take works
        /// from one set and recovery after from and where works from another.
        /// </summary>
        public static readonly BitSet _orderByClause_in_statement813 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _skipClause_in_statement815 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _takeClause_in_statement818 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        /// <summary>
        /// This single-word value recurs across the class on many entries that close an
        /// alternative, such as _RIGHTROUNDBR_in_nestedStatement931 and _source_in_fromClause1017.
        /// The comments below call it the common end value.
        /// </summary>
        public static readonly BitSet _selectClause_in_statement821 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// A second group for statement lists fromClause, whereClause, skipClause, takeClause and
        /// selectClause, with no orderByClause entry. _fromClause_in_statement862 differs from
        /// _fromClause_in_statement808, and _whereClause_in_statement864 equals the skip and take
        /// values here, so neither group can be copied over the other.
        /// </summary>
        public static readonly BitSet _fromClause_in_statement862 = new BitSet(new ulong[]{0x0UL,0x0000041044000000UL});
        public static readonly BitSet _whereClause_in_statement864 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _skipClause_in_statement867 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _takeClause_in_statement870 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _selectClause_in_statement873 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The nestedStatement group opens with a LEFTROUNDBR entry. Its single-word value appears
        /// only here, at _LEFTROUNDBR_in_nestedStatement965 and at
        /// _LEFTROUNDBR_in_synpred9_QueryLanguage922.
        /// </summary>
        public static readonly BitSet _LEFTROUNDBR_in_nestedStatement922 = new BitSet(new ulong[]{0x0000000020000000UL});
        public static readonly BitSet _fromClause_in_nestedStatement924 = new BitSet(new ulong[]{0x0UL,0x0000040004000000UL});
        public static readonly BitSet _whereClause_in_nestedStatement926 = new BitSet(new ulong[]{0x0UL,0x0000040004000000UL});
        /// <summary>
        /// _nestedSelectClause_in_nestedStatement929 holds the value found on many entries placed
        /// right before a RIGHTROUNDBR entry, for example _source_in_fromClause1068 and
        /// _expression_in_parenthesizedExpression2615. The comments below call it the
        /// before-closing-bracket value.
        /// </summary>
        public static readonly BitSet _nestedSelectClause_in_nestedStatement929 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_nestedStatement931 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The second nestedStatement group differs from the first only by using nestedFromClause
        /// where the first uses fromClause. Each of its entries holds the same value as its
        /// counterpart in the group above, so the two groups can be checked against each other line
        /// by line.
        /// </summary>
        public static readonly BitSet _LEFTROUNDBR_in_nestedStatement965 = new BitSet(new ulong[]{0x0000000020000000UL});
        public static readonly BitSet _nestedFromClause_in_nestedStatement967 = new BitSet(new ulong[]{0x0UL,0x0000040004000000UL});
        public static readonly BitSet _whereClause_in_nestedStatement969 = new BitSet(new ulong[]{0x0UL,0x0000040004000000UL});
        public static readonly BitSet _nestedSelectClause_in_nestedStatement972 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_nestedStatement974 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// In its plain form, fromClause is FROM, IDENTIFIER, IN, then source. The sets after FROM
        /// and after IN share one single-word value, the one also found on other entries that come
        /// before an IDENTIFIER entry or before source, which starts with IDENTIFIER. The comments
        /// below call it the before-IDENTIFIER value.
        /// </summary>
        public static readonly BitSet _FROM_in_fromClause1011 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_fromClause1013 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_fromClause1015 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _source_in_fromClause1017 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The bracketed fromClause form puts DEAD and LEFTROUNDBR between IN and source. That is
        /// why _IN_in_fromClause1062 holds a different set from _IN_in_fromClause1015, and why
        /// _source_in_fromClause1068 takes the before-closing-bracket value instead of the common
        /// end value that _source_in_fromClause1017 uses.
        /// </summary>
        public static readonly BitSet _FROM_in_fromClause1058 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_fromClause1060 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_fromClause1062 = new BitSet(new ulong[]{0x0000000000080000UL});
        public static readonly BitSet _DEAD_in_fromClause1064 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_fromClause1066 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _source_in_fromClause1068 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_fromClause1070 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// nestedFromClause reads FROM, IDENTIFIER and IN, then a dotted name chain in place of
        /// source. The entries up to the first chain IDENTIFIER hold the same values as the plain
        /// fromClause form.
        /// </summary>
        public static readonly BitSet _FROM_in_nestedFromClause1113 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_nestedFromClause1115 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_nestedFromClause1117 = new BitSet(new ulong[]{0x0000004000000000UL});
        /// <summary>
        /// _IDENTIFIER_in_nestedFromClause1119 and _IDENTIFIER_in_nestedFromClause1123 share value
        /// 0x800002 with _IDENTIFIER_in_source1751 and _IDENTIFIER_in_memberAccess2637. Recovery
        /// after each name in the chain therefore uses one set, whether it is the first name or a
        /// later one.
        /// </summary>
        public static readonly BitSet _IDENTIFIER_in_nestedFromClause1119 = new BitSet(new ulong[]{0x0000000000800002UL});
        /// <summary>
        /// _DOT_in_nestedFromClause1122 uses the before-IDENTIFIER value, like
        /// _DOT_in_memberAccess2635, because in both chains the entry after a DOT is an IDENTIFIER.
        /// </summary>
        public static readonly BitSet _DOT_in_nestedFromClause1122 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_nestedFromClause1123 = new BitSet(new ulong[]{0x0000000000800002UL});
        /// <summary>
        /// selectClause has three forms, and each starts with SELECT and then topClause.
        /// _SELECT_in_selectClause1174 has two nonzero words, while _topClause_in_selectClause1176
        /// keeps only the first word, so the set after SELECT is wider than the set after
        /// topClause.
        /// </summary>
        public static readonly BitSet _SELECT_in_selectClause1174 = new BitSet(new ulong[]{0x0000004000000000UL,0x0000004000000000UL});
        public static readonly BitSet _topClause_in_selectClause1176 = new BitSet(new ulong[]{0x0000004000000000UL});
        /// <summary>
        /// _IDENTIFIER_in_selectClause1179 has no bits set. So do
        /// _selectListLiteral_in_selectClause1227, _withClause_in_selectClause1275 and the
        /// standAloneExpression entries before EOF; in every such case the next entry is EOF.
        /// </summary>
        public static readonly BitSet _IDENTIFIER_in_selectClause1179 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_selectClause1181 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// In the select-list form, the entries after SELECT and after topClause share one two-word
        /// value. _SELECT_in_nestedSelectClause1369 and _topClause_in_nestedSelectClause1371 reuse
        /// it.
        /// </summary>
        public static readonly BitSet _SELECT_in_selectClause1222 = new BitSet(new ulong[]{0x0UL,0x0000004000000200UL});
        public static readonly BitSet _topClause_in_selectClause1224 = new BitSet(new ulong[]{0x0UL,0x0000004000000200UL});
        public static readonly BitSet _selectListLiteral_in_selectClause1227 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_selectClause1229 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _SELECT_in_selectClause1268 = new BitSet(new ulong[]{0x0000004000000000UL,0x0000004000000000UL});
        public static readonly BitSet _topClause_in_selectClause1270 = new BitSet(new ulong[]{0x0000004000000000UL});
        /// <summary>
        /// In the withClause form, _IDENTIFIER_in_selectClause1273 is not empty like
        /// _IDENTIFIER_in_selectClause1179, because a withClause entry comes after it instead of
        /// EOF. The empty set moves to _withClause_in_selectClause1275.
        /// </summary>
        public static readonly BitSet _IDENTIFIER_in_selectClause1273 = new BitSet(new ulong[]{0x0UL,0x0000100000000000UL});
        public static readonly BitSet _withClause_in_selectClause1275 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_selectClause1277 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// nestedSelectClause mirrors the first two selectClause forms without EOF entries. Its
        /// last elements, _IDENTIFIER_in_nestedSelectClause1326 and
        /// _selectListLiteral_in_nestedSelectClause1374, therefore take the common end value
        /// instead of an empty set. Its SELECT and topClause values equal those in selectClause.
        /// </summary>
        public static readonly BitSet _SELECT_in_nestedSelectClause1321 = new BitSet(new ulong[]{0x0000004000000000UL,0x0000004000000000UL});
        public static readonly BitSet _topClause_in_nestedSelectClause1323 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_nestedSelectClause1326 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _SELECT_in_nestedSelectClause1369 = new BitSet(new ulong[]{0x0UL,0x0000004000000200UL});
        public static readonly BitSet _topClause_in_nestedSelectClause1371 = new BitSet(new ulong[]{0x0UL,0x0000004000000200UL});
        public static readonly BitSet _selectListLiteral_in_nestedSelectClause1374 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// topClause has a bracketed form (Top, LEFTROUNDBR, UNSIGNED_INT, RIGHTROUNDBR) and a bare
        /// form (Top, UNSIGNED_INT). _Top_in_topClause1419 holds the value shared with other
        /// entries before LEFTROUNDBR, such as _WITH_in_withClause1652; the comments below call it
        /// the before-LEFTROUNDBR value. _Top_in_topClause1461 holds the value shared with entries
        /// before UNSIGNED_INT.
        /// </summary>
        public static readonly BitSet _Top_in_topClause1419 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_topClause1421 = new BitSet(new ulong[]{0x0UL,0x0000010000000000UL});
        public static readonly BitSet _UNSIGNED_INT_in_topClause1423 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_topClause1425 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _Top_in_topClause1461 = new BitSet(new ulong[]{0x0UL,0x0000010000000000UL});
        public static readonly BitSet _UNSIGNED_INT_in_topClause1463 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// skipClause and takeClause each pair a keyword entry with an UNSIGNED_INT entry. Both
        /// keyword entries share the before-UNSIGNED_INT value with _LEFTROUNDBR_in_topClause1421,
        /// and both number entries close their rule with the common end value.
        /// </summary>
        public static readonly BitSet _SKIP_in_skipClause1509 = new BitSet(new ulong[]{0x0UL,0x0000010000000000UL});
        public static readonly BitSet _UNSIGNED_INT_in_skipClause1511 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _TAKE_in_takeClause1557 = new BitSet(new ulong[]{0x0UL,0x0000010000000000UL});
        public static readonly BitSet _UNSIGNED_INT_in_takeClause1559 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// searchCondition comes after WHERE, and _WHERE_in_whereClause1605 holds the long two-word
        /// value this class repeats after entries that lead into a condition or expression. These
        /// include operators such as PLUS and LESSTHAN, separators such as
        /// _110_in_functionCall2922, and LEFTROUNDBR before searchCondition. The comments below
        /// call it the expression-start value. A change to what may start an expression would have
        /// to be made in each copy, the synpred ones included.
        /// </summary>
        public static readonly BitSet _WHERE_in_whereClause1605 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _searchCondition_in_whereClause1607 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// withClause reads WITH and LEFTROUNDBR, then a queryOption, a _110 and another
        /// queryOption, and finally RIGHTROUNDBR. Both queryOption entries hold the value also
        /// found where the next entry is either _110 or RIGHTROUNDBR, for example
        /// _expression_in_functionCall2919. The comments below call it the list-continue value.
        /// </summary>
        public static readonly BitSet _WITH_in_withClause1652 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_withClause1654 = new BitSet(new ulong[]{0x0UL,0x0000020000000000UL});
        public static readonly BitSet _queryOption_in_withClause1656 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        /// <summary>
        /// _110_in_withClause1660 holds the same value as _LEFTROUNDBR_in_withClause1654, because a
        /// queryOption entry follows each of them.
        /// </summary>
        public static readonly BitSet _110_in_withClause1660 = new BitSet(new ulong[]{0x0UL,0x0000020000000000UL});
        public static readonly BitSet _queryOption_in_withClause1662 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_withClause1667 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// queryOption has one entry, VERSIONINFOONLY, and it closes with the common end value.
        /// </summary>
        public static readonly BitSet _VERSIONINFOONLY_in_queryOption1704 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// _IDENTIFIER_in_source1751 uses the 0x800002 value of the chain identifiers because an
        /// includeClause entry comes after it. _includeClause_in_source1753 ends the rule with the
        /// common end value.
        /// </summary>
        public static readonly BitSet _IDENTIFIER_in_source1751 = new BitSet(new ulong[]{0x0000000000800002UL});
        public static readonly BitSet _includeClause_in_source1753 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// includeClause lists allIncludeClause, conditionalIncludeClause and two
        /// mixedIncludeClause entries. All four share the 0x800002 value also used by
        /// _IDENTIFIER_in_source1751. _mixedIncludeClause_in_includeClause1860 and
        /// _mixedIncludeClause_in_includeClause1864 are equal, so both positions recover the same
        /// way.
        /// </summary>
        public static readonly BitSet _allIncludeClause_in_includeClause1847 = new BitSet(new ulong[]{0x0000000000800002UL});
        public static readonly BitSet _conditionalIncludeClause_in_includeClause1851 = new BitSet(new ulong[]{0x0000000000800002UL});
        public static readonly BitSet _mixedIncludeClause_in_includeClause1860 = new BitSet(new ulong[]{0x0000000000800002UL});
        public static readonly BitSet _mixedIncludeClause_in_includeClause1864 = new BitSet(new ulong[]{0x0000000000800002UL});
        /// <summary>
        /// mixedIncludeClause has one commonIncludeClause entry and one conditionalIncludeClause
        /// entry, and both close with the common end value.
        /// </summary>
        public static readonly BitSet _commonIncludeClause_in_mixedIncludeClause1877 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _conditionalIncludeClause_in_mixedIncludeClause1883 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// allIncludeClause is DOT, INCLUDE, LEFTROUNDBR, MULT, RIGHTROUNDBR. Its DOT and INCLUDE
        /// entries equal those of commonIncludeClause and conditionalIncludeClause; the three
        /// LEFTROUNDBR entries differ because a different element follows each one.
        /// _MULT_in_allIncludeClause1901 takes the before-closing-bracket value.
        /// </summary>
        public static readonly BitSet _DOT_in_allIncludeClause1895 = new BitSet(new ulong[]{0x0000010000000000UL});
        public static readonly BitSet _INCLUDE_in_allIncludeClause1897 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_allIncludeClause1899 = new BitSet(new ulong[]{0x0UL,0x0000000000000040UL});
        public static readonly BitSet _MULT_in_allIncludeClause1901 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_allIncludeClause1903 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _DOT_in_commonIncludeClause1943 = new BitSet(new ulong[]{0x0000010000000000UL});
        public static readonly BitSet _INCLUDE_in_commonIncludeClause1945 = new BitSet(new ulong[]{0x0000200000000000UL});
        /// <summary>
        /// _LEFTROUNDBR_in_commonIncludeClause1947 leads into literal. It holds a two-word value
        /// that appears elsewhere only at _IN_in_inExpression3748 and
        /// _notInLiteral_in_notInExpression3893, and both of those lead into functionCall.
        /// </summary>
        public static readonly BitSet _LEFTROUNDBR_in_commonIncludeClause1947 = new BitSet(new ulong[]{0x0000004200030200UL,0x000081A400402010UL});
        public static readonly BitSet _literal_in_commonIncludeClause1949 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_commonIncludeClause1951 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// conditionalIncludeClause reads DOT, INCLUDE and LEFTROUNDBR, then IDENTIFIER, _110,
        /// IDENTIFIER, _110 and searchCondition, then a _110 and STRINGLITERAL pair, then
        /// RIGHTROUNDBR.
        /// </summary>
        public static readonly BitSet _DOT_in_conditionalIncludeClause1993 = new BitSet(new ulong[]{0x0000010000000000UL});
        public static readonly BitSet _INCLUDE_in_conditionalIncludeClause1995 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_conditionalIncludeClause1997 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_conditionalIncludeClause2000 = new BitSet(new ulong[]{0x0UL,0x0000400000000000UL});
        /// <summary>
        /// _110_in_conditionalIncludeClause2002 holds the before-IDENTIFIER value.
        /// _110_in_conditionalIncludeClause2006 holds the expression-start value, because
        /// searchCondition follows it.
        /// </summary>
        public static readonly BitSet _110_in_conditionalIncludeClause2002 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_conditionalIncludeClause2004 = new BitSet(new ulong[]{0x0UL,0x0000400000000000UL});
        public static readonly BitSet _110_in_conditionalIncludeClause2006 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        /// <summary>
        /// _searchCondition_in_conditionalIncludeClause2008 holds the list-continue value.
        /// _110_in_conditionalIncludeClause2011 shares its value with _LEFTROUNDBR_in_set3203,
        /// since STRINGLITERAL follows each of them.
        /// </summary>
        public static readonly BitSet _searchCondition_in_conditionalIncludeClause2008 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_conditionalIncludeClause2011 = new BitSet(new ulong[]{0x0UL,0x0000000400000000UL});
        public static readonly BitSet _STRINGLITERAL_in_conditionalIncludeClause2013 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_conditionalIncludeClause2018 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// searchCondition chains subSearchCondition entries with logicalOperator. Both
        /// subSearchCondition entries share one two-word value, and the logicalOperator entry holds
        /// the expression-start value.
        /// </summary>
        public static readonly BitSet _subSearchCondition_in_searchCondition2057 = new BitSet(new ulong[]{0x0000000000000022UL,0x0000000000004000UL});
        public static readonly BitSet _logicalOperator_in_searchCondition2061 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _subSearchCondition_in_searchCondition2064 = new BitSet(new ulong[]{0x0000000000000022UL,0x0000000000004000UL});
        /// <summary>
        /// subSearchCondition either takes an equalityExpression or wraps a searchCondition in
        /// brackets. The bracketed path has LEFTROUNDBR with the expression-start value, and the
        /// inner searchCondition takes the before-closing-bracket value.
        /// </summary>
        public static readonly BitSet _equalityExpression_in_subSearchCondition2077 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _LEFTROUNDBR_in_subSearchCondition2083 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _searchCondition_in_subSearchCondition2086 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_subSearchCondition2088 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// AND and OR are the two logicalOperator alternatives, and each ends the rule with the
        /// common end value.
        /// </summary>
        public static readonly BitSet _AND_in_logicalOperator2101 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _OR_in_logicalOperator2109 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// conditionalOrExpression and conditionalAndExpression each take an operand, then an
        /// operator and another operand. In each rule the two operand entries share one value and
        /// the OR or AND entry holds the expression-start value. The operand value in
        /// conditionalAndExpression is a single word, and the one in conditionalOrExpression is two
        /// words.
        /// </summary>
        public static readonly BitSet _conditionalAndExpression_in_conditionalOrExpression2125 = new BitSet(new ulong[]{0x0000000000000002UL,0x0000000000004000UL});
        public static readonly BitSet _OR_in_conditionalOrExpression2129 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _conditionalAndExpression_in_conditionalOrExpression2132 = new BitSet(new ulong[]{0x0000000000000002UL,0x0000000000004000UL});
        public static readonly BitSet _equalityExpression_in_conditionalAndExpression2145 = new BitSet(new ulong[]{0x0000000000000022UL});
        public static readonly BitSet _AND_in_conditionalAndExpression2149 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _equalityExpression_in_conditionalAndExpression2152 = new BitSet(new ulong[]{0x0000000000000022UL});
        /// <summary>
        /// equalityExpression lists inExpression, notInExpression and likeExpression, each ending
        /// the rule, and then relationalExpression. Only the relationalExpression entries hold a
        /// wider set, because EQUAL or DIFFERENT entries come after them.
        /// </summary>
        public static readonly BitSet _inExpression_in_equalityExpression2165 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _notInExpression_in_equalityExpression2171 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _likeExpression_in_equalityExpression2177 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _relationalExpression_in_equalityExpression2183 = new BitSet(new ulong[]{0x0000000004200002UL});
        public static readonly BitSet _EQUAL_in_equalityExpression2188 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _DIFFERENT_in_equalityExpression2193 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _relationalExpression_in_equalityExpression2197 = new BitSet(new ulong[]{0x0000000004200002UL});
        /// <summary>
        /// relationalExpression, additiveExpression and multiplicativeExpression share one layout:
        /// an operand, one of several operators, another operand. In each of these rules the two
        /// operand entries hold the same value, and every operator entry (LESSTHAN, LTEQ,
        /// GREATERTHAN, GTEQ, PLUS, MINUS, MULT, DIV, MOD) holds the expression-start value.
        /// </summary>
        public static readonly BitSet _additiveExpression_in_relationalExpression2211 = new BitSet(new ulong[]{0x8000400180000002UL});
        public static readonly BitSet _LESSTHAN_in_relationalExpression2216 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _LTEQ_in_relationalExpression2221 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _GREATERTHAN_in_relationalExpression2226 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _GTEQ_in_relationalExpression2231 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _additiveExpression_in_relationalExpression2235 = new BitSet(new ulong[]{0x8000400180000002UL});
        public static readonly BitSet _multiplicativeExpression_in_additiveExpression2247 = new BitSet(new ulong[]{0x0000000000000002UL,0x0000000000400010UL});
        public static readonly BitSet _PLUS_in_additiveExpression2251 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _MINUS_in_additiveExpression2256 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _multiplicativeExpression_in_additiveExpression2260 = new BitSet(new ulong[]{0x0000000000000002UL,0x0000000000400010UL});
        public static readonly BitSet _unaryExpression_in_multiplicativeExpression2290 = new BitSet(new ulong[]{0x0000000000400002UL,0x0000000000000060UL});
        public static readonly BitSet _MULT_in_multiplicativeExpression2295 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _DIV_in_multiplicativeExpression2300 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _MOD_in_multiplicativeExpression2305 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _unaryExpression_in_multiplicativeExpression2310 = new BitSet(new ulong[]{0x0000000000400002UL,0x0000000000000060UL});
        /// <summary>
        /// unaryExpression has a single atomicExpression entry, and it ends the rule.
        /// </summary>
        public static readonly BitSet _atomicExpression_in_unaryExpression2324 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// atomicExpression lists a bracketed conditionalOrExpression, then nestedStatement,
        /// functionCall, aggregationFunctionCall, memberAccess, literal, environmentAccess,
        /// parameterAccess, hasChangedFunction and a _set_ entry. Apart from the bracketed path,
        /// each entry closes the rule with the common end value.
        /// </summary>
        public static readonly BitSet _LEFTROUNDBR_in_atomicExpression2334 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _conditionalOrExpression_in_atomicExpression2337 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_atomicExpression2339 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _nestedStatement_in_atomicExpression2346 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _functionCall_in_atomicExpression2352 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _aggregationFunctionCall_in_atomicExpression2358 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _memberAccess_in_atomicExpression2364 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _literal_in_atomicExpression2370 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _environmentAccess_in_atomicExpression2376 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _parameterAccess_in_atomicExpression2382 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _hasChangedFunction_in_atomicExpression2396 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// Every field here whose name begins with _set_in_, such as _set_in_expression2601 and
        /// _set_in_sortLiteral3629, holds the common end value.
        /// </summary>
        public static readonly BitSet _set_in_atomicExpression2402 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// standAloneExpression has three forms, ending in expression, atomicExpression or
        /// parenthesizedExpression, and each is followed by an EOF entry. The entry before EOF has
        /// no bits set, and EOF closes with the common end value.
        /// </summary>
        public static readonly BitSet _expression_in_standAloneExpression2412 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_standAloneExpression2414 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_standAloneExpression2456 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_standAloneExpression2458 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _parenthesizedExpression_in_standAloneExpression2499 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_standAloneExpression2501 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// expression lists ten alternatives, and each is a single entry that ends the rule with
        /// the common end value. The synpred59 through synpred67 fields repeat nine of them, all
        /// but the _set_ alternative.
        /// </summary>
        public static readonly BitSet _conditionalOrExpression_in_expression2547 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _nestedStatement_in_expression2553 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _functionCall_in_expression2559 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _aggregationFunctionCall_in_expression2565 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _parenthesizedExpression_in_expression2571 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _memberAccess_in_expression2577 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _literal_in_expression2583 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _environmentAccess_in_expression2589 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _parameterAccess_in_expression2595 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _set_in_expression2601 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// parenthesizedExpression puts an expression between LEFTROUNDBR and RIGHTROUNDBR. The
        /// entry after the opening bracket holds the expression-start value, and the expression
        /// entry holds the before-closing-bracket value.
        /// </summary>
        public static readonly BitSet _LEFTROUNDBR_in_parenthesizedExpression2612 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_parenthesizedExpression2615 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_parenthesizedExpression2617 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// memberAccess is IDENTIFIER, then DOT and IDENTIFIER pairs.
        /// _IDENTIFIER_in_memberAccess2637 is _IDENTIFIER_in_memberAccess2631 combined with the
        /// common end value (0x800000 | 0x2 = 0x800002), so the later name's set is the first
        /// name's set plus that one member.
        /// </summary>
        public static readonly BitSet _IDENTIFIER_in_memberAccess2631 = new BitSet(new ulong[]{0x0000000000800000UL});
        public static readonly BitSet _DOT_in_memberAccess2635 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_memberAccess2637 = new BitSet(new ulong[]{0x0000000000800002UL});
        /// <summary>
        /// environmentAccess has the same shape, with ENVIRONMENTACCESS in place of the first
        /// IDENTIFIER and memberAccess after the DOT. Its entries copy the memberAccess values
        /// 0x800000, 0x4000000000 and 0x800002 in order.
        /// </summary>
        public static readonly BitSet _ENVIRONMENTACCESS_in_environmentAccess2694 = new BitSet(new ulong[]{0x0000000000800000UL});
        public static readonly BitSet _DOT_in_environmentAccess2698 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _memberAccess_in_environmentAccess2700 = new BitSet(new ulong[]{0x0000000000800002UL});
        /// <summary>
        /// parameterAccess is the _112 entry followed by IDENTIFIER. functionNameLiteral has the
        /// same shape with _111, and the two rules hold the same values entry for entry.
        /// </summary>
        public static readonly BitSet _112_in_parameterAccess2758 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_parameterAccess2762 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _111_in_functionNameLiteral2815 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_functionNameLiteral2818 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// functionCall has five forms. The first three start with functionNameLiteral and
        /// LEFTROUNDBR, followed by nothing, by one IDENTIFIER, or by expressions separated by
        /// _110. Every functionNameLiteral entry holds the before-LEFTROUNDBR value, while each
        /// LEFTROUNDBR entry's value depends on what follows it.
        /// </summary>
        public static readonly BitSet _functionNameLiteral_in_functionCall2831 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_functionCall2833 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_functionCall2835 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _functionNameLiteral_in_functionCall2872 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_functionCall2874 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_functionCall2876 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_functionCall2878 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _functionNameLiteral_in_functionCall2915 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_functionCall2917 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        /// <summary>
        /// In the expression-list forms, each expression entry holds the list-continue value and
        /// each _110 holds the expression-start value, so after any argument both a separator and
        /// the closing bracket are in the set.
        /// </summary>
        public static readonly BitSet _expression_in_functionCall2919 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_functionCall2922 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_functionCall2924 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_functionCall2928 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The fourth and fifth forms put a memberAccess or a literal entry before
        /// functionNameLiteral. Both hold one two-word value found only at these two places, and
        /// the rest of each form repeats the values of the third form.
        /// </summary>
        public static readonly BitSet _memberAccess_in_functionCall2963 = new BitSet(new ulong[]{0x0UL,0x0000800000000000UL});
        public static readonly BitSet _functionNameLiteral_in_functionCall2966 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_functionCall2968 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_functionCall2970 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_functionCall2973 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_functionCall2975 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_functionCall2979 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _literal_in_functionCall3013 = new BitSet(new ulong[]{0x0UL,0x0000800000000000UL});
        public static readonly BitSet _functionNameLiteral_in_functionCall3016 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_functionCall3018 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_functionCall3020 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_functionCall3023 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_functionCall3025 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_functionCall3029 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// aggregationFunctionCall either puts one expression in brackets after
        /// parameterAggrFunction, or uses parameterLessAggrFunction alone. parameterAggrFunction is
        /// a single _set_ entry.
        /// </summary>
        public static readonly BitSet _parameterAggrFunction_in_aggregationFunctionCall3070 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_aggregationFunctionCall3072 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_aggregationFunctionCall3074 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_aggregationFunctionCall3076 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _parameterLessAggrFunction_in_aggregationFunctionCall3110 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _set_in_parameterAggrFunction3152 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// parameterLessAggrFunction is COUNT followed by an empty bracket pair, so
        /// _LEFTROUNDBR_in_parameterLessAggrFunction3186 holds the before-closing-bracket value.
        /// </summary>
        public static readonly BitSet _COUNT_in_parameterLessAggrFunction3184 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_parameterLessAggrFunction3186 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_parameterLessAggrFunction3189 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// set is SET, LEFTROUNDBR and STRINGLITERAL, then a _110 and STRINGLITERAL pair, then
        /// RIGHTROUNDBR. The first STRINGLITERAL entry holds the list-continue value and the second
        /// the before-closing-bracket value. _LEFTROUNDBR_in_set3203 and _110_in_set3208 share the
        /// value that comes before a STRINGLITERAL entry.
        /// </summary>
        public static readonly BitSet _SET_in_set3201 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_set3203 = new BitSet(new ulong[]{0x0UL,0x0000000400000000UL});
        public static readonly BitSet _STRINGLITERAL_in_set3205 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_set3208 = new BitSet(new ulong[]{0x0UL,0x0000000400000000UL});
        public static readonly BitSet _STRINGLITERAL_in_set3210 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_set3214 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// hasChangedFunction takes an IDENTIFIER and three expressions, separated by _110. The
        /// IDENTIFIER entry and the first two expression entries hold the value used before a _110
        /// entry alone, the same as _IDENTIFIER_in_conditionalIncludeClause2000. The last
        /// expression takes the before-closing-bracket value.
        /// </summary>
        public static readonly BitSet _HASCHANGED_in_hasChangedFunction3255 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_hasChangedFunction3257 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_hasChangedFunction3259 = new BitSet(new ulong[]{0x0UL,0x0000400000000000UL});
        public static readonly BitSet _110_in_hasChangedFunction3261 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_hasChangedFunction3263 = new BitSet(new ulong[]{0x0UL,0x0000400000000000UL});
        public static readonly BitSet _110_in_hasChangedFunction3265 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_hasChangedFunction3267 = new BitSet(new ulong[]{0x0UL,0x0000400000000000UL});
        public static readonly BitSet _110_in_hasChangedFunction3269 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_hasChangedFunction3271 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_hasChangedFunction3273 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// selectListLiteral starts with NEWWITHLITERAL, then memberDeclaratorLiteral entries
        /// separated by _110, closed by RIGHTCURLYBR. The two memberDeclaratorLiteral entries share
        /// a value that differs from the list-continue value, since RIGHTCURLYBR rather than
        /// RIGHTROUNDBR closes this list.
        /// </summary>
        public static readonly BitSet _NEWWITHLITERAL_in_selectListLiteral3309 = new BitSet(new ulong[]{0x0000004000800000UL});
        public static readonly BitSet _memberDeclaratorLiteral_in_selectListLiteral3311 = new BitSet(new ulong[]{0x0UL,0x0000400001000000UL});
        public static readonly BitSet _110_in_selectListLiteral3314 = new BitSet(new ulong[]{0x0000004000800000UL});
        public static readonly BitSet _memberDeclaratorLiteral_in_selectListLiteral3317 = new BitSet(new ulong[]{0x0UL,0x0000400001000000UL});
        public static readonly BitSet _RIGHTCURLYBR_in_selectListLiteral3321 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// memberDeclaratorLiteral has three forms: DOT IDENTIFIER EQUAL expression, DOT IDENTIFIER
        /// EQUAL IDENTIFIER, and a bare memberAccess. The first two forms share values up to EQUAL.
        /// _EQUAL_in_memberDeclaratorLiteral3338 then takes the expression-start value and
        /// _EQUAL_in_memberDeclaratorLiteral3388 the before-IDENTIFIER value.
        /// </summary>
        public static readonly BitSet _DOT_in_memberDeclaratorLiteral3334 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_memberDeclaratorLiteral3336 = new BitSet(new ulong[]{0x0000000004000000UL});
        public static readonly BitSet _EQUAL_in_memberDeclaratorLiteral3338 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_memberDeclaratorLiteral3340 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _DOT_in_memberDeclaratorLiteral3384 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_memberDeclaratorLiteral3386 = new BitSet(new ulong[]{0x0000000004000000UL});
        public static readonly BitSet _EQUAL_in_memberDeclaratorLiteral3388 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_memberDeclaratorLiteral3390 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _memberAccess_in_memberDeclaratorLiteral3434 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// orderByClause is orderByLiteral followed by orderByExpression entries separated by _110.
        /// Both orderByExpression entries share one two-word value, and the orderByLiteral and _110
        /// entries hold the expression-start value.
        /// </summary>
        public static readonly BitSet _orderByLiteral_in_orderByClause3481 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _orderByExpression_in_orderByClause3483 = new BitSet(new ulong[]{0x0000000000000002UL,0x0000400000000000UL});
        public static readonly BitSet _110_in_orderByClause3486 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _orderByExpression_in_orderByClause3488 = new BitSet(new ulong[]{0x0000000000000002UL,0x0000400000000000UL});
        /// <summary>
        /// orderByLiteral is a single ORDERBYLEXER entry, and it closes with the common end value.
        /// </summary>
        public static readonly BitSet _ORDERBYLEXER_in_orderByLiteral3532 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// _expression_in_orderByExpression3579 holds 0x100042, which is the common end value 0x2
        /// plus 0x100040. The sortLiteral entry after it closes the rule.
        /// </summary>
        public static readonly BitSet _expression_in_orderByExpression3579 = new BitSet(new ulong[]{0x0000000000100042UL});
        public static readonly BitSet _sortLiteral_in_orderByExpression3581 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _set_in_sortLiteral3629 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// inExpression has four forms, each starting with atomicExpression and IN, with
        /// parameterAccess, set, a bracketed expression list or functionCall on the right. Every
        /// atomicExpression entry holds the same before-IN value, and each IN entry's value depends
        /// on which right side follows it.
        /// </summary>
        public static readonly BitSet _atomicExpression_in_inExpression3645 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_inExpression3647 = new BitSet(new ulong[]{0x0UL,0x0001000000000000UL});
        public static readonly BitSet _parameterAccess_in_inExpression3650 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_inExpression3656 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_inExpression3658 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _set_in_inExpression3660 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_inExpression3700 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_inExpression3702 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_inExpression3704 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_inExpression3706 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_inExpression3710 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_inExpression3712 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_inExpression3717 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_inExpression3746 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_inExpression3748 = new BitSet(new ulong[]{0x0000004200030200UL,0x000081A400402010UL});
        public static readonly BitSet _functionCall_in_inExpression3750 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// notInExpression repeats the four inExpression forms with notInLiteral in place of IN.
        /// Each notInLiteral entry holds the same value as the IN entry in the matching
        /// inExpression form. The atomicExpression entries share one value that
        /// _atomicExpression_in_likeExpression4016 uses as well, before notLikeLiteral.
        /// </summary>
        public static readonly BitSet _atomicExpression_in_notInExpression3794 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notInLiteral_in_notInExpression3796 = new BitSet(new ulong[]{0x0UL,0x0001000000000000UL});
        public static readonly BitSet _parameterAccess_in_notInExpression3799 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_notInExpression3805 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notInLiteral_in_notInExpression3807 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _set_in_notInExpression3809 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_notInExpression3847 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notInLiteral_in_notInExpression3849 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_notInExpression3851 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_notInExpression3853 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_notInExpression3857 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_notInExpression3859 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_notInExpression3864 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_notInExpression3891 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notInLiteral_in_notInExpression3893 = new BitSet(new ulong[]{0x0000004200030200UL,0x000081A400402010UL});
        public static readonly BitSet _functionCall_in_notInExpression3895 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// notInLiteral is NOT then IN, and notLikeLiteral is NOT then LIKE. Each NOT entry holds
        /// the same value as the atomicExpression entries that come before that keyword in
        /// inExpression or likeExpression.
        /// </summary>
        public static readonly BitSet _NOT_in_notInLiteral3943 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_notInLiteral3945 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// likeExpression compares two atomicExpression operands using LIKE or notLikeLiteral. Each
        /// operator entry holds the expression-start value, and the right operand ends the rule.
        /// </summary>
        public static readonly BitSet _atomicExpression_in_likeExpression3982 = new BitSet(new ulong[]{0x0000800000000000UL});
        public static readonly BitSet _LIKE_in_likeExpression3984 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _atomicExpression_in_likeExpression3986 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_likeExpression4016 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notLikeLiteral_in_likeExpression4018 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _atomicExpression_in_likeExpression4020 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _NOT_in_notLikeLiteral4063 = new BitSet(new ulong[]{0x0000800000000000UL});
        public static readonly BitSet _LIKE_in_notLikeLiteral4065 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// number is either unary_operator then unsigned_number, or unsigned_number alone.
        /// _unary_operator_in_number4102 holds a two-word value found nowhere else in this class.
        /// </summary>
        public static readonly BitSet _unary_operator_in_number4102 = new BitSet(new ulong[]{0x0UL,0x0000018000400010UL});
        public static readonly BitSet _unsigned_number_in_number4104 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _unsigned_number_in_number4133 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _set_in_unary_operator4169 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _set_in_unsigned_number4186 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// literal has one entry for each literal token kind plus number, and each closes the rule
        /// with the common end value.
        /// </summary>
        public static readonly BitSet _NULL_in_literal4206 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _GUIDLITERAL_in_literal4243 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _STRINGLITERAL_in_literal4279 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _BOOLEANLITERAL_in_literal4314 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _number_in_literal4347 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _DATETIMELITERAL_in_literal4355 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _DATELITERAL_in_literal4389 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _TIMELITERAL_in_literal4424 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The synpred4 fields match _fromClause_in_statement808 through
        /// _selectClause_in_statement821 value for value, so a change to either group needs the
        /// same change in the other to keep them equal.
        /// </summary>
        public static readonly BitSet _fromClause_in_synpred4_QueryLanguage808 = new BitSet(new ulong[]{0x0UL,0x0000040000040000UL});
        public static readonly BitSet _whereClause_in_synpred4_QueryLanguage810 = new BitSet(new ulong[]{0x0UL,0x0000040000040000UL});
        public static readonly BitSet _orderByClause_in_synpred4_QueryLanguage813 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _skipClause_in_synpred4_QueryLanguage815 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _takeClause_in_synpred4_QueryLanguage818 = new BitSet(new ulong[]{0x0UL,0x0000001044000000UL});
        public static readonly BitSet _selectClause_in_synpred4_QueryLanguage821 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The synpred9 fields repeat the first nestedStatement group entry for entry, including
        /// the LEFTROUNDBR value found only in these groups.
        /// </summary>
        public static readonly BitSet _LEFTROUNDBR_in_synpred9_QueryLanguage922 = new BitSet(new ulong[]{0x0000000020000000UL});
        public static readonly BitSet _fromClause_in_synpred9_QueryLanguage924 = new BitSet(new ulong[]{0x0UL,0x0000040004000000UL});
        public static readonly BitSet _whereClause_in_synpred9_QueryLanguage926 = new BitSet(new ulong[]{0x0UL,0x0000040004000000UL});
        public static readonly BitSet _nestedSelectClause_in_synpred9_QueryLanguage929 = new BitSet(new ulong[]{0x0UL,0x0000000002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_synpred9_QueryLanguage931 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// Each of synpred30, synpred34, synpred35 and synpred36 holds one entry, matching the same
        /// element and suffix in subSearchCondition or equalityExpression, and all four hold the
        /// common end value.
        /// </summary>
        public static readonly BitSet _equalityExpression_in_synpred30_QueryLanguage2077 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _inExpression_in_synpred34_QueryLanguage2165 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _notInExpression_in_synpred35_QueryLanguage2171 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _likeExpression_in_synpred36_QueryLanguage2177 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The synpred57 and synpred58 fields repeat the first two standAloneExpression forms,
        /// including the empty set before EOF.
        /// </summary>
        public static readonly BitSet _expression_in_synpred57_QueryLanguage2412 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_synpred57_QueryLanguage2414 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_synpred58_QueryLanguage2456 = new BitSet(new ulong[]{0x0000000000000000UL});
        public static readonly BitSet _EOF_in_synpred58_QueryLanguage2458 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _conditionalOrExpression_in_synpred59_QueryLanguage2547 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _nestedStatement_in_synpred60_QueryLanguage2553 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _functionCall_in_synpred61_QueryLanguage2559 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _aggregationFunctionCall_in_synpred62_QueryLanguage2565 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _parenthesizedExpression_in_synpred63_QueryLanguage2571 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _memberAccess_in_synpred64_QueryLanguage2577 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _literal_in_synpred65_QueryLanguage2583 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _environmentAccess_in_synpred66_QueryLanguage2589 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _parameterAccess_in_synpred67_QueryLanguage2595 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// _DOT_in_synpred68_QueryLanguage2635 matches _DOT_in_memberAccess2635.
        /// _IDENTIFIER_in_synpred68_QueryLanguage2637 holds only the common end value, while
        /// _IDENTIFIER_in_memberAccess2637 also has 0x800000; this is the one synpred field here
        /// whose value differs from the rule field with the same element and suffix.
        /// </summary>
        public static readonly BitSet _DOT_in_synpred68_QueryLanguage2635 = new BitSet(new ulong[]{0x0000004000000000UL});
        public static readonly BitSet _IDENTIFIER_in_synpred68_QueryLanguage2637 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The synpred89, synpred90 and synpred92 fields repeat the parameterAccess, set and
        /// bracketed-list forms of inExpression with the same values, entry for entry.
        /// </summary>
        public static readonly BitSet _atomicExpression_in_synpred89_QueryLanguage3645 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_synpred89_QueryLanguage3647 = new BitSet(new ulong[]{0x0UL,0x0001000000000000UL});
        public static readonly BitSet _parameterAccess_in_synpred89_QueryLanguage3650 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_synpred90_QueryLanguage3656 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_synpred90_QueryLanguage3658 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _set_in_synpred90_QueryLanguage3660 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_synpred92_QueryLanguage3700 = new BitSet(new ulong[]{0x0000008000000000UL});
        public static readonly BitSet _IN_in_synpred92_QueryLanguage3702 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_synpred92_QueryLanguage3704 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_synpred92_QueryLanguage3706 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_synpred92_QueryLanguage3710 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_synpred92_QueryLanguage3712 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_synpred92_QueryLanguage3717 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The synpred93, synpred94 and synpred96 fields repeat the parameterAccess, set and
        /// bracketed-list forms of notInExpression, each value equal to its notInExpression
        /// counterpart.
        /// </summary>
        public static readonly BitSet _atomicExpression_in_synpred93_QueryLanguage3794 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notInLiteral_in_synpred93_QueryLanguage3796 = new BitSet(new ulong[]{0x0UL,0x0001000000000000UL});
        public static readonly BitSet _parameterAccess_in_synpred93_QueryLanguage3799 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_synpred94_QueryLanguage3805 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notInLiteral_in_synpred94_QueryLanguage3807 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _set_in_synpred94_QueryLanguage3809 = new BitSet(new ulong[]{0x0000000000000002UL});
        public static readonly BitSet _atomicExpression_in_synpred96_QueryLanguage3847 = new BitSet(new ulong[]{0x0UL,0x0000000000000400UL});
        public static readonly BitSet _notInLiteral_in_synpred96_QueryLanguage3849 = new BitSet(new ulong[]{0x0000200000000000UL});
        public static readonly BitSet _LEFTROUNDBR_in_synpred96_QueryLanguage3851 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_synpred96_QueryLanguage3853 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _110_in_synpred96_QueryLanguage3857 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _expression_in_synpred96_QueryLanguage3859 = new BitSet(new ulong[]{0x0UL,0x0000400002000000UL});
        public static readonly BitSet _RIGHTROUNDBR_in_synpred96_QueryLanguage3864 = new BitSet(new ulong[]{0x0000000000000002UL});
        /// <summary>
        /// The synpred98 fields repeat the LIKE form of likeExpression, with the expression-start
        /// value after LIKE and the common end value on the right operand.
        /// </summary>
        public static readonly BitSet _atomicExpression_in_synpred98_QueryLanguage3982 = new BitSet(new ulong[]{0x0000800000000000UL});
        public static readonly BitSet _LIKE_in_synpred98_QueryLanguage3984 = new BitSet(new ulong[]{0x0000204A0203C280UL,0x000181AC10402019UL});
        public static readonly BitSet _atomicExpression_in_synpred98_QueryLanguage3986 = new BitSet(new ulong[]{0x0000000000000002UL});
    }
}
}    
