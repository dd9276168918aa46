/*
 * Answers two questions about a query text without running it: which entity the query returns, and
 * which relation paths its from clause includes. Both methods parse the text into a statement
 * tree, attach the given parameters to its from clause and ask the tree for its result entity. The
 * second method also validates a tree against the model and walks that tree's join descriptions.
 * TRACE is defined so that the Trace call here is compiled in.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using System.Diagnostics;
using DaldaVia.Common;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.QueryLanguage
{
  public static class QueryHelper
  {
    /// <summary>
    /// Gets the resulting entity of a query. 
    /// To be used in applications to generate views on the fly
    /// </summary>
    public static ModelEntityBase GetResultModelEntity(string query, Model model, IEnumerable<QueryParameter> parameters = null, DaldaVia.Data.Environment environment = null)
    {
      parameters = parameters ?? Enumerable.Empty<QueryParameter>();
      Stopwatch sw = Stopwatch.StartNew();
      QueryLanguageStatement qlStatement2 = new QueryLanguageStatement(query);
      qlStatement2.Parse();
      AstStatement ast = qlStatement2.StatementSyntaxTree;
      sw.Stop();
      Stopwatch sw2 = Stopwatch.StartNew();
      foreach (var parameter in parameters)
      {
        ast.FromClause.AddParameter(parameter);
      }
      sw2.Stop();
      Stopwatch sw3 = Stopwatch.StartNew();
      var resultEntity = ast.GetResultModelEntity(model, environment);
      sw3.Stop();
      Trace.TraceInformation(@"GetResultModelEntity: parsing {0} milliseconds, 
addparameters {1} milliseconds,
resultEntity: {2} milliseconds", sw.ElapsedMilliseconds, sw2.ElapsedMilliseconds, sw3.ElapsedMilliseconds);

      return resultEntity;
    }

    /// <summary>
    /// Gets a tuple, whose first element holds the entity that results from the given query and whose
    /// second element holds a collection of all relations that the queries has defined in the from clause.
    /// </summary>
    public static Tuple<ModelEntityBase, IEnumerable<String>> GetResultEntityAndIncludedRelations(string query, Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters, bool supportsTVP)
    {
      Stopwatch sw = Stopwatch.StartNew();
      QueryLanguageStatement qlStatement2 = new QueryLanguageStatement(query);
      qlStatement2.Parse();
      AstStatement ast = qlStatement2.StatementSyntaxTree;
      sw.Stop();

      Model usedModel = model;
      Stopwatch sw2 = Stopwatch.StartNew();
      // AddParamsAndValidate runs on a copy of the model, with change tracking off, only when the
      // tree asks for one; otherwise it runs on the caller's model.
      if (ast.RequiresModelCopy)
      {
        usedModel = new Model(model);
        usedModel.TrackChanges = false;
      }
      sw2.Stop();
      Stopwatch sw3 = Stopwatch.StartNew();
      DbClient.AddParamsAndValidate(ast, usedModel, settings, parameters, supportsTVP);
      sw3.Stop();
      Stopwatch sw4 = Stopwatch.StartNew();
      // Reads the relation paths from the tree that was just validated; ToArray runs the lazy walk
      // to its end at this point.
      String[] result = EnumeratePaths(ast.FromClause.IncludedRelations, new Stack<String>()).ToArray();
      sw4.Stop();

      Stopwatch sw5 = Stopwatch.StartNew();
      // The result entity comes from a fresh parse of the same text and is resolved against the
      // passed model, not the copy.
      QueryLanguageStatement qlStatement = new QueryLanguageStatement(query);
      qlStatement.Parse();
      ast = qlStatement.StatementSyntaxTree;
      sw5.Stop();
      foreach (var parameter in parameters)
      {
        ast.FromClause.AddParameter(parameter);
      }
      Stopwatch sw6 = Stopwatch.StartNew();
      ModelEntityBase resultEntity = ast.GetResultModelEntity(model, settings.Environment);
      sw6.Stop();
      Logger.Write(LogLevel.DaldaViaSpecificInfo, @"GetResultModelEntityAndIncludedRelations: parsingFirst {0} milliseconds, 
copyModelTime: {1} milliseconds,
addParameters: {2} milliseconds,
enumeratRelationPaths: {3} milliseconds,
resultEntity: {4} milliseconds,
parsingSecond: {5} milliseconds", sw.ElapsedMilliseconds, sw2.ElapsedMilliseconds, sw3.ElapsedMilliseconds, sw4.ElapsedMilliseconds, sw6.ElapsedMilliseconds, sw5.ElapsedMilliseconds);

      // If the passed model has an entity with the same name, that instance is returned instead of
      // the one the tree produced.
      if (model.Entities.Contains(resultEntity.Name)) resultEntity = model.Entities[resultEntity.Name];
      return Tuple.Create(resultEntity, (IEnumerable<String>)result);
    }

    /// <summary>
    /// Depth-first walk that yields one dotted path for each node that is not a backreference,
    /// yielding a node's children before the node itself. A backreference node is skipped together
    /// with everything below it. The shared stack holds relation names from the root downward, and
    /// Reverse turns the stack's top-first order into root-first order, so a Project node with a
    /// Customer child yields Project.Customer and then Project.
    /// </summary>
    private static IEnumerable<string> EnumeratePaths(IEnumerable<JoinDescription> descriptions, Stack<string> currentPath)
    {
      foreach (var desc in descriptions)
      {
        if (!desc.RepresentsBackreference)
        {
          currentPath.Push(desc.ReferencedRelation.Name);
          foreach (var path in EnumeratePaths(desc.RelationSubReferences, currentPath))
            yield return path;
          yield return String.Join(".", currentPath.Reverse());
          currentPath.Pop();
        }
      }
    }
  }
}
