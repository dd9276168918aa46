/*
 * Turns a parsed query tree (an AstStatement and its expression nodes) into SQL SELECT text by
 * appending fragments to the output buffer inherited from SqlTransformBase, and TransformText
 * hands back whatever has built up there. selectStatement writes the clauses in a fixed order:
 * select list, FROM with its joins, LEFT JOINed subqueries, WHERE with permission and dead-row
 * filters, GROUP BY, ORDER BY and OFFSET/FETCH. Subqueries reach it again through subquery, so
 * nested queries land in the same buffer. Expressions go through callViaTypeName, which picks a
 * type-name key; dispatchByTypeName then calls one writer per node kind, and those writers call
 * back into callViaTypeName for their operands. The sourceContext field is shared by all of these
 * calls: it resolves parameter names and collects the internal parameters created for GUID
 * literals.
 */
namespace DaldaVia.Data.Database.StringTemplates
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using DaldaVia.Data;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;
    using System.Resources;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 53 "DaldaVia.Data/Database/StringTemplates/SelectTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SelectTemplate : SqlTransformBase
    {
        /// <summary>
        /// Query context set by both constructors and never replaced. FindParameterName reads its
        /// parameter list, and AddLiteralAsParameter adds to that list. Nested subqueries run on
        /// this same instance, so they share the context and its parameter list.
        /// </summary>
        AstSourceContext sourceContext;

        #line hidden

        /// <summary>
        /// Moves a literal's value out of the SQL text and into a parameter. It gets an alias from
        /// the context, registers an internal QueryParameter under that alias with the literal's
        /// value, and returns the alias. The caller writes it after "@", so the emitted name and
        /// the registered parameter always match.
        /// </summary>
        string AddLiteralAsParameter(AstLiteral it)
        {
            var alias = sourceContext.GetNextAlias();
            sourceContext.AddParameter(QueryParameter.CreateInternal(alias, it.Value));
            return alias;
        }

        /// <summary>
        /// Resolves the name written after "@" in three steps. A QueryParameter already bound to
        /// the node wins. Otherwise the first context parameter whose Name equals the node's Text
        /// is used, so with duplicate names the earliest one registered is chosen. If neither is
        /// found, the node's own string form is written unchanged.
        /// </summary>
        string FindParameterName(AstParameter it)
        {
            if (it.QueryParameter != null)
                return it.QueryParameter.FullName;
            else
            {
                var p = sourceContext.Parameters.FirstOrDefault(x => x.Name == it.Text);
                if (p != null)
                    return p.FullName;
                else
                    return it.ToString();
            }
        }
        
        #line default
        #line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            // Writes nothing itself; it only returns the buffer. selectStatement or another writer
            // must run first. This method does not reset the buffer, so the result holds every
            // fragment appended since construction.
            return this.GenerationEnvironment.ToString();
        }

        #line default
        #line hidden
        /// <summary>
        /// Starts with a buffer of its own from the base class; the dialect decides how table,
        /// column and relation names are written.
        /// </summary>
        internal SelectTemplate(SqlDialect dialect, AstSourceContext sourceContext) : 
                base(dialect)
        {
            this.sourceContext = sourceContext;
        }
        
        /// <summary>
        /// Appends into a StringBuilder supplied by the caller instead of a fresh one, so this
        /// output can continue text the caller has already written.
        /// </summary>
        internal SelectTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect, AstSourceContext sourceContext) : 
                base(generationEnvironment, dialect)
        {
            this.sourceContext = sourceContext;
        }
        
        #line 689 "DaldaVia.Data/Database/StringTemplates/SelectTemplate.tt"
        /// <summary>
        /// Writes a script that declares each parameter as a SQL variable and loads its value. That
        /// script can run on its own in front of the query text. The SQL type comes from the CLR
        /// type of the value. DataTable values get a table type and INSERT statements; every other
        /// handled type gets a single SET. A value of any type not listed is skipped without
        /// writing anything, for example a long or a double.
        /// </summary>
        internal void DebugWriteLiteralParams(IEnumerable<QueryParameter> parameters, string schema)
        {
            foreach (var p in parameters)
            {
                string type = null;
                string param = null;
                Type paramType = null;
                // A null value has no runtime type, so it is treated as Guid. A null parameter of
                // any kind is therefore declared as uniqueidentifier and set to NULL.
                if (p.Value == null || p.Value.GetType() == typeof(Guid))
                    paramType = typeof(Guid);
                else
                    paramType = p.Value.GetType();

                if (paramType == typeof(Guid) || paramType == typeof(Guid?))
                {
                    type = "uniqueidentifier";
                    // Only the Guid branch fills param, with either NULL or the value in single
                    // quotes, for example '…' around the Guid's string form. The other branches
                    // leave param null, so the SET step renders their value through the literal
                    // writers instead.
                    param = p.Value == null ? "NULL" : string.Format("'{0}'", p.Value);
                } 
                else if (paramType == typeof(string))
                {
                    type = "NVARCHAR(MAX)";
                }
                else if (paramType == typeof(DateTime) ||  paramType == typeof(DateTime?))
                {
                    type = "DATETIME2";
                }
                else if (paramType == typeof(DataTable))
                {
                    // The table variable's declared type is the table type name the helper builds
                    // from the schema and this DataTable.
                    type = TableValuedParameterHelper.GetTypeName(schema, (DataTable)p.Value);
                }
                else if (paramType == typeof(int))
                {
                    type = "INT";
                }
                else if (paramType == typeof(decimal))
                {
                    // SQL_VARIANT keeps the precision and scale of the assigned literal.
                    type = "SQL_VARIANT";
                }
                else if (paramType == typeof(bool))
                {
                    type = "BIT";
                }
                else
                {
                    // Unsupported value types skip both the DECLARE and the SET, so the script has
                    // no variable for them.
                    continue;
                }

                Write("DECLARE @"); 
                Write(ToStringHelper.ToStringWithCulture(p.FullName)); 
                Write(" "); 
                Write(ToStringHelper.ToStringWithCulture(type)); 
                Write(";");
                WriteLine();

                // Table parameters are filled row by row. Scalar parameters take the SET branch
                // below.
                if (paramType == typeof(DataTable))
                {
                    int numRows = ((DataTable)p.Value).Rows.Count;
                    // An empty table gets only its DECLARE; no INSERT is written, because a VALUES
                    // list with no rows is not valid.
                    if (numRows > 0)
                    {
                        Write("INSERT INTO @"); 
                        Write(ToStringHelper.ToStringWithCulture(p.FullName)); 
                        Write(" VALUES ");
                        var n = 0;
                        foreach (var r in ((DataTable)p.Value).Rows)
                        {
                            // Only the first column of each row is written. The table type is
                            // expected to hold one value per row.
                            var val = ((DataRow)r).ItemArray[0];
                            Write("("); 
                            if (val is Guid)
                            {
                                Write(p.Value == null ? "NULL" : string.Format("'{0}'", val));
                            }
                            else
                            { 
                                // Non-Guid cells become literal tokens and go through the
                                // expression dispatcher, so they are quoted and formatted exactly
                                // like literals in a query.
                                var expr = AstLiteral.CreateTokenFromClrValue(val);
                                callViaTypeName(expr); 
                            }
                            Write(")");
                
                            n++;
                            // Keeps each VALUES list to at most 1000 rows. For 2500 rows, a new
                            // INSERT starts after rows 1000 and 2000, giving three statements of
                            // 1000, 1000 and 500 rows. When n reaches numRows neither branch runs,
                            // so no separator follows the last row.
                            if (n % 1000 == 0 && n < numRows)
                            {
                                WriteLine();
                                Write("INSERT INTO @"); 
                                Write(ToStringHelper.ToStringWithCulture(p.FullName)); 
                                Write(" VALUES "); 
                            }
                            else if (n < numRows)
                            {
                                Write(", ");
                            }
                        } 
                    }
                }
                else
                {
                    Write("SET @"); 
                    Write(ToStringHelper.ToStringWithCulture(p.FullName)); 
                    Write(" = "); 
                    if (param == null)
                    {
                        // Values with no preset text (strings, dates, numbers, decimals, booleans)
                        // are turned into a literal token and written by the matching literal
                        // writer.
                        var expr = AstLiteral.CreateTokenFromClrValue(p.Value);
                        callViaTypeName(expr);
                    }
                    else
                    {
                        Write(ToStringHelper.ToStringWithCulture(param));
                    }
                    Write(";");
                }
                WriteLine();
            }
            // Two blank lines separate the declarations from the statement that follows.
            WriteLine(); 
            WriteLine();
        }

        /// <summary>
        /// Writes one complete SELECT for ast. useTop and onlyFirstRow ask for a row limit; schema
        /// prefixes every table name; updateLock adds an update-lock hint to the main table. All
        /// four arguments are passed unchanged to each nested subquery, so a subquery's own main
        /// table gets the lock hint as well.
        /// </summary>
        internal void selectStatement(bool useTop, long? onlyFirstRow, AstStatement ast, string schema, bool updateLock)
        {
            WriteLine(); 
            Write("SELECT "); 
            // A TOP written in the query itself takes priority. The caller's onlyFirstRow limit
            // applies only when useTop is set and the FROM source is not a subquery.
            if (ast.SelectClause.HasTopClause)
            {
                Write("TOP ("); 
                Write(ToStringHelper.ToStringWithCulture( ast.SelectClause.TopCount )); 
                Write(") ");
            }
            else if (useTop && !ast.FromClause.IsSubquery)
            {
                Write("TOP ("); 
                Write(ToStringHelper.ToStringWithCulture( onlyFirstRow )); 
                Write(")");
            }
            Write(" "); 
            WriteLine(); 
            WriteLine();
    
            // A variable select list projects the chosen expressions and relation targets.
            // Otherwise the entity's fixed key and version columns are read, followed by its
            // persisted properties and relations.
            if (ast.SelectClause.VariableSelectList)
            {
                if (!ast.FromClause.IsSubquery)
                {
                    // Outside a subquery, a projection gets a synthetic key column from newid(),
                    // named alias_ObjectUuid. The comma after it is written only if select-list
                    // members follow.
                    if (ast.SelectClause.NeedsNewId)
                    {
                        Write("newid() as ["); 
                        Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                        Write("_ObjectUuid]");
                        if (ast.SelectClause.HasSelectListMembers)
                        {        
                            Write(",");
                        }                   
                    }            
                } 
                else
                {
                    // Inside a subquery, the correlating relation's column comes first. The outer
                    // LEFT JOIN written by subquery matches on this column. The comma after it
                    // assumes at least one select-list item follows.
                    Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForCorrelation )); 
                    Write("."); 
                    RelationName(ast.FromClause.CorrelatingRelation); 
                    Write(",");
                }
                if (ast.SelectClause.SelectListProperties != null && ast.SelectClause.SelectListProperties.Count() > 0)
                {
                    foreach (AstMemberDeclarator it in ast.SelectClause.SelectListProperties)
                    {
                        // Each projected expression is wrapped in parentheses and aliased as query
                        // alias plus "_" plus its identifier; for example, identifier Total under
                        // alias t0 becomes t0_Total. STMT relies on this naming when it refers to
                        // a column of a subquery.
                        Write("("); 
                        var expr = it.Value;
                        callViaTypeName(expr); 
                        Write(") as "); 
                        Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                        Write("_"); 
                        Write(ToStringHelper.ToStringWithCulture( it.Identifier ));
                        if (it != ast.SelectClause.SelectListProperties.Last()) 
                        {
                            Write(", ");
                        }
                    }
                    WriteLine();
                }
                if (ast.SelectClause.SelectListRelations != null && ast.SelectClause.SelectListRelations.Count() > 0)
                {
                    // The comma between the property list and the relation list is written only
                    // when properties were written before it.
                    if (ast.SelectClause.SelectListProperties != null && ast.SelectClause.SelectListProperties.Count() > 0)
                    {
                        Write(",");
                    }
                    WriteLine();
                    foreach (AstMemberDeclarator it in ast.SelectClause.SelectListRelations)
                    {
                        // Each projected relation member is expected to be a member access whose
                        // RelationReference points at a joined target. The cast fails for any
                        // other kind of node.
                        selectListRelationReference(ast, ((AstMemberAccess)it.Value).RelationReference);
                        if (it != ast.SelectClause.SelectListRelations.Last()) 
                        {
                            Write(", ");
                        }
                    }
                }
            }
            else
            {
                // The fixed columns are the entity's Uuid, CreationVersion, LastUpdateVersion and
                // CurrentSyncSource, each aliased with the query alias prefix. For example, alias
                // t0 and entity Item give t0.ItemUuid as t0_ItemUuid.
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write("."); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.SourceEntity.Name )); 
                Write("Uuid as "); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write("_"); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.SourceEntity.Name )); 
                Write("Uuid,\r\n"); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write(".CreationVersion as "); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write("_CreationVersion, "); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write(".LastUpdateVersion as "); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write("_LastUpdateVersion, "); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write(".CurrentSyncSource as "); 
                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                Write("_CurrentSyncSource\r\n");
                // With ReadVersionInfoOnly the select list stops after those four columns: no
                // properties, joined relations or relation key columns.
                if (!ast.SelectClause.ReadVersionInfoOnly)
                {
                    if (ast.FromClause.SourceEntity.PersistedProperties != null && ast.FromClause.SourceEntity.PersistedProperties.Count() > 0)
                    {
                        Write(", ");
                    }
                    if (ast.FromClause.SourceEntity.PersistedProperties != null && ast.FromClause.SourceEntity.PersistedProperties.Count() > 0)
                    {
                        WriteLine();
                        foreach (DaldaVia.Data.DataModel.PersistedProperty prop in ast.FromClause.SourceEntity.PersistedProperties)
                        {
                            // A localized text property is stored in one column per culture, named
                            // column_cultureDatabaseName. If the primary culture has fallbacks,
                            // COALESCE lists the primary column first and then each fallback in
                            // chain order, so the first non-null value wins. For example, primary
                            // X with fallback Y gives COALESCE(t0.Col_X,t0.Col_Y).
                            if (prop is DaldaVia.Data.DataModel.TextProperty && ((DaldaVia.Data.DataModel.TextProperty)prop).IsLocalized && (PrimaryCulture != null))
                            {
                                var fbCulture = PrimaryCulture.FallbackCulture;
                                if (fbCulture != null)
                                {
                                    Write("COALESCE("); 
                                    Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                                    Write("."); 
                                    ColumnName(prop.StorageColumn); 
                                    Write("_"); 
                                    Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                                    while (fbCulture != null)
                                    {
                                        Write(","); 
                                        Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                                        Write("."); 
                                        ColumnName(prop.StorageColumn); 
                                        Write("_"); 
                                        Write(ToStringHelper.ToStringWithCulture( fbCulture.DatabaseName ));
                                        fbCulture = fbCulture.FallbackCulture;
                                    }
                                    Write(")");
                                }
                                else
                                {
                                    Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                                    Write("."); 
                                    ColumnName(prop.StorageColumn); 
                                    Write("_"); 
                                    Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                                }  
                            }
                            else
                            {
                                // A property that is not localized, or any property when no
                                // PrimaryCulture is set, is read from its storage column directly.
                                Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                                Write("."); 
                                ColumnName(prop.StorageColumn); 
                                Write(" ");
                            }
 
                            // The alias uses the bare storage column name with no culture suffix,
                            // so localized and plain properties come back under the same
                            // alias_column pattern.
                            Write(" as "); 
                            Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
                            Write("_"); 
                            ColumnName(prop.StorageColumn);
                            if (prop != ast.FromClause.SourceEntity.PersistedProperties.Last()) 
                            {
                                Write(", ");
                            }
                        }
                        WriteLine();
                    }
                    // Included relations add the joined target's columns. Their aliases come from
                    // the LEFT JOINs that Relation writes after FROM.
                    if (ast.FromClause.IncludedRelations != null && ast.FromClause.IncludedRelations.Count() > 0)
                    {
                        Write(",");
                        foreach (JoinDescription it in ast.FromClause.IncludedRelations)
                        {
                            selectListRelationReference(ast, it);
                            if (it != ast.FromClause.IncludedRelations.Last())
                            {
                                Write(", ");
                            }
                        }
                        WriteLine();
                    }
                    // Relations that are not included contribute only their key column on the main
                    // table, written by relationUuid.
                    if (ast.FromClause.NotIncludedRelations != null && ast.FromClause.NotIncludedRelations.Count() > 0)
                    {
                        Write(",");
                        foreach (DaldaVia.Data.DataModel.Relation it in ast.FromClause.NotIncludedRelations)
                        { 
                            relationUuid(ast, it);
                            if (it != ast.FromClause.NotIncludedRelations.Last())
                            {
                                Write(", ");
                            }
                        }
                    }
                }
            }
                                                            
            WriteLine(); 
            // The FROM line: the schema prefix, the entity's table, the query alias and, if
            // requested, the UpdLock table hint.
            Write("FROM "); SchemaTemplate(schema);  TableName(ast.FromClause.SourceEntity); 
            Write(" "); 
            Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
            Write(" "); 
            if (updateLock) {
                Write(" With (UpdLock)"); 
            } 
            WriteLine();
    
            // Joins for included relations come straight after FROM. They supply the target
            // aliases that selectListRelationReference used in the select list.
            if (ast.FromClause.IncludedRelations != null && ast.FromClause.IncludedRelations.Count() > 0) {                    
                foreach (JoinDescription it in ast.FromClause.IncludedRelations) {
                    Relation(schema, it);
                    WriteLine();
                }
                WriteLine();
            }
    
            // Each subquery becomes a LEFT JOIN on a nested SELECT. The nested call sees its FROM
            // as a subquery, so the caller's TOP is not repeated inside it.
            if (ast.FromClause.Subqueries != null && ast.FromClause.Subqueries.Count() > 0) {
                foreach (var it in ast.FromClause.Subqueries) {
                    subquery(it, useTop, onlyFirstRow, schema, updateLock);
                    Write(" ");
                }
            }
        
            Write(" "); 
            WriteLine();
            // Builds the filter from up to three parts. A query condition and permissions give
            // WHERE (condition) AND (permissions). Permissions alone give WHERE (permissions).
            // With neither part, no WHERE is written unless the dead-row filter below opens one.
            if (ast.WhereClause != null) {
                WriteLine(); 
                Write("\tWHERE ("); 
                callViaTypeName(ast.WhereClause.SearchCondition); 
                Write(")");
                if (ast.FromClause.HasPermissions)
                {
                    Write("\t\tAND ("); 
                    callViaTypeName(ast.PermissionsClause); 
                    Write(")");
                }
            }
            else if (ast.FromClause.HasPermissions)
            {
                Write("\t\tWHERE ("); 
                callViaTypeName(ast.PermissionsClause); 
                Write(")"); 
                Write("\t");
            }
            if (ast.FromClause.IsDeadQuery)
            {
                Write("\t");
                // With a WHERE clause the whole dead-row clause is ANDed on. Without one, only its
                // search condition is used, after AND when the permission filter opened the WHERE
                // and after a new WHERE otherwise.
                if (ast.WhereClause != null)
                {
                    Write("\t\tAND ("); 
                    callViaTypeName(ast.DeadWhereClause); 
                    Write(")"); 
                    Write("\t");
                }
                else
                {
                    Write(ast.FromClause.HasPermissions ? "\t\tAND (" : "\t\tWHERE ("); 
                    // In this branch DeadWhereClause must be an AstWhere, because its
                    // SearchCondition is taken directly; any other node type fails the cast.
                    callViaTypeName(((AstWhere)ast.DeadWhereClause).SearchCondition); 
                    Write(")"); 
                    Write("\t");
                }
            }
            WriteLine();
            // Grouping lists the non-aggregated projected expressions and then the relation
            // columns from groupByListRelationReference. A comma goes between the two lists only
            // when both are present.
            if (ast.SelectClause.NeedsGrouping)
            {
                WriteLine(); 
                Write("GROUP BY "); 
                if (ast.SelectClause.SelectListPropertiesWithoutAggregations != null && ast.SelectClause.SelectListPropertiesWithoutAggregations.Count() > 0)
                {
                    WriteLine();
                    foreach (AstMemberDeclarator it in ast.SelectClause.SelectListPropertiesWithoutAggregations)
                    {
                        Write("("); 
                        var expr = it.Value;
                        callViaTypeName(expr); 
                        Write(") ");
                        if (it != ast.SelectClause.SelectListPropertiesWithoutAggregations.Last())
                        {
                            Write(", ");
                        }  
                    }
                }
                if (ast.SelectClause.SelectListRelations != null && ast.SelectClause.SelectListRelations.Count() > 0)
                {
                    WriteLine();
                    if (ast.SelectClause.SelectListPropertiesWithoutAggregations != null && ast.SelectClause.SelectListPropertiesWithoutAggregations.Count() > 0)        
                    {
                        Write(",");
                    }
                    foreach (AstMemberDeclarator it in ast.SelectClause.SelectListRelations)
                    {
                        groupByListRelationReference(((AstMemberAccess)it.Value).RelationReference); 
                        WriteLine(); 
                        Write(" ");
                        if (it != ast.SelectClause.SelectListRelations.Last()) 
                        {
                            Write(", ");
                        }   
                    }
                }
                WriteLine(); 
                // In a subquery, the correlating column is also in the select list (written near
                // the top of this method) and is not aggregated, so it has to be grouped too. It
                // is preceded by a comma only if other grouping items were written.
                if (ast.SourceContext.IsSubquery)
                {
                    if ((ast.SelectClause.SelectListPropertiesWithoutAggregations != null && ast.SelectClause.SelectListPropertiesWithoutAggregations.Count() > 0)
                        || (ast.SelectClause.SelectListRelations != null && ast.SelectClause.SelectListRelations.Count() > 0))
                    {
                        Write(", ");
                    }
                    Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForCorrelation )); 
                    Write("."); 
                    RelationName(ast.FromClause.CorrelatingRelation); 
                }
            }
            WriteLine();
            if (ast.OrderByClause != null)
            {
                // Each sort expression is followed by its SortOrder text as given, then a comma
                // unless it is the last item.
                Write("\tORDER BY ");
                foreach (AstOrderByExpression it in ast.OrderByClause.OrderByList)
                {
                    callViaTypeName(it.SortExpression); 
                    Write(" "); 
                    Write(ToStringHelper.ToStringWithCulture( it.SortOrder )); 
                    Write(" "); 
                    if (it != ast.OrderByClause.OrderByList.Last())
                    {
                        Write(", ");
                    }
                }
            }
            // Paging uses OFFSET/FETCH. For Skip 20 and Take 10 this writes OFFSET 20 ROWS FETCH
            // NEXT 10 ROWS ONLY.
            if (ast.SkipClause != null)
            {
                Write("\tOFFSET  "); 
                Write(ToStringHelper.ToStringWithCulture( ast.SkipClause.NumberOfElementsToSkip )); 
                Write(" ROWS ");
            }
            if (ast.TakeClause != null)
            {
                // FETCH NEXT cannot appear without OFFSET, so a Take with no Skip writes OFFSET 0
                // ROWS first.
                if (ast.SkipClause == null)
                {
                    Write("\tOFFSET  0 ROWS ");
                }
                Write("\tFETCH NEXT  "); 
                Write(ToStringHelper.ToStringWithCulture( ast.TakeClause.NumberOfElementsToTake )); 
                Write(" ROWS ONLY ");
            }
        }
    
        /// <summary>
        /// Adds a correlated subquery as a LEFT JOIN, so parent rows without a match are kept. The
        /// ON clause equates the parent's Uuid column (parent alias plus entity name plus "Uuid")
        /// with the subquery's correlating relation column. selectStatement exposes that column
        /// under its plain name when it renders a subquery.
        /// </summary>
        internal void subquery(SubqueryReference it, bool useTop, long? onlyFirstRow, string schema, bool updLock)
        {
            WriteLine(); 
            Write("LEFT JOIN ( "); 
            selectStatement(useTop, onlyFirstRow, it.Subquery, schema, updLock); 
            Write(" ) "); 
            Write(ToStringHelper.ToStringWithCulture( it.Alias )); 
            Write(" ON "); 
            Write(ToStringHelper.ToStringWithCulture( it.Subquery.SourceContext.ParentSourceContext.AliasForQuery )); 
            Write("."); 
            Write(ToStringHelper.ToStringWithCulture( it.Subquery.SourceContext.ParentSourceContext.SourceEntity.Name )); 
            Write("Uuid = "); 
            Write(ToStringHelper.ToStringWithCulture( it.Alias )); 
            Write("."); 
            RelationName(it.Subquery.SourceContext.CorrelatingRelation);
        }
    
        /// <summary>
        /// Writes the select-list columns for one joined target. These are its Uuid; then, for
        /// fixed select lists only, the three version columns; then its persisted properties; then
        /// any nested joined references, by recursion; then the key columns of its remaining fully
        /// persisted relations. Every column is aliased with the target alias prefix.
        /// </summary>
        internal void selectListRelationReference(AstStatement ast, JoinDescription it)
        {
            WriteLine(); 
            Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
            Write("."); 
            Write(ToStringHelper.ToStringWithCulture( it.ReferencedRelation.Target.Name )); 
            Write("Uuid as "); 
            Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
            Write("_"); 
            Write(ToStringHelper.ToStringWithCulture( it.ReferencedRelation.Target.Name )); 
            Write("Uuid\r\n");
            if (!ast.SelectClause.VariableSelectList) {
                Write(", "); 
                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                Write(".CreationVersion as "); 
                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                Write("_CreationVersion, "); 
                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                Write(".LastUpdateVersion as "); 
                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                Write("_LastUpdateVersion, "); 
                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                Write(".CurrentSyncSource as "); 
                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                Write("_CurrentSyncSource");
                // A newline is written here only when no property list follows; the property
                // branch below ends with its own newline.
                if (it.ReferencedRelation.Target.PersistedProperties == null || it.ReferencedRelation.Target.PersistedProperties.Count() == 0)
                    WriteLine();
            } else {            
                if (it.ReferencedRelation.Target.PersistedProperties == null || it.ReferencedRelation.Target.PersistedProperties.Count() == 0)            
                    WriteLine();
            }
            if (it.ReferencedRelation.Target.PersistedProperties != null && it.ReferencedRelation.Target.PersistedProperties.Count() > 0)
            {
                foreach (DaldaVia.Data.DataModel.PersistedProperty prop in it.ReferencedRelation.Target.PersistedProperties)
                {
                    if (prop is DaldaVia.Data.DataModel.TextProperty && ((DaldaVia.Data.DataModel.TextProperty)prop).IsLocalized && (PrimaryCulture != null))
                    {
                        var fbCulture = PrimaryCulture.FallbackCulture;
                        if (fbCulture != null)
                        {
                            // Each property column starts with ", " because the Uuid (and, for
                            // fixed lists, the version columns) always come before it.
                            Write(", COALESCE("); 
                            Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                            Write("."); 
                            ColumnName(prop.StorageColumn); 
                            Write("_"); 
                            Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                            while (fbCulture != null)
                            {
                                Write(","); 
                                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                                Write("."); 
                                ColumnName(prop.StorageColumn); 
                                Write("_"); 
                                Write(ToStringHelper.ToStringWithCulture(fbCulture.DatabaseName));
                                fbCulture = fbCulture.FallbackCulture;
                            }
                            Write(")");
                        }
                        else
                        {
                            Write(", "); 
                            Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                            Write("."); 
                            ColumnName(prop.StorageColumn); 
                            Write("_"); 
                            Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                        }  
                        Write(" as "); 
                        Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                        Write("_"); 
                        ColumnName(prop.StorageColumn); 
                        Write(" ");
                    }
                    else
                    {
                        Write(", "); 
                        Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                        Write("."); 
                        ColumnName(prop.StorageColumn); 
                        Write(" as "); 
                        Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                        Write("_"); 
                        ColumnName(prop.StorageColumn); 
                        Write(" ");
                    }
                }
                WriteLine();
            }
            if (it.RelationSubReferences != null && it.RelationSubReferences.Count() > 0)
            {
                // Nested references follow after a comma. Each one recurses with the same
                // statement, so it also gets version columns in fixed select lists.
                Write("\t,");
                foreach (JoinDescription childIt in it.RelationSubReferences)
                {
                    selectListRelationReference(ast, childIt);
                    if (childIt != it.RelationSubReferences.Last())
                    {
                        Write(", ");
                    }
                }
                WriteLine();
            }
            // Picks the target's relations where both the relation and its target are persisted in
            // full. It leaves out any relation already joined as a sub-reference, matched by
            // ElementGuid, so that relation's columns are not written twice; only the key column
            // of each remaining relation is added.
            var childRelations = it.ReferencedRelation.Target.Relations.Where(r => r.PersistBehavior == DaldaVia.Data.DataModel.PersistBehavior.Full && r.Target.PersistBehavior == DaldaVia.Data.DataModel.PersistBehavior.Full)
                                                                    .Where(x => it.RelationSubReferences.All(y => x.ElementGuid != y.ReferencedRelation.ElementGuid)).ToArray();
            if (childRelations.Count() > 0)
            {        
                Write(",");
                foreach (DaldaVia.Data.DataModel.Relation childIt in childRelations)
                {
                    relationUuid(it.AliasOfTarget, childIt);
                    if (childIt != childRelations.Last())
                    {
                        Write(", ");
                    }
                }
            }
        }

        /// <summary>
        /// Writes the key column of relation it on the main query alias, aliased as alias_relation,
        /// for example t0.Rel AS t0_Rel, with the name coming from RelationName.
        /// </summary>
        internal void relationUuid(AstStatement ast, DaldaVia.Data.DataModel.Relation it)
        {
            Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
            Write("."); 
            RelationName(it); 
            Write(" AS "); 
            Write(ToStringHelper.ToStringWithCulture( ast.FromClause.AliasForQuery )); 
            Write("_"); 
            RelationName(it);
        }

        /// <summary>
        /// Same output as the statement overload, using an explicit alias; used for relations of a
        /// joined target.
        /// </summary>
        internal void relationUuid(string sqlAlias, DaldaVia.Data.DataModel.Relation it)
        {
            Write(ToStringHelper.ToStringWithCulture( sqlAlias )); 
            Write("."); 
            RelationName(it); 
            Write(" AS "); 
            Write(ToStringHelper.ToStringWithCulture( sqlAlias )); 
            Write("_"); 
            RelationName(it);
        }

        /// <summary>
        /// Writes the GROUP BY items for one joined target. They are the same expressions
        /// selectListRelationReference writes for a projection: the Uuid column, the properties
        /// with the same COALESCE handling for localized text, nested references and the key
        /// columns of the remaining relations. There are no "as" aliases and no version columns.
        /// </summary>
        internal void groupByListRelationReference(JoinDescription it)
        {
            Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
            Write("."); 
            Write(ToStringHelper.ToStringWithCulture( it.ReferencedRelation.Target.Name )); 
            Write("Uuid");
    
            if (it.ReferencedRelation.Target.PersistedProperties != null && it.ReferencedRelation.Target.PersistedProperties.Count() > 0)
            {
                // Every property item is preceded by ", " because the target's Uuid column was
                // written first.
                WriteLine();
                foreach (DaldaVia.Data.DataModel.PersistedProperty prop in it.ReferencedRelation.Target.PersistedProperties)
                {
                    if (prop is DaldaVia.Data.DataModel.TextProperty && ((DaldaVia.Data.DataModel.TextProperty)prop).IsLocalized && (PrimaryCulture != null))
                    {
                        var fbCulture = PrimaryCulture.FallbackCulture;
                        if (fbCulture != null)
                        {
                            Write(", COALESCE("); 
                            Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                            Write("."); 
                            ColumnName(prop.StorageColumn); 
                            Write("_"); 
                            Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                            while (fbCulture != null)
                            {
                                Write(","); 
                                Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                                Write("."); 
                                ColumnName(prop.StorageColumn); 
                                Write("_"); 
                                Write(ToStringHelper.ToStringWithCulture(fbCulture.DatabaseName));
                                fbCulture = fbCulture.FallbackCulture;
                            }
                            Write(")");
                        }
                        else
                        {
                            Write(", "); 
                            Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                            Write("."); 
                            ColumnName(prop.StorageColumn); 
                            Write("_"); 
                            Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                        }  
                    }
                    else
                    {
                        Write(", "); 
                        Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                        Write("."); 
                        ColumnName(prop.StorageColumn); 
                        Write(" ");
                    }
                }
            }
            if (it.RelationSubReferences != null && it.RelationSubReferences.Count() > 0)
            {
                Write("\t,");
                foreach (JoinDescription childIt in it.RelationSubReferences)
                {
                    Write(" "); 
                    // Nested references recurse and write their own Uuid first, so the comma
                    // written before the loop separates them from this target's items.
                    groupByListRelationReference(childIt); 
                    Write(" ");
                    if (childIt != it.RelationSubReferences.Last())
                    {
                        Write(", ");
                    }  
                }
            }
            // Uses the same relation filter as the select list, so GROUP BY covers every relation
            // key column that the projection selected for this target.
            var childRelations = it.ReferencedRelation.Target.Relations.Where(r => r.PersistBehavior == DaldaVia.Data.DataModel.PersistBehavior.Full && r.Target.PersistBehavior == DaldaVia.Data.DataModel.PersistBehavior.Full)
                                                                    .Where(x => it.RelationSubReferences.All(y => x.ElementGuid != y.ReferencedRelation.ElementGuid)).ToArray();
            if (childRelations.Count() > 0)
            {
                Write(",");
                foreach (DaldaVia.Data.DataModel.Relation childIt in childRelations)
                {
                    Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                    Write("."); 
                    RelationName(childIt); 
                    Write(" "); 
                    if (childIt != childRelations.Last())
                    {
                        Write(", ");
                    }
                }       
            }
        }

        /// <summary>
        /// Writes one LEFT JOIN for a relation and then, by recursion, the joins of its
        /// sub-references. Children come after their parent, so the parent alias a child's ON
        /// clause uses is already defined. The form of the ON clause depends on whether the join
        /// follows a back-reference, a relation from a target to itself, or a plain forward
        /// relation.
        /// </summary>
        internal void Relation(string schema, JoinDescription it)
        {
            WriteLine(); 
            Write("LEFT "); 
            // A join type from the description is inserted only for back-references. For example,
            // JoinType OUTER gives LEFT OUTER JOIN. Forward joins are always a plain LEFT JOIN.
            if (it.RepresentsBackreference) {
                if (it.JoinType != null) {
                    Write(ToStringHelper.ToStringWithCulture( it.JoinType )); 
                    Write(" "); 
                }
            }
            Write("JOIN"); 
            if (it.RepresentsBackreference) {
                var expr = it;
                Write("\t"); 
                SchemaTemplate(schema);  TableName(expr.ReferencedRelation.Target); 
                Write(" "); 
                Write(ToStringHelper.ToStringWithCulture( expr.AliasOfTarget )); 
                Write("\r\n"); 
                Write("\t\tON ");
                // With a reversed relation, the target's column for that relation must equal the
                // parent's Uuid column. The trailing AND chains the join's own condition. Without
                // a reversed relation, the ON clause is only the JoinCondition expression.
                if (expr.ReversedRelation != null) 
                {
                    Write(ToStringHelper.ToStringWithCulture( it.AliasOfTarget )); 
                    Write("."); 
                    RelationName(expr.ReversedRelation); 
                    Write(" = "); 
                    Write(ToStringHelper.ToStringWithCulture( expr.AliasOfParent )); 
                    Write("."); 
                    TableName(expr.ReferencedRelation.Parent); 
                    Write("Uuid AND ");
                }      
                Write(" "); 
                callViaTypeName(expr.JoinCondition);
    
                if (expr.RelationSubReferences != null && expr.RelationSubReferences.Count() > 0) {
                    foreach (JoinDescription child in expr.RelationSubReferences) {
                        Relation(schema, child);
                    }
                    WriteLine();
                }
            } else {
                var expr = it;
                WriteLine();
                // A relation from an entity to itself joins on the target's Uuid column on both
                // sides. A normal forward relation (the else branch) matches the target's Uuid
                // against the parent's relation key column.
                if (expr.TransientRelationToSelf) {
                    SchemaTemplate(schema); 
                    TableName(expr.ReferencedRelation.Target);
                    Write(" ");
                    Write(ToStringHelper.ToStringWithCulture( expr.AliasOfTarget )); 
                    Write(" \r\n"); 
                    Write("ON ");
                    Write(ToStringHelper.ToStringWithCulture( expr.AliasOfTarget )); 
                    Write(".");  
                    Write(ToStringHelper.ToStringWithCulture( expr.ReferencedRelation.Target.Name )); 
                    Write("Uuid = "); 
                    Write(ToStringHelper.ToStringWithCulture( expr.AliasOfParent )); 
                    Write("."); 
                    Write(ToStringHelper.ToStringWithCulture( expr.ReferencedRelation.Target.Name )); 
                    Write("Uuid\r\n");
                    if (expr.RelationSubReferences != null && expr.RelationSubReferences.Count() > 0) {
                        foreach (JoinDescription child in expr.RelationSubReferences) {
                            Relation(schema, child);
                        }
                        WriteLine();
                    }
                }
                else
                {
                    SchemaTemplate(schema); 
                    TableName(expr.ReferencedRelation.Target);
                    Write(" ");
                    Write(ToStringHelper.ToStringWithCulture( expr.AliasOfTarget )); 
                    Write(" \r\n"); 
                    Write("ON ");
                    Write(ToStringHelper.ToStringWithCulture( expr.AliasOfTarget )); 
                    Write(".");  
                    Write(ToStringHelper.ToStringWithCulture( expr.ReferencedRelation.Target.Name )); 
                    Write("Uuid = "); 
                    Write(ToStringHelper.ToStringWithCulture( expr.AliasOfParent )); 
                    Write("."); 
                    RelationName(expr.ReferencedRelation);
                    if (expr.RelationSubReferences != null && expr.RelationSubReferences.Count() > 0) {
                        foreach (JoinDescription child in expr.RelationSubReferences) {
                            // In the forward case, each child join starts on a new line, because
                            // this branch ends after the relation name without a line break.
                            WriteLine();
                            Relation(schema, child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the dispatch key for a node. With no conversion the key is the node's TypeName. A
        /// string cast wraps the normal output in CAST(… as NVARCHAR(4000)). Any other conversion
        /// puts the target type's Name in front of TypeName; for example, DateTime before MINUS
        /// gives DateTimeMINUS. A combined key with no writer makes dispatchByTypeName throw.
        /// </summary>
        internal void callViaTypeName(DaldaViaCommonTree it)
        {
            if (it.NeedsConversion) {
                var expr = it;
                if (expr.IsStringCast)
                {
                    Write("CAST("); 
                    dispatchByTypeName(expr.TypeName, expr); 
                    Write(" as NVARCHAR(4000))");
                }
                else
                {
                    dispatchByTypeName(expr.ConversionTargetType.Name + expr.TypeName, expr);
                }
            } else {
                var expr = it;
                dispatchByTypeName(expr.TypeName, expr);
            }
        }

        /// <summary>
        /// Matches the key by exact, case-sensitive comparison and casts the node to the type its
        /// writer expects. A node of the wrong type for its key throws InvalidCastException, and a
        /// key not in this chain throws ArgumentException naming the key.
        /// </summary>
        internal void dispatchByTypeName(string typename, DaldaViaCommonTree it)
        {        
            if (typename == "LOGICALOPERATOR") LOGICALOPERATOR((AstLogicalOperator)it);
            else if (typename == "AND") AND((AstLogicalOperator)it);
            else if (typename == "OR") OR((AstLogicalOperator)it);
            else if (typename == "MEMBERACCESS") MEMBERACCESS((AstMemberAccess)it);
            else if (typename == "ENVIRONMENTACCESS") ENVIRONMENTACCESS((AstEnvironmentAccess)it);
            else if (typename == "PARAMETERACCESS") PARAMETERACCESS(it);
            else if (typename == "LITERALSTRING") LITERALSTRING(it);
            else if (typename == "LITERALGUID") LITERALGUID(it);
            else if (typename == "STRINGLITERAL") STRINGLITERAL(it);
            else if (typename == "FUNCTION") FUNCTION((AstFunction)it);
            else if (typename == "MATH") MATH(it);
            else if (typename == "LITERALNUMERIC") LITERALNUMERIC(it);
            else if (typename == "NUMERICLITERAL") NUMERICLITERAL(it);
            else if (typename == "SIGNEDNUMERICLITERAL") SIGNEDNUMERICLITERAL(it);
            else if (typename == "BRACKETLEFT") BRACKETLEFT(it);
            else if (typename == "BRACKETRIGHT") BRACKETRIGHT(it);
            else if (typename == "PLUS") PLUS(it);
            else if (typename == "MINUS") MINUS(it);
            else if (typename == "DateTimeMINUS") DateTimeMINUS(it);
            else if (typename == "MULT") MULT(it);
            else if (typename == "DIV") DIV(it);
            else if (typename == "MOD") MOD(it);
            else if (typename == "EQUAL") EQUAL(it);
            else if (typename == "DIFFERENT") DIFFERENT(it);
            else if (typename == "LESSTHAN") LESSTHAN(it);
            else if (typename == "GREATERTHAN") GREATERTHAN(it);
            else if (typename == "LTEQ") LTEQ(it);
            else if (typename == "GTEQ") GTEQ(it);
            else if (typename == "IN") IN((AstInOperator)it);
            else if (typename == "NOTIN") NOTIN((AstInOperator)it);
            else if (typename == "LITERALDATETIME") LITERALDATETIME(it);
            else if (typename == "LITERALDATE") LITERALDATE(it);
            else if (typename == "LITERALTIME") LITERALTIME(it);
            else if (typename == "LITERALBOOLEAN") LITERALBOOLEAN(it);
            else if (typename == "NullableEQUAL") NullableEQUAL(it);
            else if (typename == "NullableDIFFERENT") NullableDIFFERENT(it);
            else if (typename == "LITERALNULL") LITERALNULL(it);
            else if (typename == "AGGREGATIONFUNCTION") AGGREGATIONFUNCTION((AstAggregateFunction)it);
            else if (typename == "STMT") STMT((AstStatement)it);
            else if (typename == "HASCHANGED") HASCHANGED((AstHasChangedFunction)it);
            else if (typename == "LIKE") LIKE(it);
            else if (typename == "NOTLIKE") NOTLIKE(it);
            else throw new ArgumentException("unknown type name " + typename);
        }

        /// <summary>
        /// Function calls are rendered by a separate FunctionTemplates object with the same dialect
        /// and PrimaryCulture. The function name is the string form of the node's first child, and
        /// the text that template produces is appended here.
        /// </summary>
        internal void callTemplateViaFunctionName(AstFunction it)
        {
            var template = new FunctionTemplates(Dialect);
            template.PrimaryCulture = PrimaryCulture;
            var name = it.Children.First().ToString();
            template.DispatchFunction(name, it);
            Write(template.TransformText());
        }
        
        /// <summary>
        /// Writes the operator's own Text between its two sides, each in parentheses, and the whole
        /// in outer parentheses, so nesting cannot change precedence.
        /// </summary>
        internal void LOGICALOPERATOR(AstLogicalOperator it)
        {
            Write("( ( "); 
            callViaTypeName(it.Left); 
            Write(" ) "); 
            Write(ToStringHelper.ToStringWithCulture( it.Text )); 
            Write(" ( "); 
            callViaTypeName(it.Right); 
            Write(" ) )");
        }

        /// <summary>
        /// The first child is the left operand and the last child is the right one. Both sides are
        /// parenthesized and the result is wrapped again.
        /// </summary>
        internal void AND(AstLogicalOperator it)
        {
            Write("( ( "); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree); 
            Write(" ) AND ( "); 
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree); 
            Write(" ) )");
        }

        internal void OR(AstLogicalOperator it)
        {
            Write("( ( "); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree); 
            Write(" ) OR ( "); 
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree); 
            Write(" ) )");
        }

        /// <summary>
        /// Renders a member reference in one of three ways. A calculated property expands its
        /// expression tree. A relation member becomes a key column, and which column depends on the
        /// enclosing relational operator. A scalar member becomes alias.member, or a COALESCE over
        /// culture columns when localized.
        /// </summary>
        internal void MEMBERACCESS(AstMemberAccess it)
        {
            var setToNullOpr = it.Parent as AstRelationalOperator;
            if (it.CalculatedProperty) {
                var expr = it.CalculatedPropertyTree;
                callViaTypeName(expr);
            } else if (it.MemberIsRelation) {
                if (setToNullOpr != null) {
                    // For a null check on a relation, the column is chosen by how the relation was
                    // reached. Along a path it is the source alias column, or the target alias
                    // column for a back-reference. For a direct back-reference it is the target's
                    // reversed relation column, so the test is made on the joined row's column.
                    if (setToNullOpr.IsNullCheck) {
                        if (it.HasRelationReferencePath) {
                            if (!it.RelationReference.RepresentsBackreference) {
                                Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                                Write(".Relation_"); 
                                Write(ToStringHelper.ToStringWithCulture( it.Member ));
                            } else {
                                Write(ToStringHelper.ToStringWithCulture( it.RelationReference.AliasOfTarget )); 
                                Write(".Relation_"); 
                                Write(ToStringHelper.ToStringWithCulture( it.Member ));
                            }
                        } else if (it.RepresentsBackreference) {
                            var expr = it.RelationReference;
                            Write(ToStringHelper.ToStringWithCulture( it.RelationReference.AliasOfTarget )); 
                            Write("."); 
                            RelationName(expr.ReversedRelation);
                        } else { 
                            Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                            Write(".Relation_"); 
                            Write(ToStringHelper.ToStringWithCulture( it.Member ));
                        }
                    }
                    // A not-null check picks the column by the same rules as the null check above.
                    if (setToNullOpr.IsNotNullCheck) {
                        if (it.HasRelationReferencePath) {
                            if (!it.RelationReference.RepresentsBackreference) {
                                Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                                Write(".Relation_"); 
                                Write(ToStringHelper.ToStringWithCulture( it.Member ));
                            } else {
                                Write(ToStringHelper.ToStringWithCulture( it.RelationReference.AliasOfTarget )); 
                                Write(".Relation_"); 
                                Write(ToStringHelper.ToStringWithCulture( it.Member ));
                            }
                        } else if (it.RepresentsBackreference) {
                            Write(ToStringHelper.ToStringWithCulture( it.RelationReference.AliasOfTarget )); 
                            Write("."); 
                            RelationName(it.RelationReference.ReversedRelation);
                        } else { 
                            Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                            Write(".Relation_"); 
                            Write(ToStringHelper.ToStringWithCulture( it.Member ));
                        }
                    }
                    // Any other comparison on a relation member compares the source row's own
                    // Relation_ column.
                    if (!setToNullOpr.IsNullCheck && !setToNullOpr.IsNotNullCheck) {
                        Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                        Write(".Relation_"); 
                        Write(ToStringHelper.ToStringWithCulture( it.Member ));
                    }
                } else {
                    Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                    Write(".Relation_"); 
                    Write(ToStringHelper.ToStringWithCulture( it.Member ));
                }
            } else {        
                // Localized scalar members follow the same culture column naming and COALESCE
                // fallback order as the select list, using the member name instead of the storage
                // column.
                if (it.IsLocalized && (PrimaryCulture != null))
                {
                    var fbCulture = PrimaryCulture.FallbackCulture;
                    if (fbCulture != null)
                    {
                        Write("COALESCE("); 
                        Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                        Write("."); 
                        Write(ToStringHelper.ToStringWithCulture( it.Member )); 
                        Write("_"); 
                        Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                        while (fbCulture != null)
                        {
                            Write(","); 
                            Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                            Write("."); 
                            Write(ToStringHelper.ToStringWithCulture( it.Member )); 
                            Write("_"); 
                            Write(ToStringHelper.ToStringWithCulture(fbCulture.DatabaseName));
                            fbCulture = fbCulture.FallbackCulture;
                        }
                        Write(")");
                    }
                    else
                    {
                        Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                        Write("."); 
                        Write(ToStringHelper.ToStringWithCulture( it.Member )); 
                        Write("_"); 
                        Write(ToStringHelper.ToStringWithCulture( PrimaryCulture.DatabaseName ));
                    }  
                }
                else
                {
                    Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
                    Write("."); 
                    Write(ToStringHelper.ToStringWithCulture( it.Member ));
                }
            }
        }

        /// <summary>
        /// The value behind an environment access is rendered as an expression and kept in
        /// parentheses.
        /// </summary>
        internal void ENVIRONMENTACCESS(AstEnvironmentAccess it)
        {   
            Write("("); 
            callViaTypeName(it.Value); 
            Write(")");
        }

        /// <summary>
        /// Writes a parameter reference as "@" plus the name FindParameterName resolves.
        /// </summary>
        internal void PARAMETERACCESS(DaldaViaCommonTree it) 
        {
            Write("@"); 
            Write(ToStringHelper.ToStringWithCulture( FindParameterName((AstParameter)it) ));
        }

        internal void LITERALSTRING(DaldaViaCommonTree it)
        {    
            // The N prefix makes this a Unicode string literal. The node's string form goes
            // between the quotes as it is.
            Write("N'"); 
            Write(ToStringHelper.ToStringWithCulture( it )); 
            Write("'");
        }

        internal void LITERALGUID(DaldaViaCommonTree it)
        {    
            // GUID literals are not written into the SQL text. Each call registers a context
            // parameter with another alias and casts @alias to uniqueidentifier.
            Write("CAST(@"); 
            Write(ToStringHelper.ToStringWithCulture( AddLiteralAsParameter((AstLiteral)it)));
            Write(" as uniqueidentifier)");
        }

        internal void STRINGLITERAL(DaldaViaCommonTree it) 
        {    
            Write("N'"); 
            Write(ToStringHelper.ToStringWithCulture( it )); 
            Write("'");
        }

        internal void FUNCTION(AstFunction it)
        {
            // A function with an alternate representation is rendered as that expression tree
            // instead of through the function template.
            if (it.HasAlternateRepresentation) {
                callViaTypeName(it.AlternateRepresentation);
            } else {
                callTemplateViaFunctionName(it);
            }
        }

        internal void MATH(DaldaViaCommonTree it)
        {
            // Children are written in order with no separators, inside a single pair of
            // parentheses. Brackets, operands and operators each render their own text.
            var expression = it.Children;
            Write("("); 
            foreach (DaldaViaCommonTree child in expression.Cast<DaldaViaCommonTree>())
            {
                callViaTypeName(child);
            }
            Write(")");
        }

        internal void LITERALNUMERIC(DaldaViaCommonTree it) 
        {
            // Numeric, bracket and null tokens are written as the node's string form with no
            // conversion.
            Write(ToStringHelper.ToStringWithCulture( it ));
        }

        internal void NUMERICLITERAL(DaldaViaCommonTree it) 
        {
            Write(ToStringHelper.ToStringWithCulture( it ));
        }

        internal void SIGNEDNUMERICLITERAL(DaldaViaCommonTree it) 
        {
            Write(ToStringHelper.ToStringWithCulture( it ));
        }

        internal void BRACKETLEFT(DaldaViaCommonTree it) 
        {
            Write(ToStringHelper.ToStringWithCulture( it ));
        } 

        internal void BRACKETRIGHT(DaldaViaCommonTree it) 
        {
            Write(ToStringHelper.ToStringWithCulture( it ));
        }

        /// <summary>
        /// The binary writers below share one pattern: the first child, the operator, then the last
        /// child, all inside one pair of parentheses.
        /// </summary>
        internal void PLUS(DaldaViaCommonTree it)
        {  
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree); 
            Write(" + "); 
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void MINUS(DaldaViaCommonTree it)
        {   
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" - ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        /// <summary>
        /// Subtracting two dates gives a day count. DATEDIFF in seconds runs from the right operand
        /// to the left one, and the result is converted to float and divided by 60, 60 and 24. For
        /// example, a left value 36 hours after the right gives 129600 seconds, which is 1.5.
        /// </summary>
        internal void DateTimeMINUS(DaldaViaCommonTree it)
        {
            Write("(CAST(DATEDIFF(SS, "); 
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree); 
            Write(", "); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree); 
            Write(") AS FLOAT)/60/60/24)");
        }

        internal void MULT(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" * ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void DIV(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" / ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void MOD(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" % ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree); 
            Write(")");
        }

        /// <summary>
        /// Comparisons use SQL's three-valued logic, so a NULL on either side is never equal. The
        /// Nullable writers further down handle NULL.
        /// </summary>
        internal void EQUAL(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" = ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void DIFFERENT(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" <> ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void LESSTHAN(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" < ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void GREATERTHAN(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" > ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void LTEQ(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" <= ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void GTEQ(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" >= ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        /// <summary>
        /// The right side of IN is either a table parameter or a literal list. For a table
        /// parameter, a subselect reads ElementUuid when it holds GUIDs and Element otherwise. A
        /// literal list is written comma-separated inside parentheses.
        /// </summary>
        internal void IN(AstInOperator it)
        {
            Write("("); 
            callViaTypeName(it.Left); 
            Write(" IN "); 
            if (it.IsRightOperandParameter)
            {
                if (it.IsRightOperandGuidList)
                {
                    Write("\t( select ElementUuid from "); 
                    callViaTypeName(it.RightParameter); 
                    Write(" )");
                }
                else
                {            
                    Write("\t( select Element from "); 
                    callViaTypeName(it.RightParameter); 
                    Write(" )");
                }
            }
            else
            {
                Write("\t( ");
                foreach (var child in it.RightOperandList)
                {
                    callViaTypeName(child);
                    if (child != it.RightOperandList.Last())
                    {
                        Write(", ");
                    }
                }
                Write(" )");
            }
            Write(" )");
        }

        /// <summary>
        /// Mirrors IN, with NOT IN. The right side comes from the same table parameter columns or
        /// the same literal list.
        /// </summary>
        internal void NOTIN(AstInOperator it)
        {
            Write("("); 
            callViaTypeName(it.Left); 
            Write(" NOT IN "); 
            if (it.IsRightOperandParameter)
            {
                if (it.IsRightOperandGuidList)
                {
                    Write("\t( select ElementUuid from "); 
                    callViaTypeName(it.RightParameter); 
                    Write(" )");
                }
                else
                {
                    Write("\t( select Element from "); 
                    callViaTypeName(it.RightParameter); 
                    Write(" )");
                }
            }
            else
            {
                Write("\t( ");
                foreach (var child in it.RightOperandList)
                {
                    callViaTypeName(child);
                    if (child != it.RightOperandList.Last())
                    {
                        Write(", ");
                    }
                }
                Write(" )");
            }
            Write(" )");
        }

        internal void LITERALDATETIME(DaldaViaCommonTree it)
        {
            // Style 120 reads the text as yyyy-mm-dd hh:mi:ss.
            Write("CONVERT(datetime,'"); 
            Write(ToStringHelper.ToStringWithCulture( it )); 
            Write("',120)");
        }

        internal void LITERALDATE(DaldaViaCommonTree it)
        {
            // Dates are converted to datetime with the same style as date-times, so a date-only
            // text becomes that day at midnight.
            Write("CONVERT(datetime,'"); 
            Write(ToStringHelper.ToStringWithCulture( it )); 
            Write("',120)");
        }

        internal void LITERALTIME(DaldaViaCommonTree it)
        {
            // Style 108 reads the text as hh:mi:ss.
            Write("CONVERT(time,'"); 
            Write(ToStringHelper.ToStringWithCulture( it )); 
            Write("',108)");
        }

        internal void LITERALBOOLEAN(DaldaViaCommonTree it)
        {
            // The boolean's text is converted to bit. Leading and trailing spaces keep it apart
            // from the tokens around it.
            Write(" CONVERT(bit, '"); 
            Write(ToStringHelper.ToStringWithCulture( it )); 
            Write("') ");
        }

        /// <summary>
        /// Equality against a nullable value is written with IS, which SQL only accepts with NULL
        /// on the right; for example, (t0.Col IS NULL).
        /// </summary>
        internal void NullableEQUAL(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" IS ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void NullableDIFFERENT(DaldaViaCommonTree it)
        {
            Write("("); 
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" IS NOT ");
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
            Write(")");
        }

        internal void LITERALNULL(DaldaViaCommonTree it)
        {
            Write(ToStringHelper.ToStringWithCulture( it ));
        }

        /// <summary>
        /// Each aggregate is written in parentheses around its expression. Count ignores the
        /// expression and writes Count(*), while CountDistinct counts the distinct values of the
        /// expression. An aggregate type with no case here writes nothing.
        /// </summary>
        internal void AGGREGATIONFUNCTION(AstAggregateFunction it)
        {
            var expr = it.Expression;
            switch (it.AggregateFunctionType)
            {
                case AggregateFunction.Sum:
                    Write("(Sum("); 
                    callViaTypeName(expr); 
                    Write("))");
                    break;
                case AggregateFunction.Min:
                    Write("(Min("); 
                    callViaTypeName(expr); 
                    Write("))");
                    break;
                case AggregateFunction.Max:
                    Write("(Max("); 
                    callViaTypeName(expr); 
                    Write("))");
                    break;
                case AggregateFunction.Count:
                    Write("(Count(*))");
                    break;
                case AggregateFunction.Average:
                    Write("(Avg("); 
                    callViaTypeName(expr); 
                    Write("))");
                    break;
                case AggregateFunction.CountDistinct:
                    Write("count(distinct ("); 
                    callViaTypeName(expr); 
                    Write("))");
                    break;
                default:
                    break;
            }           
        }

        internal void STMT(AstStatement it)
        {
            // A scalar subquery reference points into the joined subquery: its join alias, then
            // the bracketed column alias query-alias_identifier of the last projected property, as
            // selectStatement named it.
            Write(ToStringHelper.ToStringWithCulture( it.SubqueryReference.Alias )); 
            Write("."); 
            var firstMember = it.SelectClause.SelectListProperties.Last();
            Write("["); 
            Write(ToStringHelper.ToStringWithCulture( it.FromClause.AliasForQuery )); 
            Write("_"); 
            Write(ToStringHelper.ToStringWithCulture( firstMember.Identifier )); 
            Write("] ");
        }

        internal void HASCHANGED(AstHasChangedFunction it)
        {
            // A row has changed when its LastUpdateVersion lies between the last sent anchor and
            // the current version, both ends inclusive, and it was last changed by a source other
            // than the given replica. The "is null" test is needed because != against NULL is
            // never true, so rows with no sync source would otherwise be dropped.
            Write("((("); 
            Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
            Write(".LastUpdateVersion >= "); 
            callViaTypeName(it.LastSentAnchor); 
            Write(" AND "); 
            Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
            Write(".LastUpdateVersion <= "); 
            callViaTypeName(it.CurrentVersion); 
            Write(")) AND ("); 
            Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
            Write(".CurrentSyncSource != "); 
            callViaTypeName(it.ReplicaId); 
            Write(" OR "); 
            Write(ToStringHelper.ToStringWithCulture( it.AliasOfSource )); 
            Write(".CurrentSyncSource is null))");
        }

        internal void LIKE(DaldaViaCommonTree it)
        {
            // Unlike the comparison writers, LIKE is written without surrounding parentheses. The
            // enclosing clause's parentheses group it, for example the WHERE ( … ) wrapper.
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" Like "); 
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
        }

        internal void NOTLIKE(DaldaViaCommonTree it)
        {
            // Same as LIKE, with Not Like and again without parentheses of its own.
            callViaTypeName(it.Children.First() as DaldaViaCommonTree);
            Write(" Not Like "); 
            callViaTypeName(it.Children.Last() as DaldaViaCommonTree);
        }
        
        #line default
        #line hidden
    }
    
    #line 1456 "DaldaVia.Data/Database/StringTemplates/SelectTemplate.tt"

    #line default
    #line hidden
}
