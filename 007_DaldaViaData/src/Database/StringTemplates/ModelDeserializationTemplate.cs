/*
 * Builds the SQL SELECT statements that read a stored data model back out of its system tables,
 * covering entities, properties, permissions, named sets, validation rules, interfaces, actions,
 * triggers, views, cultures and relations. Each command method emits one statement through Write
 * and prefixes every table name with the output of SchemaTemplate for the given schema.
 * TransformText then returns the text held in GenerationEnvironment, so a caller invokes a command
 * method first and reads the result afterwards. Boolean parameters add or leave out optional
 * columns, and the Dialect passed to the constructor decides whether the property query gets an
 * XML namespace preamble. Every statement has an ORDER BY on name columns, and several reduce
 * ownership values to single-letter codes.
 */
namespace DaldaVia.Data.Database.StringTemplates
{
    using System;
    using System.Text;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserialize.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    public class ModelDeserializationTemplate : SqlTransformBase
    {

#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            // Returns whatever text GenerationEnvironment holds at the moment of the call; nothing
            // in this class resets that buffer, so text from several command calls on one instance
            // is not separated here.
            return this.GenerationEnvironment.ToString();
        }

        /// <summary>
        /// The dialect is handed to the base and read later through Dialect by
        /// ModelPropertyDeserializationCommand to decide whether the SQL Server preamble is
        /// written.
        /// </summary>
        public ModelDeserializationTemplate(SqlDialect dialect) : base(dialect)
        {
        }
        
        /// <summary>
        /// Lets the caller supply the StringBuilder that TransformText reads, so the statement can
        /// be written into a buffer the caller already owns.
        /// </summary>
        public ModelDeserializationTemplate(StringBuilder generationEnvironment, SqlDialect dialect) : base(generationEnvironment, dialect)
        {
        }
        
        #line 9 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"

/// <summary>
/// Writes the entity query, which returns one row per SYS_Entity row paired with the local model
/// version and ordered by entity name; hasGenericRelations decides whether
/// SYS_IsGenericRelationEntity is selected.
/// </summary>
public void ModelEntityDeserializationCommand(string schema, bool hasGenericRelations)
{

#line default
#line hidden

#line 11 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
            // Ownership is reduced to one letter: 'System' gives 's', 'ApplicationSpecific' gives
            // 'a', 'User' gives 'u', and any other stored value, including NULL, gives NULL. The
            // text ends with a comma and no line break, so the next column follows on the same
            // line, separated only by tabs.
            this.Write("SELECT\td.SYS_EntityUuid,\r\n\t\td.SYS_EntityName, \r\n\t\td.SYS_EntityTypeName, \r\n\t\td.SYS_Enti" +
                    "tyInvariantFriendlyName,\r\n\t\td.CreationVersion, \r\n\t\td.LastUpdateVersion,\r\n\t\td.Cur" +
                    "rentSyncSource,\r\n\t\td.SYS_SyncContent,\r\n\t\td.SYS_PersistBehavior as SYS_EntityPers" +
                    "istBehavior,\r\n\t\td.SYS_ReadOnlyExpression,\r\n\t\tcase d.SYS_Ownership\r\n\t\t\twhen \'System\' " +
                    "then \'s\'\r\n\t\t\twhen \'ApplicationSpecific\' then \'a\'\r\n\t\t\twhen \'User\' then \'u\'\r\n\t\tend " +
                    "as SYS_EntityOwnership,\r\n\t\td.SYS_DefaultFormName, \r\n\t\td.SYS_DefaultListName,\r\n" +
                    "\t\td.SYS_DefaultRelationListName,\r\n\t\td.SYS_AuditMode,");

#line default
#line hidden

#line 31 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
            // When false the column is never named in the statement, so the query does not
            // reference SYS_IsGenericRelationEntity at all.
            if (hasGenericRelations)

#line default
#line hidden
            {
                // Ends with a comma because mv.SYS_LocalModelVersion always follows as the last
                // column.
                this.Write("\t\td.SYS_IsGenericRelationEntity,");
            }
            // mv.SYS_LocalModelVersion is the only entity column without a trailing comma, so it
            // must stay last in the select list or the FROM clause would follow a dangling comma.
            this.Write("\t\tmv.SYS_LocalModelVersion\r\n FROM\t");

#line 32 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
               // The table name is written straight after this output with no separator, so
               // whatever SchemaTemplate writes has to end with its own separator for the table
               // name to come out qualified.
               SchemaTemplate(schema);

#line default
#line hidden
            // CROSS JOIN pairs every entity with every SYS_LocalModelVersion row: with one version
            // row each entity appears once, with two rows each entity appears twice, and with an
            // empty version table the query returns no entities.
            this.Write("SYS_Entity d\r\n\t\tCROSS JOIN ");

#line 33 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                       SchemaTemplate(schema);

#line default
#line hidden
            // Unlike every other command in this class, this statement ends without a semicolon.
            this.Write("SYS_LocalModelVersion mv\r\n ORDER BY \r\n\t\td.SYS_EntityName");

#line 34 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
            
}
/// <summary>
/// Writes the property query, which returns every SYS_Property row with its type name shortened to
/// a code (a stored TextProperty type becomes 'tp', a CalculatedProperty becomes 'cp') and its
/// owning entity key under the alias SYS_EntityUuid, the same column name the entity query returns
/// for matching.
/// </summary>
public void ModelPropertyDeserializationCommand(string schema)
{

#line default
#line hidden

#line 37 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
     		// Only the SqlServer dialect gets the XMLNAMESPACES clause; for any other dialect the
     		// statement begins directly with SELECT.
     		if (Dialect == SqlDialect.SqlServer)
		{

#line default
#line hidden
            // Declares the namespace prefixes TCN and i for the statement that follows; a WITH
            // clause has to open the statement, which is why it is written before SELECT.
            this.Write("WITH XMLNAMESPACES (N\'http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataMod" +
                    "el\' as TCN, N\'http://www.w3.org/2001/XMLSchema-instance\' as i)\r\n");

#line 39 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
		}

#line default
#line hidden
            // SUBSTRING from position 25 strips the namespace prefix "DaldaVia.Data.DataModel." from
            // the stored type name; a type name whose prefix differs in length will match no branch
            // and map to NULL.
            this.Write("SELECT p.SYS_PropertyUuid,\r\n\t\tp.SYS_PropertyName,\r\n\t\tcase SUBSTRING([SYS_PropertyTy" +
                    "peName], 25, 10000)\r\n\t\t\twhen \'TextProperty\' then \'tp\'\r\n\t\t\twhen \'NumericProperty\' " +
                    "then \'np\'\r\n\t\t\twhen \'GuidProperty\' then \'gp\'\r\n\t\t\twhen \'BooleanProperty\' then \'bp\'" +
                    "\r\n\t\t\twhen \'DateProperty\' then \'dp\'\r\n\t\t\twhen \'DateTimeProperty\' then \'dtp\'\r\n\t\t" +
                    "\twhen \'CalculatedProperty\' then \'cp\'\r\n\t\t\twhen \'FileProperty\' then \'fp\'\r\n\t\t\twhe" +
                    "n \'EntityObjectCollectionProperty\' then \'eoc\'\r\n\t\t\twhen \'BinaryProperty\' then \'binp\'" +
                    "\r\n\t\tend as SYS_PropertyTypeName,\r\n\t\tp.SYS_PropertyLengthPrecision,\r\n\t\tp.SYS_Prope" +
                    "rtyMetadata,\r\n\t\tp.SYS_PropertyInvariantFriendlyName,\r\n\t\tp.SYS_IsDefaultDisplayPro" +
                    "perty,\r\n\t\tp.SYS_IsNullable, \r\n\t\tp.SYS_DefaultValueExpression,\r\n\t\tp.SYS_Evaluate" +
                    "DefaultValueExpression,\r\n\t\tp.SYS_DefaultAggregateFunction,\r\n\t\tp.Relation_SYS_Entit" +
                    "y as SYS_EntityUuid,\r\n\t\tp.SYS_PersistBehavior as SYS_PropertyPersistBehavior,\r\n\t\tp." +
                    "CreationVersion as PropertyCreationVersion,\r\n\t\tp.LastUpdateVersion as PropertyLastUp" +
                    "dateVersion,\r\n\t\tp.CurrentSyncSource as PropertyCurrentSyncSource,\r\n\t\tcase p.SYS_Owne" +
                    "rship\r\n\t\t\twhen \'System\' then \'s\'\r\n\t\t\twhen \'ApplicationSpecific\' then \'a\'\r\n\t\t\twhen " +
                    "\'User\' then \'u\'\r\n\t\tend as SYS_PropertyOwnership\r\n FROM\t");

#line 96 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       // Only SYS_Property is read; the entity link comes from p.Relation_SYS_Entity without a
       // join, so a property whose entity row is missing is still returned.
       SchemaTemplate(schema);

#line default
#line hidden
            // Calculated properties sort after all others, and names order each group: a
            // TextProperty 'Zip' and a CalculatedProperty 'Age' come out as Zip, then Age. The
            // test compares the full stored type name, not the shortened code selected above.
            this.Write("SYS_Property p\r\n ORDER BY \r\n\t\tcase when p.SYS_PropertyTypeName = \'DaldaVia.Data.Data" +
                    "Model.CalculatedProperty\' then 1 else 0 end,\r\n\t\tp.SYS_PropertyName;");

#line 103 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}

 
/// <summary>
/// Writes the permission query, which returns every SYS_Permission row ordered by name, with
/// ownership mapped to s, a or u and the five Relation_ key columns returned as stored for the
/// reader to resolve.
/// </summary>
public void ModelPermissionsDeserializationCommand(string schema)
{

#line default
#line hidden
            // The mapped ownership keeps the plain column name SYS_Ownership even though its
            // values are replaced by the letter codes.
            this.Write("SELECT\tp.SYS_PermissionUuid,\r\n\t\tp.SYS_PermissionName,\r\n\t\tp.SYS_PermissionInvariantFr" +
                    "iendlyName,\r\n\t\tp.SYS_PermissionTypeName,\r\n\t\tp.SYS_Condition, \r\n\t\tp.SYS_AccessType" +
                    ",\r\n\t\tp.Relation_SYS_Entity,\r\n\t\tp.Relation_SYS_Property,\r\n\t\tp.Relation_SYS_Relation" +
                    ",\r\n\t\tp.Relation_SYS_ModelAction,\r\n\t\tp.Relation_SYS_EntityView,\r\n\t\tcase p.SYS_Owner" +
                    "ship\r\n\t\t\twhen \'System\' then \'s\'\r\n\t\t\twhen \'ApplicationSpecific\' then \'a\'\r\n\t\t\twhen " +
                    "\'User\' then \'u\'\r\n\t\tend as SYS_Ownership,\r\n\t\tp.SYS_Message,\r\n\t\tp.SYS_IsDisabled,\r" +
                    "\n\t\tp.CreationVersion, \r\n\t\tp.LastUpdateVersion,\r\n\t\tp.CurrentSyncSource\r\n FROM\t");

#line 116 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // Permissions with equal names have no further sort key, so their relative order is
            // left to the database.
            this.Write("SYS_Permission p\r\n ORDER BY \r\n\t\tp.SYS_PermissionName;");

#line 124 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}
 


/// <summary>
/// Writes the named-set query; unlike the entity and permission queries, SYS_Ownership comes back
/// as stored, without the single-letter mapping.
/// </summary>
public void NamedSetDefinitionDeserializationCommand(string schema)
{

#line default
#line hidden
            this.Write("SELECT\tn.SYS_NamedSetDefinitionUuid,\r\n\t\tn.SYS_NamedSetDefinitionName,\r\n\t\tn.SYS_Named" +
                    "SetDefinitionInvariantFriendlyName,\r\n\t\tn.SYS_Query,\r\n\t\tn.SYS_EvaluationPolicy,\r\n\t" +
                    "\tn.SYS_Ownership,\r\n\t\tn.CreationVersion,\r\n\t\tn.LastUpdateVersion,\r\n\t\tn.CurrentSync" +
                    "Source\r\n FROM\t");

#line 137 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // Ordered by name alone, with no join, so every SYS_NamedSetDefinition row is
            // returned.
            this.Write("SYS_NamedSetDefinition n\r\n ORDER BY \r\n\t\tn.SYS_NamedSetDefinitionName;");

#line 145 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}

 
/// <summary>
/// Writes the validation-rule query as a flattened join: one row per rule repeating its entity's
/// columns, plus one row with NULL rule columns for every entity that has no rules.
/// </summary>
public void ModelValidationRulesDeserializationCommand(string schema)
{

#line default
#line hidden
            // Both tables carry CreationVersion, LastUpdateVersion, CurrentSyncSource and
            // SYS_Ownership, so the rule's copies are aliased with a Validation prefix or a
            // distinct ownership name to keep result column names unique; neither ownership value
            // is mapped to letters here.
            this.Write("SELECT\td.SYS_EntityUuid,\r\n\t\td.SYS_EntityName,\r\n\t\td.SYS_EntityTypeName, \r\n\t\td.SYS_Ent" +
                    "ityInvariantFriendlyName,\r\n\t\td.CreationVersion, \r\n\t\td.LastUpdateVersion,\r\n\t\td.Curren" +
                    "tSyncSource,\r\n\t\td.SYS_SyncContent,\r\n\t\td.SYS_Ownership as SYS_EntityOwnership,\r\n\t\tv." +
                    "SYS_ValidationRuleUuid,\r\n\t\tv.SYS_ValidationRuleName,\r\n\t\tv.SYS_Condition,\r\n\t\tv.SYS_Pe" +
                    "rpetrator,\r\n\t\tv.SYS_Message,\r\n\t\tv.CreationVersion as ValidationCreationVersion, \r\n" +
                    "\t\tv.LastUpdateVersion as ValidationLastUpdateVersion,\r\n\t\tv.CurrentSyncSource as Valida" +
                    "tionCurrentSyncSource,\r\n\t\tv.SYS_Ownership as SYS_ValidationRuleOwnership,\r\n\t\tv.SYS_IsD" +
                    "isabled\r\n FROM\t");

#line 163 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // LEFT JOIN keeps entities without rules; with an INNER JOIN those entities would
            // vanish from the result.
            this.Write("SYS_Entity d\r\n\t\tLEFT JOIN ");

#line 164 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                       SchemaTemplate(schema);

#line default
#line hidden
            // Sorting is by entity name alone, so the rules of one entity come back in no defined
            // order.
            this.Write("SYS_ValidationRule v ON d.SYS_EntityUuid = v.Relation_SYS_Entity\r\n ORDER BY \r\n\t\td.SY" +
                    "S_EntityName;");

#line 171 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}

 
/// <summary>
/// Writes the entity-interface query, which returns one row per interface with its entity's columns
/// repeated and both ownership values as stored.
/// </summary>
public void ModelEntityInterfacesDeserializationCommand(string schema)
{

#line default
#line hidden
            this.Write("SELECT\td.SYS_EntityUuid,\r\n\t\td.SYS_EntityName,\r\n\t\td.SYS_EntityTypeName, \r\n\t\td.SYS_Ent" +
                    "ityInvariantFriendlyName,\r\n\t\td.CreationVersion, \r\n\t\td.LastUpdateVersion,\r\n\t\td.Current" +
                    "SyncSource,\r\n\t\td.SYS_SyncContent,\r\n\t\td.SYS_Ownership as SYS_EntityOwnership,\r\n\t\ti.S" +
                    "YS_ModelEntityInterfaceUuid,\r\n\t\ti.SYS_InterfaceTypeName,\r\n\t\ti.CreationVersion as Int" +
                    "erfaceCreationVersion, \r\n\t\ti.LastUpdateVersion as InterfaceLastUpdateVersion,\r\n\t\ti.Cu" +
                    "rrentSyncSource as InterfaceCurrentSyncSource,\r\n\t\ti.SYS_Ownership as SYS_InterfaceOwners" +
                    "hip\r\n FROM\t");

#line 188 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // INNER JOIN means an entity with no SYS_ModelEntityInterface row does not appear at
            // all, in contrast to the LEFT JOIN used for validation rules.
            this.Write("SYS_Entity d\r\n\t\tINNER JOIN ");

#line 189 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                       SchemaTemplate(schema);

#line default
#line hidden
            // Ordered by entity name only; the order of interfaces within one entity is not fixed.
            this.Write("SYS_ModelEntityInterface i ON d.SYS_EntityUuid = i.Relation_SYS_Entity\r\n ORDER BY " +
                    "\r\n\t\td.SYS_EntityName;");

#line 196 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}
/// <summary>
/// Writes the model-action query; each flag adds its columns only when true, so the statement names
/// those columns only when asked to.
/// </summary>
public void ModelActionDeserializationCommand(string schema, bool hasShowInFormsListsExpression, bool hasExecuteWithoutPrompt)
{       

#line default
#line hidden
            // Each fixed fragment ends with a comma and a line break, so the optional blocks slot
            // in between the fixed columns without any change to punctuation.
            this.Write("SELECT\ta.SYS_ModelActionUuid,\r\n\t\ta.SYS_ModelActionName, \r\n\t\ta.SYS_ModelActionIn" +
                    "variantFriendlyName, \r\n\t\ta.SYS_Condition,\r\n\t\ta.SYS_Parameter,\r\n\t\ta.SYS_Binding,\r" +
                    "\n\t\ta.SYS_RunsOnUIThread,\r\n");

#line 202 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
          // One flag governs both SYS_ShowInFormsExpression and SYS_ShowInListsExpression; they
          // are added or left out together.
          if (hasShowInFormsListsExpression) { 

#line default
#line hidden
            this.Write("\t\ta.SYS_ShowInFormsExpression,\r\n\t\ta.SYS_ShowInListsExpression,\r\n");

#line 204 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
		  }

#line default
#line hidden

#line 204 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
          // Independent of the previous flag; with both true the order is the two show
          // expressions, then SYS_ExecuteWithoutPrompt.
          if (hasExecuteWithoutPrompt) { 

#line default
#line hidden
            this.Write("\t\ta.SYS_ExecuteWithoutPrompt,\r\n");

#line 206 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
		  }

#line default
#line hidden
            // The ownership column closes the select list without a comma, so any column added
            // after it needs a comma before it.
            this.Write("\t\ta.CreationVersion, \r\n\t\ta.LastUpdateVersion,\r\n\t\ta.CurrentSyncSource,\r\n\t\ta.SYS_O" +
                    "wnership as SYS_ModelActionOwnership\r\n FROM\t");

#line 209 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // Actions with equal names have no further sort key.
            this.Write("SYS_ModelAction a\r\n ORDER BY \r\n\t\ta.SYS_ModelActionName;");

#line 217 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}



    
/// <summary>
/// Writes the trigger query, which replaces the trigger's entity key with the entity's name through
/// a join on SYS_Entity.
/// </summary>
public void TriggerDeserializationCommand(string schema)
{

#line default
#line hidden
            this.Write("SELECT\tt.SYS_TriggerUuid,\r\n\t\te.SYS_EntityName,\r\n\t\tt.SYS_TriggerName,\r\n\t\tt.SYS_Trig" +
                    "gerType,\r\n\t\tt.SYS_TriggerInvariantFriendlyName,\r\n\t\tt.SYS_ExecutionMode,\r\n\t\tt.SYS_" +
                    "ExecutionTime,\r\n\t\tt.SYS_UseTransaction,\r\n\t\tt.SYS_Binding,\r\n\t\tt.SYS_IsDisabled,\r\n" +
                    "\t\tt.SYS_Ownership,\r\n\t\tt.CreationVersion,\r\n\t\tt.LastUpdateVersion,\r\n\t\tt.CurrentSync" +
                    "Source\r\n FROM\t");

#line 229 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // INNER JOIN drops any trigger whose Relation_SYS_Entity matches no SYS_Entity row,
            // including one where the key is NULL.
            this.Write("SYS_Trigger t\r\n\t\tINNER JOIN ");

#line 230 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                       SchemaTemplate(schema);

#line default
#line hidden
            // Sorting is by trigger name across all entities, so triggers are not grouped by
            // entity.
            this.Write("SYS_Entity e ON e.SYS_EntityUuid = t.Relation_SYS_Entity\r\n ORDER BY \r\n\t\tt.SYS_Trigg" +
                    "erName;");

#line 237 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}

 

/// <summary>
/// Writes the entity-view query, which adds the target entity's name as SYS_TargetEntityName next
/// to the raw Relation_SYS_TargetEntity key.
/// </summary>
public void EntityViewDeserializationCommand(string schema)
{

#line default
#line hidden
            this.Write("SELECT\ta.SYS_EntityViewUuid,\r\n\t\ta.SYS_EntityViewName, \r\n\t\ta.SYS_EntityViewInvariantFri" +
                    "endlyName,\r\n\t\ta.SYS_EntityViewTypeName,\r\n\t\ta.SYS_Configuration,\r\n\t\ta.Relation_SYS_Ta" +
                    "rgetEntity,\r\n\t\ta.CreationVersion, \r\n\t\ta.LastUpdateVersion,\r\n\t\ta.CurrentSyncSource,\r" +
                    "\n\t\ta.SYS_Ownership as SYS_EntityViewOwnership,\r\n\t\te.SYS_EntityName as SYS_TargetEntityN" +
                    "ame\r\n FROM\t");

#line 250 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // LEFT JOIN keeps views whose Relation_SYS_TargetEntity is NULL or unmatched; for
            // those rows SYS_TargetEntityName is NULL.
            this.Write("SYS_EntityView a\r\n LEFT JOIN ");

#line 251 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                       SchemaTemplate(schema);

#line default
#line hidden
            this.Write("SYS_Entity e ON e.SYS_EntityUuid = a.Relation_SYS_TargetEntity\r\n ORDER BY \r\n\t\ta.SYS" +
                    "_EntityViewName;");

#line 258 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}

 

/// <summary>
/// Writes the culture query; Relation_SYS_FallbackCulture is returned as a raw key, so linking a
/// culture to its fallback row is left to whoever reads the result.
/// </summary>
public void CultureDeserializationCommand(string schema)
{

#line default
#line hidden
            this.Write("SELECT a.SYS_CultureUuid,\r\n\t\ta.SYS_CultureName, \r\n\t\ta.SYS_CultureInvariantFriend" +
                    "lyName,\r\n\t\ta.Relation_SYS_FallbackCulture,\r\n\t\ta.SYS_IsDefaultCulture,\r\n\t\ta.Creation" +
                    "Version, \r\n\t\ta.LastUpdateVersion,\r\n\t\ta.CurrentSyncSource,\r\n\t\ta.SYS_Ownership as" +
                    " SYS_CultureOwnership\r\n FROM\t");

#line 272 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            // Ordered by culture name, with every SYS_Culture row returned.
            this.Write("SYS_Culture a\r\n ORDER BY \r\n\t\ta.SYS_CultureName;");

#line 280 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}

/// <summary>
/// Writes the relation query with SYS_Entity joined twice: d is the source entity whose columns
/// lead each row, and d1 is the target, whose name comes back as SYS_DimensionEntityName.
/// </summary>
public void ModelRelationsDeserializationCommand(string schema, bool hasLogicalRelations)
{

#line default
#line hidden
            // SYS_EvaluateDefaultValueExpression ends without a trailing comma, so any optional
            // columns must start with one.
            this.Write("SELECT\td.SYS_EntityUuid,\r\n\t\td.SYS_EntityName,\r\n\t\td.SYS_EntityInvariantFriendlyNa" +
                    "me,\r\n\t\td.SYS_Ownership as SYS_EntityOwnership,\r\n\t\tr.SYS_RelationUuid,\r\n\t\tr.SYS_Re" +
                    "lationName,\r\n\t\td1.SYS_EntityName as SYS_DimensionEntityName,\r\n\t\tr.SYS_RelationTypeN" +
                    "ame,\r\n\t\tr.SYS_RelationInvariantFriendlyName,\r\n\t\tr.SYS_BackReferenceName,\r\n\t\tr.SYS" +
                    "_BackReferenceInvariantFriendlyName,\r\n\t\tr.SYS_PersistBehavior as SYS_RelationPersist" +
                    "Behavior,\r\n\t\tr.CreationVersion, \r\n\t\tr.LastUpdateVersion,\r\n\t\tr.CurrentSyncSource,\r\n" +
                    "\t\tr.SYS_Ownership as SYS_RelationOwnership,\r\n\t\tr.SYS_IsNullable,\r\n\t\tr.SYS_OnDeleteAc" +
                    "tion,\r\n\t\tr.SYS_DefaultValueExpression,\r\n\t\tr.SYS_EvaluateDefaultValueExpression");

#line 304 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
// When true, SYS_Condition and SYS_CorrespondingRelation are selected for every relation row; when
// false they are not named, and ModelLogicalRelationsDeserializationCommand reads them in a
// separate query.
if (hasLogicalRelations) { 

#line default
#line hidden
            // The leading comma attaches these columns to the fixed list above.
            this.Write(",\r\n\t\t\tr.SYS_Condition,\r\n\t\t\tr.SYS_CorrespondingRelation\r\n\t\t");
 } 

#line default
#line hidden
            // Starts with a space because the preceding text can end directly after a column name.
            this.Write(" FROM\t");

#line 307 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            this.Write("SYS_Entity d\r\n\t\tINNER JOIN ");

#line 308 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                       SchemaTemplate(schema);

#line default
#line hidden
            // Both joins are INNER, so a relation is left out if either its source or its target
            // entity row is missing.
            this.Write("SYS_Relation r ON d.SYS_EntityUuid = r.Relation_SYS_SourceEntity\r\n\t\tINNER JOIN ");

#line 309 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                               SchemaTemplate(schema);

#line default
#line hidden
            // Rows are grouped by source entity name, then by relation name within each entity.
            this.Write("SYS_Entity d1 ON d1.SYS_EntityUuid = r.Relation_SYS_TargetEntity\r\n ORDER BY \r\n\t\td" +
                    ".SYS_EntityName,\r\n\t\tr.SYS_RelationName;");

#line 317 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}
  
 /// <summary>
 /// Writes a narrower query that returns only the condition and corresponding relation of logical
 /// relations, keyed by source entity uuid and relation uuid and ordered like the full relation
 /// query.
 /// </summary>
 public void ModelLogicalRelationsDeserializationCommand(string schema)
{

#line default
#line hidden
            this.Write("SELECT\td.SYS_EntityUuid,\r\n\t\tr.SYS_RelationUuid,\r\n\t\tr.SYS_Condition,\r\n\t\tr.SYS_Cor" +
                    "respondingRelation\r\n FROM\t");

#line 327 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
       SchemaTemplate(schema);

#line default
#line hidden
            this.Write("SYS_Entity d\r\n\t\tINNER JOIN ");

#line 328 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                       SchemaTemplate(schema);

#line default
#line hidden
            this.Write("SYS_Relation r ON d.SYS_EntityUuid = r.Relation_SYS_SourceEntity\r\n\t\tINNER JOIN " +
                    "");

#line 329 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
                               SchemaTemplate(schema);

#line default
#line hidden
            // The filter compares the full stored type name, so only rows holding exactly
            // 'DaldaVia.Data.DataModel.LogicalRelation' match; the target-entity join adds no
            // columns but still drops relations whose target row is missing.
            this.Write("SYS_Entity d1 ON d1.SYS_EntityUuid = r.Relation_SYS_TargetEntity\r\n WHERE r.SYS_Relatio" +
                    "nTypeName = \'DaldaVia.Data.DataModel.LogicalRelation\'\r\n ORDER BY \r\n\t\td.SYS_Entit" +
                    "yName,\r\n\t\tr.SYS_RelationName;");

#line 338 "I:\Daten\DaldaViaNET\DataModel\DataModelGenerator\Data\OnlineOrOffline\Database\StringTemplates\ModelDeserializeCommands.t4"
}

#line default
#line hidden
    }
}
