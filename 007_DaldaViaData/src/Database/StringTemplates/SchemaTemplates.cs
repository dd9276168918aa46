/*
 * Builds SQL script text for changes to a data model's schema, appending each statement to the
 * shared generation buffer through Write and WriteLine, and TransformText hands back everything
 * gathered so far. Most create, update and drop methods first raise the counter in
 * SYS_LocalModelVersion, then change a SYS_* metadata table, and alter or drop physical tables and
 * columns only where the element has full persist behavior. Most values are left as named
 * @parameters for the caller to bind when the script runs, while some ids, names and the length
 * precision are written into the text as literals. Many drop methods add a SYS_Dead row through
 * InsertIntoDead. Output builds up in call order, so a caller can put several changes into one
 * script by calling several methods on the same instance before TransformText.
 */
namespace DaldaVia.Data.Database.StringTemplates
{
    using DaldaVia.Data.DataModel;
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    public class SchemaTemplates : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            // Returns the text that every earlier method call has appended, and adds no SQL of its
            // own. StringBuilder.ToString does not empty the builder, so calling it twice gives
            // the same text.
            return this.GenerationEnvironment.ToString();
        }

        /// <summary>
        /// Passes the dialect to the base class. Dialect is read later to choose whether the
        /// localization column moves are wrapped in an EXEC('...') string.
        /// </summary>
        public SchemaTemplates(SqlDialect dialect) :base(dialect)
        {
        }

        /// <summary>
        /// Passes a StringBuilder supplied by the caller to the base class along with the dialect.
        /// </summary>
        public SchemaTemplates(System.Text.StringBuilder generationEnvironment, SqlDialect dialect) :
        		base(generationEnvironment, dialect)
        {
        }

        public void CreateEntity(string schema, ModelEntityBase entity)
        {
                 Write("UPDATE "); SchemaTemplate(schema);WriteLine(@"[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();
            // Only a fully persisted entity gets a physical table. For any other persist behavior
            // only a blank line is written here, and both metadata inserts below are still
            // emitted.
            if (entity.IsFullPersistBehavior)
                {
                // The key column and its constraint are both named from entity.Name. For an entity
                // named Order this gives the column [OrderUuid], filled by newid() and named
                // DF_Order_OrderUuid as the PRIMARY KEY. CreationVersion and LastUpdateVersion are
                // binary(8) and default to 0.
                Write("\r\n\tCREATE TABLE "); SchemaTemplate(schema);Write("[");TableName(entity);Write("] ([");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write(@"Uuid] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [DF_");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("_");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("Uuid] PRIMARY KEY DEFAULT (newid()),\r\n\tCreationVersion binary (8) NOT NULL default (0), LastUpdateVersion binary (8) NOT NULL default (0), CurrentSyncSource uniqueidentifier )\r\n\t"); GO();
                }else{
                WriteLine(""); }

                 // The table name is written inside quotes as a literal in SYS_EntityName, and
                 // every other column comes from a parameter. @version fills both CreationVersion
                 // and LastUpdateVersion, so a new row starts with the two equal.
                 Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityTypeName, SYS_EntityInvariantFriendlyName, SYS_Ownership, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_SyncContent, SYS_PersistBehavior, SYS_ReadOnlyExpression, SYS_DefaultFormName, SYS_DefaultListName, SYS_DefaultRelationListName, SYS_AuditMode, SYS_IsGenericRelationEntity) \r\nVALUES (@elementGuid, '"); TableName(entity);Write("', @typeName, @invariantFriendlyName, @ownership, @version, @version, @syncSource, @syncBehavior, @persistBehavior, @readOnlyExpression, @defaultFormName, @defaultListName, @defaultRelationListName, @auditMode, @isGenericRelationEntity)\r\n"); GO();
                // The key column is recorded as a GuidProperty with length precision 36, the
                // character length of a GUID written as text. Its metadata XML repeats the
                // {Name}Uuid name and a MaxStorageSize of 36, and SYS_IsNullable is the literal 0.
                Write("\r\nINSERT INTO "); SchemaTemplate(schema);Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata, SYS_IsNullable, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_Ownership) \r\nVALUES (@elementGuid, '");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("Uuid', '");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("Uuid', 'DaldaVia.Data.DataModel.GuidProperty', 36, '<GuidProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instan" +
                    "ce\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://sc" +
                    "hemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" ><Name>");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("Uuid</Name><MaxStorageSize>36</MaxStorageSize></GuidProperty>\', 0,\r\n\t@version, @ver" +
                    "sion, @syncSource, @ownership);\t");
        }
        
        public void DropEntity(string schema, ModelEntityBase entity)
        {
            // The script opens with a GO() call and then deletes any SYS_Dead row that points at
            // this element, so the marker that InsertIntoDead may add further down is the only one
            // for it.
            GO(); Write("\r\nDELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_Dead] WHERE Relation_SYS_DeadEntity = @elementGuid;"); GO();
                  Write("\r\nUPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();
            WriteLine("");
                 Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();
            WriteLine("");
                 Write("DELETE FROM "); SchemaTemplate(schema);WriteLine(@"[SYS_Permission] WHERE Relation_SYS_Entity = @elementGuid;");GO();
            WriteLine("");
                 // Permissions on relations are found through a subquery rather than by id. Every
                 // permission whose Relation_SYS_Relation is the SYS_RelationUuid of a relation
                 // whose source entity is @elementGuid is deleted.
                 Write("DELETE FROM "); SchemaTemplate(schema);Write("[SYS_Permission] \r\nWHERE Relation_SYS_Relation In (SELECT SYS_RelationUuid FROM "); SchemaTemplate(schema);WriteLine("[SYS_Relation] WHERE Relation_SYS_SourceEntity = @elementGuid)");GO();
            WriteLine("");
                 // Permissions on properties are found the same way, through the SYS_Property rows
                 // whose Relation_SYS_Entity is @elementGuid. This method does not delete those
                 // SYS_Property or SYS_Relation rows.
                 Write("DELETE FROM "); SchemaTemplate(schema);Write("[SYS_Permission] \r\nWHERE Relation_SYS_Property In (SELECT SYS_PropertyUuid FROM "); SchemaTemplate(schema);WriteLine("[SYS_Property] WHERE Relation_SYS_Entity = @elementGuid)");GO();
            WriteLine("");
                 Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_Entity] WHERE SYS_EntityUuid = @elementGuid;"); GO();
                WriteLine("");
                // A system entity leaves no SYS_Dead marker. Any other entity gets one, using the
                // parameters that InsertIntoDead expects.
                if (!entity.IsSystemElement)
                {
                     InsertIntoDead(schema);
                     WriteLine("");
                    GO();
                }

                // The table is dropped only under the same full persist test that decided whether
                // CreateEntity made it. No GO follows the DROP.
                if (entity.IsFullPersistBehavior)
                {
                     Write("DROP TABLE "); SchemaTemplate(schema);Write("[");TableName(entity);Write("];");
                }
            
        }

        public void UpdateEntity(string schema, ModelEntityBase entity)
        {
            GO();
                  Write("\r\nUPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();
                  Write("\r\nUPDATE "); SchemaTemplate(schema);Write("[SYS_Entity] SET \r\nSYS_EntityInvariantFriendlyName = @invariantFriendlyName,\r\nSYS_ReadOnlyExpression = @readOnlyExpression,\r\nSYS_SyncContent =  @syncBehavior,\r\nSYS_DefaultFormName = @defaultFormName,\r\nSYS_DefaultListName = @defaultListName,\r\nSYS_DefaultRelationListName = @defaultRelationListName,\r\nSYS_AuditMode = @auditMode,\r\nLastUpdateVersion = @version,\r\nCurrentSyncSource = @syncSource\r\nWHERE SYS_EntityUuid = @elementGuid;");
            
        }
        /// <summary>
        /// Raises the version, adds physical columns for a fully persisted property when columns is
        /// not null, and then inserts the SYS_Property row. The metadata row is written even when
        /// no DDL is, for example when columns is null or the property is not fully persisted.
        /// </summary>
        public void CreateProperty(string schema, ModelProperty property, StorageColumn[] columns, object lengthPrecision, Culture[] cultures)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            if (columns != null && property.IsFullPersistBehavior)
            {
                WriteLine("");
                foreach (var c in columns)
                {
                    // The cast does not depend on c, so every column of one property takes the
                    // same branch.
                    var t = property as TextProperty;
                        
                    // A localized text property gets one column per culture and no base column. If
                    // cultures is null or empty, no column at all is added for it, yet its
                    // SYS_Property row is still inserted.
                    if (t != null && t.IsLocalized)
                    {
                        if (cultures != null && cultures.Any())
                        {
                            foreach (var cl in cultures)
                            {
                                // Each culture column is named by ColumnNameWithCulture from the
                                // storage column and the culture, and typed like the storage
                                // column. There is a GO() call after each ADD.
                                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(t.Parent);Write("] ADD [");ColumnNameWithCulture(c, cl);Write("] ");DataType(c);GO();WriteLine("");
                            }
                        }                        
                    }
                    else
                    {
                        // A column that is not localized is added with only its data type. When
                        // the property is not nullable, NOT NULL is set by a second ALTER COLUMN
                        // in its own batch further down.
                        Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(property.Parent);Write("] ADD [");ColumnName(c);Write("] ");DataType(c);
                        if (!property.IsNullable)
                        {
                            WriteLine("");
                            GO();WriteLine("");
                        // The second statement repeats the full data type, because ALTER COLUMN in
                        // SQL Server has to restate the type together with the nullability.
                        Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(property.Parent);Write("] ALTER COLUMN [");ColumnName(c);Write("] ");DataType(c);Write(" NOT NULL ");
                        }
                        else
                        {
                            WriteLine("");
                        }

                        WriteLine("");
                        GO();      
                    }
                }
                }

                   GO();WriteLine("");
                // Length precision is written into the text as a literal through ToStringHelper,
                // and a null value becomes 0. For example, 255 gives "..., @propertyTypeName, 255,
                // @MetadataXml, ...". Every other value is a parameter.
                Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_Property] (SYS_PropertyUuid, Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata, SYS_IsNullable, SYS_PropertyInvariantFriendlyName, SYS_IsDefaultDisplayProperty, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_PersistBehavior, SYS_DefaultValueExpression, SYS_EvaluateDefaultValueExpression, SYS_Ownership, SYS_DefaultAggregateFunction) \r\nVALUES (@propertyElementGuid, @propertyParentElementGuid, @propertyName, @propertyTypeName, ");if (lengthPrecision != null) { Write(this.ToStringHelper.ToStringWithCulture(lengthPrecision));} else{ Write(this.ToStringHelper.ToStringWithCulture(0));}
                // The two flags are passed through CONVERT(bit, ...), so the parameters bound to
                // them can hold any value that SQL Server can convert to bit.
                Write(", @MetadataXml,  CONVERT(bit,@propertyIsNullable), @propertyInvariantFriendlyName, CONVERT(bit,@isDefaultDisplayProperty), @version, @version, @syncSource, @propertyPersistBehavior, @propertyDefaultValueExpression, @propertyDefaultValueEvaluationTimeExpression, @ownership, @defaultAggregateFunction);\t");
        }

        /// <summary>
        /// Raises the version, reshapes the physical columns of a fully persisted property, and
        /// then rewrites the SYS_Property row. The cultures argument holds cultures that still need
        /// a column. existingCultures holds those whose columns already exist, and defaultCulture
        /// is the target when a plain column becomes localized for the first time.
        /// </summary>
        public void UpdateProperty(string schema, ModelProperty property, StorageColumn[] columns, object lengthPrecision, Culture[] cultures, Culture[] existingCultures, Culture defaultCulture)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            if (property.IsFullPersistBehavior && columns != null)
            {
                foreach (var c in columns)
                {
                    //if new column is not blob then we need to update the column size also
                    if (!c.IsBinary)
                    {
                        // The cast is done inside the loop so that t is in scope for the localized
                        // branch and for the existing-culture block below it.
                        var t = property as TextProperty;
                       
                        if (t!=null && t.IsLocalized)
                        {
                            // A column is added for each culture in cultures. With cultures null,
                            // no localized DDL is written for this column, including the
                            // first-time move and the existing-culture ALTERs below.
                            if (cultures != null)
                            {
                                //create columns
                                foreach (var culture in cultures)
                                {
                                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(t.Parent);Write("] ADD [");ColumnNameWithCulture(c, culture);Write("] ");DataType(c);GO();WriteLine("");
                                }

                                // The move runs only when defaultCulture is given and no culture
                                // columns exist yet, that is when existingCultures is null or
                                // empty. For example, with existingCultures null and a default
                                // culture, the data in the plain storage column is copied into the
                                // default culture's column and the plain column is then dropped.
                                if (defaultCulture != null && ( existingCultures==null || (existingCultures != null && !existingCultures.Any())))
                                {
                                    // For MsSqlServer the copy and the drop are written between
                                    // EXEC(' and '), so they run as one dynamic string. For other
                                    // dialects they are written as plain statements.
                                    if (Dialect == SqlDialect.MsSqlServer)
                                    {
                                        Write("EXEC('");
                                    }
                                    //hey this is the first time that we are going to localize this property so we need to update the content of the property
                                    //for the first time.
                                    Write("UPDATE "); SchemaTemplate(schema);Write("[");TableName(t.Parent);Write("] SET [");ColumnNameWithCulture(t.StorageColumn,defaultCulture);Write("] = [");ColumnName(t.StorageColumn);Write("] ");WriteLine("");
                                    GO();
                                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(t.Parent);Write("] DROP COLUMN [");ColumnName(t.StorageColumn);Write("]");
                                    if (Dialect == SqlDialect.MsSqlServer)
                                    {
                                        Write("')");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without localization the column is altered in place to its current
                            // data type, with an explicit NULL or NOT NULL taken from
                            // property.IsNullable.
                            WriteLine("");
                            GO();
                            Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(property.Parent);Write("] ALTER COLUMN [");ColumnName(c);Write("] ");DataType(c);Write(" ");
                            
                            if (!property.IsNullable)
                            {
                                Write(" NOT NULL ");
                            }else{
                                Write(" NULL ");
                            }

                        }


                            //let's keep the existing localized columns
                            if (existingCultures != null && t!=null && t.IsLocalized)
                            {
                                // Each column for an existing culture is altered to DataType(c),
                                // so a change of size or type reaches every culture column as well
                                // as the new ones. No nullability is written for these columns.
                                GO();
                                WriteLine("");
                                foreach (var culture in existingCultures)
                                {
                                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(t.Parent);Write("] ALTER COLUMN [");ColumnNameWithCulture(c, culture);Write("] ");DataType(c);
                                    GO();
                                    WriteLine("");
                                }
                            }
                    }
                }                
            } GO();WriteLine("");
            // SYS_PropertyLengthPrecision is set only when lengthPrecision is not null, and the
            // value is followed by ", " so the next assignment joins on. With null the stored
            // precision stays unchanged, whereas CreateProperty would write 0.
            Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_Property] SET ");if (lengthPrecision != null) { Write("SYS_PropertyLengthPrecision = ");Write(this.ToStringHelper.ToStringWithCulture(lengthPrecision));Write(", ");};
            Write("\r\nSYS_PropertyMetadata = @MetadataXml, \r\nSYS_IsNullable=CONVERT(bit,@propertyIsNullable), \r\nSYS_PropertyInvariantFriendlyName = @propertyInvariantFriendlyName, \r\nSYS_IsDefaultDisplayProperty = CONVERT(bit,@isDefaultDisplayProperty),\r\nSYS_DefaultValueExpression = @propertyDefaultValueExpression,\r\nSYS_EvaluateDefaultValueExpression = @propertyDefaultValueEvaluationTimeExpression,\r\nSYS_Ownership = @ownership,\r\nSYS_DefaultAggregateFunction = @defaultAggregateFunction,\r\nLastUpdateVersion = @version,\r\nCurrentSyncSource = @syncSource \r\nWHERE SYS_PropertyUuid = @propertyElementGuid;");

        }

        /// <summary>
        /// Takes the id to delete from deleteOperation.Element.ElementGuid and writes it as a
        /// quoted literal. It raises the version, deletes the property's permissions and its
        /// SYS_Property row, and adds a dead marker unless the parent is a system element. For a
        /// fully persisted element it then drops default constraints and columns, one column at a
        /// time.
        /// </summary>
        public void DropProperty(string schema, DeleteOperation deleteOperation, StorageColumn[] columns, ModelProperty property, Culture[] cultures)
        {

            GO();WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);Write("[SYS_Permission] WHERE Relation_SYS_Property = '");Write(this.ToStringHelper.ToStringWithCulture(deleteOperation.Element.ElementGuid));WriteLine("';"); GO(); WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);Write("[SYS_Property] WHERE SYS_PropertyUuid = '");Write(this.ToStringHelper.ToStringWithCulture(deleteOperation.Element.ElementGuid));WriteLine("';"); GO(); WriteLine("");
            if (!deleteOperation.ParentElement.IsSystemElement)
            {
                 InsertIntoDead(schema);
                 WriteLine("");
                GO();WriteLine("");
            }

            // Columns are dropped only for a fully persisted element with a columns array that is
            // not null. The metadata deletes above run either way.
            if (deleteOperation.Element.IsFullPersistBehavior && columns != null)
            {
                foreach (StorageColumn c in columns)
                {
                    var relation = deleteOperation.Element as Relation;
                    var elementProperty = deleteOperation.Element as ModelProperty;
                       
                    // && binds more tightly than ||, so this test reads as (relation with a
                    // default expression) or (model property with a default expression). A default
                    // constraint is dropped before the column, because SQL Server refuses to drop
                    // a column that a default constraint still depends on.
                    if (relation != null && relation.HasDefaultValueExpression || elementProperty != null && elementProperty.HasDefaultValueExpression)
                    {
                        DropDefaultConstraint(schema, deleteOperation.ParentElement, c);
                        WriteLine("");
                        GO();
                    }

                    GO();WriteLine("");
                    // Localization is decided from the property argument, while the table and
                    // element come from deleteOperation. A localized property drops one column for
                    // each entry in cultures and no base column.
                    var t = property as TextProperty;
                        
                    if (t != null && t.IsLocalized)
                    {
                        if (cultures != null)
                        {
                            foreach (var cl in cultures)
                            {
                                 GO();WriteLine("");
                                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(deleteOperation.ParentElement);Write("] DROP COLUMN [");ColumnNameWithCulture(c, cl);Write("]");
                            }
                        }
                    }
                    else
                    {
                        Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(deleteOperation.ParentElement);Write("] DROP COLUMN [");ColumnName(c);Write("]");
                    }
                    

                    // The literal " go " is placed between columns but not after the last one.
                    // Last() comes from LINQ and is compared by reference, so for columns [A, B]
                    // the output is "DROP COLUMN [A] go", then the drop of B.
                    if (c != columns.Last())
                    {
                        Write(" go ");
                    }
                }
            }
        }

        /// <summary>
        /// Raises the version, adds the foreign key column and its constraint when both the
        /// relation and its target have tables, and then inserts the SYS_Relation row.
        /// hasLogicalRelations adds two more columns to that insert.
        /// </summary>
        public void CreateRelation(string schema, RelationBase relation, bool hasLogicalRelations)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            if (relation.IsFullPersistBehavior && relation.Target.IsFullPersistBehavior)
            {
                // The column is a UNIQUEIDENTIFIER named by RelationName and added as nullable.
                // When the relation is not nullable it is tightened to NOT NULL in a separate
                // batch.
                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(relation.Parent);Write("] ADD [");RelationName(relation);WriteLine("] UNIQUEIDENTIFIER");
                if (!relation.IsNullable)
                {
                GO();WriteLine("");
                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(relation.Parent);Write("] ALTER COLUMN [");RelationName(relation);Write("] UNIQUEIDENTIFIER NOT NULL");
                }
                GO();WriteLine("");
                    // The constraint is named FK_{Parent.Name}_{Relation.Name} and points at the
                    // {Target.Name}Uuid key column that CreateEntity creates. For example,
                    // relation Customer on Order gives FK_Order_Customer, which references
                    // [Customer] ([CustomerUuid]). DropRelation rebuilds the same name.
                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(relation.Parent);Write("]\r\nADD CONSTRAINT [FK_");Write(this.ToStringHelper.ToStringWithCulture(relation.Parent.Name));Write("_");Write(this.ToStringHelper.ToStringWithCulture(relation.Name));Write("] FOREIGN KEY ([");RelationName(relation);Write("]) \r\nREFERENCES "); SchemaTemplate(schema);Write("[");TableName(relation.Target);Write("] ([");Write(this.ToStringHelper.ToStringWithCulture(relation.Target.Name));WriteLine("Uuid])");
GO();
            }

            // The metadata row is written whenever the target is not of none-persist behavior.
            // That is a wider test than the one for the DDL above, so a relation can be recorded
            // without a physical column.
            if (!relation.Target.IsNonePersistBehavior)
            {
                 Write("INSERT INTO "); SchemaTemplate(schema);WriteLine("[SYS_Relation](SYS_RelationUuid, Relation_SYS_SourceEntity, Relation_SYS_TargetEntity, SYS_RelationName, SYS_RelationTypeName, SYS_RelationInvariantFriendlyName, SYS_BackReferenceName, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_PersistBehavior, SYS_Ownership, SYS_BackReferenceInvariantFriendlyName, SYS_IsNullable, SYS_OnDeleteAction, SYS_DefaultValueExpression, SYS_EvaluateDefaultValueExpression ");
                 // The column list has 17 entries and the VALUES list 17 parameters.
                 // hasLogicalRelations adds SYS_Condition and SYS_CorrespondingRelation here, and
                 // @condition and @correspondingRelation below, so both lists have to be switched
                 // by the same flag to keep the counts equal.
                 if (hasLogicalRelations)
           {
                Write(", SYS_Condition, SYS_CorrespondingRelation ");
                
            }Write(")\r\nVALUES (@relationElementGuid, @relationParentElementGuid, @relationTargetElementGuid, @relationName, @relationTypeName, @relationInvariantFriendlyName, @relationBackReferenceName, @version, @version, @syncSource, @relationPersistBehavior, @ownership, @backReferenceInvariantFriendlyName, @nullable, @deleteAction, @relationDefaultValueExpression, @relationDefaultValueEvaluationTimeExpression\r\n");
                 if (hasLogicalRelations)
           {
                Write(", @condition,  @correspondingRelation ");
}            Write(");");
        }}
        
        public void UpdateRelation(string schema, RelationBase relation, bool hasLogicalRelations)
        {
            GO();WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            if (relation.IsFullPersistBehavior && relation.Parent.IsFullPersistBehavior)
            {
                // The column is restated as UNIQUEIDENTIFIER with an explicit NULL or NOT NULL,
                // taken from relation.IsNullable.
                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(relation.Parent);Write("] ALTER COLUMN [");RelationName(relation);Write("] UNIQUEIDENTIFIER ");if (!relation.IsNullable) { Write(" NOT NULL ");} else { Write(" NULL ");};
            }GO();WriteLine("");
                 // The last fixed assignment ends at CurrentSyncSource. The logical-relation block
                 // therefore starts with a comma, and the WHERE clause follows both cases.
                 Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_Relation] SET \r\nSYS_BackReferenceName = @relationBackReferenceName, \r\nSYS_BackReferenceInvariantFriendlyName = @backReferenceInvariantFriendlyName,\r\nSYS_RelationInvariantFriendlyName = @relationInvariantFriendlyName,\r\nSYS_Ownership = @ownership,\r\nSYS_IsNullable = @nullable,\r\nSYS_OnDeleteAction = @deleteAction,\r\nSYS_DefaultValueExpression = @relationDefaultValueExpression,\r\nSYS_EvaluateDefaultValueExpression = @relationDefaultValueEvaluationTimeExpression,\r\nLastUpdateVersion = @version,\r\nCurrentSyncSource = @syncSource\r\n"); if (hasLogicalRelations)
           {
                Write(",\r\nSYS_Condition = @condition,\r\nSYS_CorrespondingRelation = @correspondingRelation\r\n\t\t");
                
            }Write("WHERE SYS_RelationUuid = @relationElementGuid;");
}
        /// <summary>
        /// Raises the version, deletes the relation's permissions and its SYS_Relation row using
        /// its id as a literal, and adds a dead marker for a non-system parent. For a fully
        /// persisted relation it then drops the foreign key and the column.
        /// </summary>
        public void DropRelation(string schema, DeleteOperation deleteOperation)
        {
            GO();WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);Write("[SYS_Permission] WHERE Relation_SYS_Relation = '");Write(this.ToStringHelper.ToStringWithCulture(deleteOperation.Element.ElementGuid));WriteLine("';");GO();WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);Write("[SYS_Relation] WHERE SYS_RelationUuid = '");Write(this.ToStringHelper.ToStringWithCulture(deleteOperation.Element.ElementGuid));WriteLine("\'");GO();WriteLine("");
            // The dead marker is written only when the parent element is not a system element.
            if (!deleteOperation.ParentElement.IsSystemElement && deleteOperation.ParentElement!=null)
            {
                 InsertIntoDead(schema);
                 WriteLine("");
                GO();
            }

            if (deleteOperation.Element.IsFullPersistBehavior)
            {
                // The cast is needed only so that RelationName can name the column in the DROP
                // COLUMN below.
                var relation = deleteOperation.Element as RelationBase;
                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(deleteOperation.ParentElement);Write("]");
                    // The constraint name is rebuilt as FK_{ParentElement.Name}_{Element.Name},
                    // the form that CreateRelation and CreateConstraints use. It is dropped before
                    // the column because SQL Server does not drop a column that a foreign key
                    // still references.
                    Write("\r\n/*considered a normal relation*/\r\nDROP CONSTRAINT [FK_");Write(this.ToStringHelper.ToStringWithCulture(deleteOperation.ParentElement.Name));Write("_");Write(this.ToStringHelper.ToStringWithCulture(deleteOperation.Element.Name));WriteLine("]");
                GO();WriteLine("");

            Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(deleteOperation.ParentElement);Write("] ");
                Write("\r\nDROP COLUMN [");RelationName(relation);Write("]");
            }
        }

        /// <summary>
        /// Raises the version and inserts a SYS_ValidationRule row. All values are parameters and
        /// no DDL is written.
        /// </summary>
        public void CreateValidationRule(string schema)
        {
            GO(); WriteLine(""); Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
                 Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_ValidationRule] (SYS_ValidationRuleUuid, Relation_SYS_Entity, SYS_EntityName, SYS_ValidationRuleName, SYS_Condition, SYS_Perpetrator, SYS_Message, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_Ownership, SYS_IsDisabled) \r\nVALUES (@ruleElementGuid, @ruleParentElementGuid, @ruleParentElementName,@ruleName, @ruleCondition, @rulePerpetrator, @ruleMessage, @version, @version, @syncSource, @ownership, @disabled)");
        }

        public void UpdateValidationRule(string schema)
        {
            GO();WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_ValidationRule]\r\n   SET [SYS_ValidationRuleName] = @ruleName\r\n\t  ,[SYS_Condition] = @ruleCondition\r\n\t  ,[SYS_Perpetrator] = @rulePerpetrator\r\n\t  ,[SYS_Message] = @ruleMessage\r\n\t  ,[SYS_Ownership] = @ownership\r\n\t  ,[SYS_IsDisabled] = @disabled\r\n\t  ,[LastUpdateVersion] = @version\r\n\t  ,[CurrentSyncSource] = @syncSource \r\n WHERE SYS_ValidationRuleUuid = @ruleElementGuid");
        }

        public void DropValidationRule(string schema)
        {
            GO(); WriteLine(""); Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
                 Write("DELETE FROM "); SchemaTemplate(schema);WriteLine(@"[SYS_ValidationRule] WHERE SYS_ValidationRuleUuid = @ruleElementGuid;");GO();WriteLine("");
                InsertIntoDead(schema);
        }

        /// <summary>
        /// Inserts a SYS_ModelEntityInterface row. The element id, the parent entity id and the
        /// interface type's full name are written as quoted literals, and only the version, sync
        /// source and ownership are parameters.
        /// </summary>
        public void CreateModelEntityInterface(string schema, ModelEntityInterface entityInterface)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
                 Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_ModelEntityInterface] (SYS_ModelEntityInterfaceUuid, Relation_SYS_Entity, SYS_InterfaceTypeName, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_Ownership) \r\nVALUES ('");Write( this.ToStringHelper.ToStringWithCulture(entityInterface.ElementGuid));Write("', '");Write( this.ToStringHelper.ToStringWithCulture(entityInterface.Parent.ElementGuid));Write("', '");Write( this.ToStringHelper.ToStringWithCulture(entityInterface.InterfaceType.FullName));Write("', @version, @version, @syncSource, @ownership)");
        }

        /// <summary>
        /// Raises the version, deletes the interface row by its id written as a literal, and then
        /// calls InsertIntoDead.
        /// </summary>
        public void DropModelEntityInterface(string schema, DeleteOperation entity)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
                 Write("DELETE FROM "); SchemaTemplate(schema);Write("[SYS_ModelEntityInterface] WHERE SYS_ModelEntityInterfaceUuid = '");Write(this.ToStringHelper.ToStringWithCulture(entity.Element.ElementGuid));WriteLine("\';"); GO(); WriteLine("");
            //no need to delete from Dead
            InsertIntoDead(schema);
        }

        public void InsertIntoDead(string schema)
        {
            Write("\tINSERT INTO "); SchemaTemplate(schema);Write("[SYS_Dead]( [SYS_DeadUuid], [Relation_SYS_DeadEntity], [SYS_DeletionDate], [CreationVersion], [LastUpdateVersion], [CurrentSyncSource])\r\n\tSELECT \r\n\tCAST(@deadUuid as uniqueidentifier), \r\n\tCAST(@entityUuid as uniqueidentifier),\r\n\t@deletionDate,\r\n\t@creationVersion, \r\n\t@version, \r\n\tCAST(@syncSource as uniqueidentifier)\r\n\tWHERE CAST(@deadUuid as uniqueidentifier) NOT IN ( SELECT SYS_DeadUuid FROM ");SchemaTemplate(schema);
     Write(@"[SYS_Dead] )");
        }

        /// <summary>
        /// Hands the work to a separate SqlDropDefaultConstraintTemplate created with this
        /// template's Dialect, and then appends that template's rendered text to this buffer.
        /// </summary>
        public void DropDefaultConstraint(string schema, ModelElement element, StorageColumn column)
        {
            var t = new DaldaVia.Data.Database.StringTemplates.SubTemplates.SqlDropDefaultConstraintTemplate(Dialect);
            t.DropDefaultConstraint(schema, element, column);
            Write(t.TransformText());
        }

        /// <summary>
        /// Queues the blob values of an entity through INSERT ... SELECT, giving one
        /// SYS_BlobGarbage row for each table row whose blob column is not null. The entity and
        /// property ids are literals, and the blob column, named bare without brackets, supplies
        /// SYS_BlobGarbageUuid. For a property Photo this writes SELECT '&lt;entity id&gt;',
        /// '&lt;property id&gt;', Photo FROM ... WHERE Photo IS NOT NULL. The model version is not
        /// raised here.
        /// </summary>
        public void AddBlobColumnToGarbageCollection(string schema, ModelEntityBase entity, BinaryProperty blobProperty)
        {
            Write("INSERT INTO "); SchemaTemplate(schema);WriteLine("[SYS_BlobGarbage] ( SYS_ElementUuid, SYS_PropertyUuid, SYS_BlobGarbageUuid )");
            Write("SELECT '");Write(this.ToStringHelper.ToStringWithCulture(entity.ElementGuid));Write("', '");Write(this.ToStringHelper.ToStringWithCulture(blobProperty.ElementGuid));Write("', ");Write(this.ToStringHelper.ToStringWithCulture(blobProperty.Name));Write(" FROM ");SchemaTemplate(schema);Write("[");TableName(entity);WriteLine("]");
            Write("WHERE ");Write(this.ToStringHelper.ToStringWithCulture(blobProperty.Name));Write(" IS NOT NULL");
        }
        /// <summary>
        /// Reads the counter that the other methods raise. TOP(1) means that only one row comes
        /// back even if the table holds more than one.
        /// </summary>
        public void GetLocalModelVersion(string schema)
        {
            Write("SELECT TOP(1) SYS_LocalModelVersion FROM ");SchemaTemplate(schema);Write("[SYS_LocalModelVersion]");
        }

        /// <summary>
        /// Drops the foreign keys of the entity's cyclic relations, using the
        /// FK_{Entity.Name}_{Relation.Name} names that CreateConstraints gives them. Other
        /// relations of the entity are not touched.
        /// </summary>
        public void DropConstraints(ModelEntityBase entity, string schema)
        {
            Write(" ");
WriteLine("");
            // Only cyclic relations whose target has a table have a foreign key to drop. GO is
            // written between constraints, not after the last one.
            foreach (Relation r in entity.CyclicRelations)
            {
                if (r.Target.IsFullPersistBehavior)
                {
                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(entity);Write("] DROP CONSTRAINT [FK_");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("_");Write(this.ToStringHelper.ToStringWithCulture(r.Name));Write("]");
                // Last() is taken over every cyclic relation, including those skipped above. For
                // relations [A, B] where B's target has no table, A is dropped and followed by "
                // GO ", and B writes nothing.
                if (r != entity.CyclicRelations.Last())
                {   WriteLine("");
                    Write(" GO "); WriteLine("");
                }
                }
                
            }

             WriteLine("");
        }
        /// <summary>
        /// Switches off checking of the cyclic foreign keys with NOCHECK, without dropping them.
        /// EnableCyclicConstraints switches them back on under the same names.
        /// </summary>
        public void DisableCyclicConstraints(ModelEntityBase entity, string schema)
        {
            Write(" ");
WriteLine("");
            // The array is read once, so the separator test below compares against the same array
            // that the loop walks.
            Relation[] cyclicRelations = entity.CyclicRelations;
            foreach (Relation r in cyclicRelations)
            {
                if (r.Target.IsFullPersistBehavior)
                {
                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(entity);Write("] NOCHECK CONSTRAINT [FK_");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("_");Write(this.ToStringHelper.ToStringWithCulture(r.Name));Write("]");
                    if (r != cyclicRelations.Last())
                    {   WriteLine("");
                        Write(" GO "); WriteLine("");
                    }
                }
            }

             WriteLine("");
        }
        /// <summary>
        /// Adds a foreign key for each relation passed in whose target has a table, named
        /// FK_{Entity.Name}_{Relation.Name} and pointing at {Target.Name}Uuid. The literal "go"
        /// goes between constraints. The model version is not raised here.
        /// </summary>
        public void CreateConstraints(ModelEntityBase entity, Relation[] relations, string schema)
        {
            WriteLine("");
            foreach (Relation r in relations)
            {
                if (r.Target.IsFullPersistBehavior)
                {
                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(entity);Write("] \r\nADD CONSTRAINT [FK_");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("_");Write(this.ToStringHelper.ToStringWithCulture(r.Name));Write("] ");Write("\r\nFOREIGN KEY ([");RelationName(r);Write("]) ");Write("\r\nREFERENCES "); SchemaTemplate(schema);Write("[");TableName(r.Target);Write("] ([");Write(this.ToStringHelper.ToStringWithCulture(r.Target.Name));WriteLine("Uuid])");
                    if (r != relations.Last())
                    {
                        Write("go\r\n");
                    }
                }
            }
        }
        /// <summary>
        /// WITH CHECK CHECK CONSTRAINT switches each cyclic foreign key back on and also validates
        /// the existing rows in SQL Server. A row that breaks a constraint therefore makes that
        /// statement fail, instead of leaving the key untrusted.
        /// </summary>
        public void EnableCyclicConstraints(ModelEntityBase entity, string schema)
        {
            WriteLine("");
            Relation[] cyclicRelations = entity.CyclicRelations;
            foreach (Relation r in cyclicRelations)
            {
                if (r.Target.IsFullPersistBehavior)
                {
                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(entity);Write("] WITH CHECK CHECK CONSTRAINT [FK_");Write(this.ToStringHelper.ToStringWithCulture(entity.Name));Write("_");Write(this.ToStringHelper.ToStringWithCulture(r.Name));WriteLine("]");
                    if (r != cyclicRelations.Last())
                    {
                        Write("go\r\n");
                    }
                }
            }
        }

        /// <summary>
        /// Raises the version and inserts a SYS_ModelAction row. All values come from parameters.
        /// </summary>
        public void CreateModelAction(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_ModelAction] (SYS_ModelActionUuid, SYS_ModelActionName, SYS_ModelActionInvariantFriendlyName, SYS_Condition, SYS_Parameter, SYS_Binding, SYS_RunsOnUIThread, SYS_ShowInFormsExpression, SYS_ShowInListsExpression, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_Ownership) \r\nVALUES (@modelActionUuid, @modelActionName, @modelActionInvariantFriendlyName, @executionCondition, @parameter, @binding, @runsOnUIThread, @showInFormsExpression, @showInListsExpression, @version, @version, @syncSource, @ownership)");
        }

        public void UpdateModelAction(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_ModelAction] SET \r\nSYS_ModelActionName = @modelActionName, \r\nSYS_ModelActionInvariantFriendlyName = @modelActionInvariantFriendlyName, \r\nSYS_Condition = @executionCondition, \r\nSYS_Parameter = @parameter, \r\nSYS_Binding = @binding, \r\nSYS_RunsOnUIThread = @runsOnUIThread,\r\nSYS_ShowInFormsExpression = @showInFormsExpression,\r\nSYS_ShowInListsExpression = @showInListsExpression,\r\nSYS_ExecuteWithoutPrompt = @executeWithoutPrompt,\r\nSYS_Ownership = @ownership,\r\nLastUpdateVersion = @version, \r\nCurrentSyncSource = @syncSource\r\nWHERE SYS_ModelActionUuid = @modelActionUuid;");
        }

        public void DropModelAction(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_Permission] WHERE Relation_SYS_ModelAction = @modelActionUuid;"); GO();WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_ModelAction] WHERE SYS_ModelActionUuid = @modelActionUuid;"); GO();WriteLine("");
            InsertIntoDead(schema);
        }

        public void CreateEntityView(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_EntityView] (SYS_EntityViewUuid, SYS_EntityViewName, SYS_EntityViewInvariantFriendlyName, SYS_EntityViewTypeName, SYS_Configuration, CreationVersion, LastUpdateVersion, CurrentSyncSource, SYS_Ownership, Relation_SYS_TargetEntity) \r\nVALUES (@entityViewUuid, @entityViewName, @entityViewInvariantFriendlyName, @entityViewTypeName, @configuration, @version, @version, @syncSource, @ownership, @targetEntityUuid)");
        }

        public void UpdateEntityView(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_EntityView] SET \r\nSYS_EntityViewName = @entityViewName, \r\nSYS_EntityViewInvariantFriendlyName = @entityViewInvariantFriendlyName,\r\nSYS_EntityViewTypeName = @entityViewTypeName, \r\nSYS_Configuration = @configuration,\r\nRelation_SYS_TargetEntity = @targetEntityUuid,\r\nLastUpdateVersion = @version, \r\nCurrentSyncSource = @syncSource\r\nWHERE SYS_EntityViewUuid = @entityViewUuid;");
        }

        /// <summary>
        /// Deletes the permissions on the view, then the view row, and then adds a SYS_Dead row.
        /// </summary>
        public void DropEntityView(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_Permission] WHERE Relation_SYS_EntityView = @entityViewUuid;"); GO();WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_EntityView] WHERE SYS_EntityViewUuid = @entityViewUuid;"); GO();WriteLine("");
            InsertIntoDead(schema);
        }

        /// <summary>
        /// Raises the version and inserts a SYS_Permission row. Its five Relation_SYS_* columns are
        /// bound separately, so one permission row can point at an entity, property, relation,
        /// action or view.
        /// </summary>
        public void CreatePermission(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();
            Write("\r\nINSERT INTO "); SchemaTemplate(schema);Write("[SYS_Permission]\t(SYS_PermissionUuid, SYS_PermissionName, SYS_PermissionInvariantFriendlyName, SYS_PermissionTypeName, SYS_Condition, SYS_AccessType, \r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tRelation_SYS_Entity, Relation_SYS_Property, Relation_SYS_Relation, Relation_SYS_ModelAction, Relation_SYS_EntityView, SYS_Ownership, SYS_Message,\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tSYS_IsDisabled,\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\tCreationVersion, LastUpdateVersion, CurrentSyncSource) \r\nVALUES (@uuid, @name, @invariantFriendlyName, @typeName, @condition, @accessType, @relationEntity, @relationProperty, @relationRelation,\r\n\t\t@relationAction, @relationEntityView, @ownership, @message, @disabled, @version, @version, @syncSource)");
        }

        public void UpdatePermission(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();
            Write("\r\nUPDATE "); SchemaTemplate(schema);Write("[SYS_Permission] SET \r\nSYS_PermissionInvariantFriendlyName = @invariantFriendlyName, \r\nSYS_PermissionTypeName = @typeName, \r\nSYS_Condition = @condition,\r\nSYS_AccessType = @accessType,\r\nRelation_SYS_Entity = @relationEntity, \r\nRelation_SYS_Property = @relationProperty, \r\nRelation_SYS_Relation = @relationRelation,\r\nRelation_SYS_ModelAction = @relationAction,\r\nRelation_SYS_EntityView = @relationEntityView, \r\nSYS_Ownership = @ownership,\r\nSYS_Message = @message,\r\nSYS_IsDisabled = @disabled,\r\nLastUpdateVersion = @version,\r\nCurrentSyncSource = @syncSource\r\nWHERE SYS_PermissionUuid = @uuid;");
        }

        public void DropPermission(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();Write("\r\nDELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_Permission] WHERE SYS_PermissionUuid = @uuid;"); GO();WriteLine("");
            InsertIntoDead(schema);
        }

        /// <summary>
        /// Raises the version and inserts a SYS_NamedSetDefinition row. All values come from
        /// parameters.
        /// </summary>
        public void CreateNamedSetDefinition(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_NamedSetDefinition]\t(SYS_NamedSetDefinitionUuid, SYS_NamedSetDefinitionName, SYS_NamedSetDefinitionInvariantFriendlyName,\r\n\t\tSYS_Query, SYS_EvaluationPolicy, SYS_Ownership, CreationVersion, LastUpdateVersion, CurrentSyncSource) \r\nVALUES (@uuid, @name, @invariantFriendlyName, @query, @evaluationPolicy, @ownership, @version, @version, @syncSource)");
        }

        public void UpdateNamedSetDefinition(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_NamedSetDefinition] SET \r\nSYS_NamedSetDefinitionUuid = @uuid,\r\nSYS_NamedSetDefinitionName = @name,\r\nSYS_NamedSetDefinitionInvariantFriendlyName = @invariantFriendlyName,\r\nSYS_Query = @query,\r\nSYS_EvaluationPolicy = @evaluationPolicy,\r\nSYS_Ownership = @ownership,\r\nLastUpdateVersion = @version,\r\nCurrentSyncSource = @syncSource\r\nWHERE SYS_NamedSetDefinitionUuid = @uuid;");
        }

        public void DropNamedSetDefinition(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_NamedSetDefinition] WHERE SYS_NamedSetDefinitionUuid = @uuid;"); GO();WriteLine("");
            InsertIntoDead(schema);
        }

        public void CreateTrigger(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_Trigger] (\r\n\t\tSYS_TriggerUuid, \r\n\t\tRelation_SYS_Entity, \r\n\t\tSYS_TriggerName, \r\n\t\tSYS_TriggerType, \r\n\t\tSYS_TriggerInvariantFriendlyName, \r\n\t\tSYS_ExecutionMode,\r\n\t\tSYS_ExecutionTime,\r\n\t\tSYS_UseTransaction,\r\n\t\tSYS_Binding,\r\n\t\tSYS_IsDisabled,\r\n\t\tSYS_Ownership,\r\n\t\tCreationVersion, \r\n\t\tLastUpdateVersion, \r\n\t\tCurrentSyncSource) \r\nVALUES (\r\n\t@triggerUuid, \r\n\t@parentEntityUuid, \r\n\t@triggerName, \r\n\t@triggerType, \r\n\t@triggerInvariantFriendlyName, \r\n\t@triggerExecutionMode, \r\n\t@triggerExecutionTime, \r\n\t@triggerUseTransaction, \r\n\t@triggerBinding, \r\n\t@triggerIsDisabled, \r\n\t@ownership,\r\n\t@version, \r\n\t@version, \r\n\t@syncSource)");
        }

        /// <summary>
        /// Rewrites how the trigger runs. The name, the parent entity and the ownership are not
        /// changed.
        /// </summary>
        public void UpdateTrigger(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_Trigger] SET \r\n\t\tSYS_TriggerInvariantFriendlyName = @triggerInvariantFriendlyName, \r\n\t\tSYS_TriggerType = @triggerType,\r\n\t\tSYS_ExecutionMode = @triggerExecutionMode,\r\n\t\tSYS_ExecutionTime = @triggerExecutionTime,\r\n\t\tSYS_UseTransaction = @triggerUseTransaction,\r\n\t\tSYS_Binding = @triggerBinding,\r\n\t\tSYS_IsDisabled = @triggerIsDisabled,\r\n\t\tLastUpdateVersion = @version,\r\n\t\tCurrentSyncSource = @syncSource\r\n\t\tWHERE SYS_TriggerUuid = @triggerUuid;");
        }

        public void DropTrigger(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO();WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_Trigger] WHERE SYS_TriggerUuid = @triggerUuid;"); GO();WriteLine("");
            InsertIntoDead(schema);
        }

        /// <summary>
        /// Raises the version, inserts the SYS_Culture row, adds this culture's column to every
        /// localized property, and then moves data for the properties in firstTimers. For each of
        /// those, the plain storage column is copied into the new culture column and then dropped.
        /// Only the Key of each pair is read.
        /// </summary>
        public void CreateCulture(string schema, TextProperty[] localizedProperties, KeyValuePair<TextProperty, bool>[] firstTimers, Culture culture)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("INSERT INTO "); SchemaTemplate(schema);Write("[SYS_Culture] (\r\n\t\tSYS_CultureUuid, \r\n\t\tSYS_CultureName, \r\n\t\tSYS_CultureInvariantFriendlyName, \r\n\t\tRelation_SYS_FallbackCulture, \r\n\t\tSYS_IsDefaultCulture,\r\n\t\tSYS_Ownership,\r\n\t\tCreationVersion, \r\n\t\tLastUpdateVersion, \r\n\t\tCurrentSyncSource) \r\nVALUES (\r\n\t@cultureUuid, \r\n\t@cultureName, \r\n\t@cultureInvariantFriendlyName, \r\n\t@cultureFallbackCulture,\r\n\t@isDefaultCulture,\r\n\t@ownership,\r\n\t@version, \r\n\t@version, \r\n\t@syncSource)\r\n\t"); GO(); WriteLine("");

            Write("\t");
            // With localizedProperties null no culture column is added. Each property gets its
            // column on its parent's table, typed like its storage column.
            if (localizedProperties != null)
            {
                foreach (var t in localizedProperties)
                {
                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(t.Parent);Write("] ADD [");ColumnNameWithCulture(t.StorageColumn, culture);Write("] ");DataType(t.StorageColumn);GO();WriteLine("");
                }
            }

            GO(); 

            // With firstTimers null nothing more is written, including the EXEC wrapper. With an
            // empty array on MsSqlServer only EXEC('') is written.
            if (firstTimers != null)
            {
                // For MsSqlServer one EXEC(' ... ') string holds every copy and drop for all
                // first-time properties. Other dialects get the statements directly.
                if (Dialect == SqlDialect.MsSqlServer)
                {
                    Write("EXEC(\'");
                }
                foreach (var pair in firstTimers)
                {
                    GO(); Write("UPDATE "); SchemaTemplate(schema);Write("[");TableName(pair.Key.Parent);Write("] SET [");ColumnNameWithCulture(pair.Key.StorageColumn, culture);Write("] = [");ColumnName(pair.Key.StorageColumn);Write("] ");
                    GO();WriteLine("");
                    Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(pair.Key.Parent);Write("] DROP COLUMN [");ColumnName(pair.Key.StorageColumn);Write("]");
                    GO();WriteLine("");
                }

                if (Dialect == SqlDialect.MsSqlServer)
                {
                    Write("\')");
                }
            }

        }
 
        public void UpdateCulture(string schema)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("UPDATE "); SchemaTemplate(schema);Write("[SYS_Culture] SET \r\n\t\tSYS_CultureInvariantFriendlyName = @cultureInvariantFriendlyName, \r\n\t\tRelation_SYS_FallbackCulture = @cultureFallbackCulture,\r\n\t\tSYS_IsDefaultCulture = @isDefaultCulture,\r\n\t\tLastUpdateVersion = @version,\r\n\t\tCurrentSyncSource = @syncSource\r\n\t\tWHERE SYS_CultureUuid = @cultureUuid;");
        }
 
        public void GetExistingLocalizedColumnsByProperty(string schema, ModelProperty property)
        {
            // The underscore after the name is escaped in LIKE, so the filter matches the name
            // followed by a literal underscore and then anything.
            Write("\tSELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA ");SchemaTemplateWithEquals(schema);Write(" AND TABLE_NAME=\'");TableName(property.Parent);Write("\' AND COLUMN_NAME LIKE \'");Write(this.ToStringHelper.ToStringWithCulture(property.Name));Write("\\_%\' ESCAPE \'\\\'  ");
        }

        /// <summary>
        /// Applies the same column-name filter as GetExistingLocalizedColumnsByProperty but selects
        /// the constant 1. The result is one row per matching column and no rows when there is
        /// none. For a property Title, Title_x matches and TitleX does not.
        /// </summary>
        public void HasColumnBeenLocalized(string schema, ModelProperty property)
        {
            Write("\tSELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA ");SchemaTemplateWithEquals(schema);Write(" AND TABLE_NAME=\'");TableName(property.Parent);Write("\' AND COLUMN_NAME LIKE \'");Write(this.ToStringHelper.ToStringWithCulture(property.Name));Write("\\_%\' ESCAPE \'\\\'  ");
        }

        /// <summary>
        /// Reverses CreateCulture. It raises the version, deletes the SYS_Culture row, adds a
        /// SYS_Dead row and then drops this culture's column from every localized property.
        /// </summary>
        public void DropCulture(string schema, TextProperty[] localizedProperties, Culture culture)
        {
            Write("UPDATE "); SchemaTemplate(schema);WriteLine("[SYS_LocalModelVersion] SET SYS_LocalModelVersion = SYS_LocalModelVersion + 1"); GO(); WriteLine("");
            Write("DELETE FROM "); SchemaTemplate(schema);WriteLine("[SYS_Culture] WHERE SYS_CultureUuid = @cultureUuid;"); GO();WriteLine("");
            InsertIntoDead(schema);
            GO();WriteLine("");
            Write("\t");
            // localizedProperties must not be null here, unlike in CreateCulture, because a
            // foreach over a null array throws. An empty array drops no columns.
            foreach (var t in localizedProperties)
            {
                // Each column name is rebuilt with ColumnNameWithCulture from the same storage
                // column and culture that CreateCulture used, so the name matches the column added
                // there.
                Write("ALTER TABLE "); SchemaTemplate(schema);Write("[");TableName(t.Parent);Write("] DROP COLUMN [");ColumnNameWithCulture(t.StorageColumn, culture);Write("]");
                GO();WriteLine("");
            }
        }
    }
}
