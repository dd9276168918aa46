using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using System.Diagnostics;

namespace DaldaVia.Data.QueryLanguage
{
	public static class QueryHelper
	{        
        /// <summary>
        /// Creates a result entity describing the shape of results from a query.
        /// </summary>
        /// <param name="query">The query to create a result model entity for.</param>
        /// <param name="model">The model to which the result model entity is added.</param>
        /// <param name="parameters">The query parameters used to create a resultModelEntity. Note that all parameters missing from a query will be ignored, but all required parameters not added will result in an exception.</param>
        /// <returns>A ModelEntity describing the result of the query.</returns>
        public static ModelEntityBase GetResultModelEntity(string query, Model model, IEnumerable<QueryParameter> parameters = null, Environment environment = null)
        {
            // An absent parameter list is treated as empty so the loop below needs no null check.
            parameters = parameters ?? Enumerable.Empty<QueryParameter>();
            var sw = Stopwatch.StartNew();
            QueryLanguageStatement queryStatement = new QueryLanguageStatement(query);
            queryStatement.Parse();
            var statement = queryStatement.StatementSyntaxTree;
            sw.Stop();
            var sw3 = Stopwatch.StartNew();

            // Parameters must be added to the from clause before the result entity is built, since
            // that step reads them.
            foreach (var p in parameters)
                statement.FromClause.AddParameter(p);

            sw3.Stop();
            var sw4 = Stopwatch.StartNew();
            var resultEntity = statement.GetResultModelEntity(model, environment);
            sw4.Stop();
            Trace.TraceInformation(
@"GetResultModelEntity: parsing {0} milliseconds, 
addparameters {1} milliseconds,
resultEntity: {2} milliseconds", sw.ElapsedMilliseconds,
                    sw3.ElapsedMilliseconds,
                       sw4.ElapsedMilliseconds);
            return resultEntity;
        }

        /// <summary>
        /// Creates a result entity describing the shape of results from a query.
        /// </summary>
        /// <param name="query">The query to create a result model entity for.</param>
        /// <param name="model">The model to which the result model entity is added.</param>
        /// <param name="parameters">The parameters to add to model in addition to the query parameters found in the query.</param>
        /// <returns>A ModelEntity describing the result of the query.</returns>
        /// <remarks>NOTE: This is heavy obsolete when sqlServerCe is no longer supported</remarks>
        public static Tuple<ModelEntityBase, IEnumerable<string>> GetResultEntityAndIncludedRelations(
            string query, 
            Model model,
            SelectSettings settings,
            IEnumerable<QueryParameter> parameters,
            bool supportsTVP)
        {
            var sw0 = Stopwatch.StartNew();
            QueryLanguageStatement queryStatement = new QueryLanguageStatement(query);
            queryStatement.Parse();
            var statement = queryStatement.StatementSyntaxTree;
            sw0.Stop();

            var copyModel = model;
            var sw04 = Stopwatch.StartNew();
            // Only statements that need it work on a copy, so validation cannot alter the caller's
            // model; change tracking is off on the copy.
            if (statement.RequiresModelCopy)
            {
                copyModel = new Model(model);
                copyModel.TrackChanges = false;
            }
            sw04.Stop();

            var sw1 = Stopwatch.StartNew();

            // This call can change the parsed statement, which is why the query is parsed again
            // below before the result entity is built.
            DbClient.AddParamsAndValidate(statement, copyModel, settings, parameters, supportsTVP);
            sw1.Stop();            

            var sw2 = Stopwatch.StartNew();
            // ToArray forces the lazy path enumeration now, while the first statement's relations
            // are still current.
            var includedPaths = QueryHelper.EnumeratePaths(statement.FromClause.IncludedRelations, new Stack<string>()).ToArray();
            sw2.Stop();


            var sw5 = Stopwatch.StartNew();
            queryStatement = new QueryLanguageStatement(query);
            queryStatement.Parse();
            statement = queryStatement.StatementSyntaxTree;
            sw5.Stop();

            // Here parameters must not be null, unlike in GetResultModelEntity.
            foreach (var p in parameters)
                statement.FromClause.AddParameter(p);

            var sw3 = Stopwatch.StartNew();
            // Uses the original model, not the copy used for validation.
            var resultEntity = statement.GetResultModelEntity(model, settings.Environment);
            sw3.Stop();

            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Info,
@"GetResultModelEntityAndIncludedRelations: parsingFirst {0} milliseconds, 
copyModelTime: {1} milliseconds,
addParameters: {2} milliseconds,
enumeratRelationPaths: {3} milliseconds,
resultEntity: {4} milliseconds,
parsingSecond: {5} milliseconds", sw0.ElapsedMilliseconds,
                        sw04.ElapsedMilliseconds,
                        sw1.ElapsedMilliseconds,
                        sw2.ElapsedMilliseconds,
                        sw3.ElapsedMilliseconds,
                        sw5.ElapsedMilliseconds);


            return Tuple.Create((ModelEntityBase)resultEntity, (IEnumerable<string>)includedPaths);
        }

        /// <summary>
        /// Depth first, children before their parent: for a.b and a.c this yields "a.b", "a.c",
        /// then "a".
        /// </summary>
        private static IEnumerable<string> EnumeratePaths(IEnumerable<JoinDescription> descriptions, Stack<string> currentPath)
        {
            foreach (var description in descriptions)
            {
                // The shared stack holds the path from the root to the current relation; each push
                // is matched by the pop below.
                currentPath.Push(description.ReferencedRelation.Name);
                foreach (var path in EnumeratePaths(description.RelationSubReferences, currentPath))
                {
                    yield return path;
                }
                // we must reverse the enumeration as they were pushed, i.e. it enumerates from bottom to top
                yield return string.Join(".", currentPath.Reverse());
                currentPath.Pop();
            }
        }
    }
}
