/*
 * Builds fixed sets of filter operators, once, in the static constructor: boolean tests, plain
 * property comparisons, relation comparisons, text comparisons and null tests. Each operator pairs
 * a query language token with a ModelEntityFilterOperatorType and a display string. The sets are
 * made by joining shared lists, so one operator instance can appear in several arrays. Setters are
 * private, so operators exist only as built here, and callers pick from the exposed arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime;
using DaldaVia.Data.QueryLanguage;


namespace DaldaVia.Windows.Controls.ModelEntityControls
{
  public class ModelEntityFilterOperator
  {
    /// <summary>
    /// Token types are the query language parser's token ids; IS_NULL, IS_NOT_NULL,
    /// IS_TRUE and IS_FALSE reuse the equal and different types and are told apart by Type.
    /// </summary>
    private const int EqualTokenType = QueryLanguageParser.EQUAL;
    private const int DifferentTokenType = QueryLanguageParser.DIFFERENT;
    private const int LessThanTokenType = QueryLanguageParser.LESSTHAN;
    private const int GreaterThanTokenType = QueryLanguageParser.GREATERTHAN;
    private const int LessEqualThanTokenType = QueryLanguageParser.LTEQ;
    private const int GreaterEqualThanTokenType = QueryLanguageParser.GTEQ;
    private const int LikeTokenType = QueryLanguageParser.LIKE;
    private const int NotLikeTokenType = QueryLanguageParser.NOTLIKE;

    private static ModelEntityFilterOperator[] booleanOperators;
    /// <summary>
    /// Each getter returns the one array filled in the static constructor, not a copy.
    /// </summary>
    public static ModelEntityFilterOperator[] BooleanOperators
    {
      get { return booleanOperators; }
    }
    private static ModelEntityFilterOperator[] propertyOperators;
    public static ModelEntityFilterOperator[] PropertyOperators
    {
      get { return propertyOperators; }
    }
    private static ModelEntityFilterOperator[] relationOperators;
    public static ModelEntityFilterOperator[] RelationOperators
    {
      get { return relationOperators; }
    }
    private static ModelEntityFilterOperator[] textOperators;
    public static ModelEntityFilterOperator[] TextOperators
    {
      get { return textOperators; }
    }
    private static ModelEntityFilterOperator[] nullOperators;
    public static ModelEntityFilterOperator[] NullOperators
    {
      get { return nullOperators; }
    }

    static ModelEntityFilterOperator()
    {
      // Every operator gets its own token from this adaptor, made from a parser token type and
      // empty text.
      var defaultAdaptor = new QueryLanguageTreeAdaptor();
      // = and <> go into the property, relation and text sets, but not into the boolean or
      // null-only ones.
      var commonOperators = new List<ModelEntityFilterOperator>
      {
        new ModelEntityFilterOperator
        {
          Token = defaultAdaptor.CreateToken(EqualTokenType, string.Empty),
          Type = ModelEntityFilterOperatorType.EQUAL,
          Description = "="
        },
        new ModelEntityFilterOperator
        {
          Token = defaultAdaptor.CreateToken(DifferentTokenType, string.Empty),
          Type = ModelEntityFilterOperatorType.DIFFERENT, 
          Description = "<>"
        }
      };

      // Ordering comparisons, offered for plain properties and text but not for relations.
      var mathematicOperators = new List<ModelEntityFilterOperator>();    
      mathematicOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(LessThanTokenType, string.Empty), Type = ModelEntityFilterOperatorType.LESS_THAN, Description = "<" });
      mathematicOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(GreaterThanTokenType, string.Empty), Type = ModelEntityFilterOperatorType.GREATER_THAN, Description = ">" });
      mathematicOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(LessEqualThanTokenType, string.Empty), Type = ModelEntityFilterOperatorType.LESS_EQUAL_THAN, Description = "<=" });
      mathematicOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(GreaterEqualThanTokenType, string.Empty), Type = ModelEntityFilterOperatorType.GREATER_EQUAL_THAN, Description = ">=" });

      // Pattern matches, offered only in TextOperators.
      var likeOperators = new List<ModelEntityFilterOperator>();    
      likeOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(LikeTokenType, string.Empty), Type = ModelEntityFilterOperatorType.LIKE, Description = "Like" });
      likeOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(NotLikeTokenType, string.Empty), Type = ModelEntityFilterOperatorType.NOT_LIKE, Description = "Not Like" });

      // Null tests, placed last in the property, relation and text sets and also exposed alone as
      // NullOperators.
      var nullableOperators = new List<ModelEntityFilterOperator>();
      nullableOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(EqualTokenType, string.Empty), Type = ModelEntityFilterOperatorType.IS_NULL, Description = "= Null" });
      nullableOperators.Add(new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(DifferentTokenType, string.Empty), Type = ModelEntityFilterOperatorType.IS_NOT_NULL, Description = "<> Null" });
   
      // Both use the EQUAL token, so only Type tells "is True" from "is False".
      booleanOperators = new[] {
        new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(EqualTokenType, string.Empty), Type = ModelEntityFilterOperatorType.IS_TRUE, Description = "is True" },
        new ModelEntityFilterOperator() { Token = defaultAdaptor.CreateToken(EqualTokenType, string.Empty), Type = ModelEntityFilterOperatorType.IS_FALSE, Description = "is False" }
      };

      // The class keeps default reference equality, so Union removes nothing here and keeps
      // first-seen order: PropertyOperators has 8 entries (=, <>, <, >, <=, >=, = Null, <> Null),
      // RelationOperators 4, TextOperators 10 and NullOperators 2.
      propertyOperators = commonOperators.Union(mathematicOperators).Union(nullableOperators).ToArray();
      relationOperators = commonOperators.Union(nullableOperators).ToArray();
      textOperators = commonOperators.Union(mathematicOperators).Union(likeOperators).Union(nullableOperators).ToArray();
      nullOperators = nullableOperators.ToArray();
    }

    /// <summary>
    /// True only for the two null-test types, the entries of NullOperators.
    /// </summary>
    public bool IsNullOperator
    {
      get
      {
        return (Type == ModelEntityFilterOperatorType.IS_NOT_NULL || Type == ModelEntityFilterOperatorType.IS_NULL);
      }
    }

    /// <summary>
    /// True only for IS_TRUE and IS_FALSE, the two entries of BooleanOperators.
    /// </summary>
    public bool IsBooleanOperator
    {
      get
      {
        return (Type == ModelEntityFilterOperatorType.IS_TRUE || Type == ModelEntityFilterOperatorType.IS_FALSE);
      }
    }

    /// <summary>
    /// Token type alone is ambiguous for null and boolean tests; read Type to know the real
    /// comparison.
    /// </summary>
    public IToken Token { get; private set; }
    public ModelEntityFilterOperatorType Type { get; private set; }
    public string Description { get; private set; }
  }
}
