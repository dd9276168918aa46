/*
 * Builds the T-SQL text for a sequence of install and upgrade steps on the SYS_* system tables of
 * one schema, appending every piece through the inherited Write methods to the buffer that
 * TransformText returns. Each step is a pair of public methods taking the schema name: one ending
 * in MatchCriteriaQuery writes a probe against information_schema, sys.types or table data, and
 * one ending in Content writes the statements, often several batches split by go lines.
 * DispatchTemplate runs either kind by its exact method name through reflection, so step names are
 * strings resolved at run time. Schema-dependent fragments come from the inherited SchemaTemplate
 * and from small sub-templates built with the same dialect. Many Content steps rely on tables,
 * columns or rows that earlier steps create, so the order in which a caller runs them matters.
 */
namespace DaldaVia.Data.Database.Install
{
	using System;
	using System.Collections.Generic;
	
	/// <summary>
	/// Class to produce the template output
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	public class InstallSystemObjectsTemplates : DaldaVia.Data.Database.StringTemplates.SqlTransformBase
	{
		/// <summary>
		/// Returns the whole buffer as text. StringBuilder.ToString leaves the builder unchanged,
		/// so calling this twice returns the earlier text again plus anything written between the
		/// calls.
		/// </summary>
		public override string TransformText()
		{
			return GenerationEnvironment.ToString();
		}

		/// <summary>
		/// The Dialect that the sub-template helpers below pass on is the value handed to the base
		/// here.
		/// </summary>
		public InstallSystemObjectsTemplates(DaldaVia.Data.Database.StringTemplates.SqlDialect dialect) : 
				base(dialect)
		{
		}

		/// <summary>
		/// Takes the caller's StringBuilder as the output buffer, so text from several templates
		/// can land in one buffer in the order they write.
		/// </summary>
		public InstallSystemObjectsTemplates(global::System.Text.StringBuilder generationEnvironment, DaldaVia.Data.Database.StringTemplates.SqlDialect dialect) : 
				base(generationEnvironment, dialect)
		{
		}

		/// <summary>
		/// Most probes end with AND followed by this condition. It builds a new
		/// SqlIsInSchemaTemplate for the current dialect, lets it produce its text and appends only
		/// that text. The probes themselves then close their parenthesis.
		/// </summary>
		public void IsInSchema(string schema)
		{
			var templ = new DaldaVia.Data.Database.StringTemplates.SubTemplates.SqlIsInSchemaTemplate(Dialect);
			templ.IsInSchema(schema);
			Write(templ.TransformText());
		}

		/// <summary>
		/// Same sub-template pattern as IsInSchema, appending the schema creation text produced by
		/// SqlCreateSchemaTemplate for this dialect. InitialCreateSchema wraps the call in line
		/// breaks.
		/// </summary>
		public void CreateSchema(string schema)
		{
			var templ = new DaldaVia.Data.Database.StringTemplates.SubTemplates.SqlCreateSchemaTemplate(Dialect);
			templ.CreateSchema(schema);
			Write(templ.TransformText());
		}

		/// <summary>
		/// Takes no schema argument. The column probes call it after the AND that follows their
		/// table condition and before IsInSchema, so its text sits between those two pieces of SQL.
		/// </summary>
		public void AddIdentifier()
		{
			var templ = new DaldaVia.Data.Database.StringTemplates.SubTemplates.SqlAddIdentifierTemplate(Dialect);
			templ.AddIdentifier();
			Write(templ.TransformText());
		}

		/// <summary>
		/// GetMethod does a case-sensitive lookup of a public method by exact name on the runtime
		/// type. For example, ("CreateTable_SYS_Entity_Content", "dbo") runs
		/// CreateTable_SYS_Entity_Content("dbo") and appends its SQL to this buffer. An unknown
		/// name leaves methodInfo null, so the Invoke line throws NullReferenceException. An
		/// exception raised inside the target method reaches the caller wrapped in a
		/// TargetInvocationException.
		/// </summary>
		public void DispatchTemplate(string template, string schema)
		{
			var methodInfo = GetType().GetMethod(template);
			// The string array serves as the object[] argument list, so the target must take
			// exactly one string parameter, as each step method here does.
			methodInfo.Invoke(this, new[] { schema });
		}

		/// <summary>
		/// Writes a line break, three tabs, the schema creation text and a final line break. This
		/// keeps the same indentation as the Content methods that begin with a newline and tabs.
		/// </summary>
		public void InitialCreateSchema(string schema)
		{
			WriteLine();
			Write("\t\t\t");
			CreateSchema(schema);
			WriteLine();
		}
		/// <summary>
		/// Yields a parenthesized subquery that returns a row once a table named SYS_InstalledBatch
		/// exists in the schema named by the IsInSchema condition. The other CreateTable probes
		/// share this shape.
		/// </summary>
		public void CreateTable_SYS_InstalledBatch_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_InstalledBatch' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_InstalledBatch, whose uniqueidentifier key defaults to newid(), then records
		/// two fixed batch ids in it. The go lines split the text into separate batches, so the
		/// table exists before the INSERT batches that use it are compiled.
		/// </summary>
		public void CreateTable_SYS_InstalledBatch_Content(string schema)
		{
			WriteLine();
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch](\r\n\t\t\t\t[SYS_BatchUuid] [uniqueidentifier] not null constraint [DF_SYS_InstalledBatch_SYS_BatchUuid]  primary key default newid()\r\n\t\t\t)\r\n\t\t\tgo\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			// These two ids are the same ones that Extend_SYS_InstalledBatch2_MatchCriteriaQuery
			// counts and Extend_SYS_InstalledBatch2_Content restores.
			Write("[SYS_InstalledBatch] ( SYS_BatchUuid ) VALUES ( '65c47852-eea9-4926-942d-dec052c80e4b' )\r\n\t\t\tgo\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] ( SYS_BatchUuid ) VALUES ( 'afd1562b-a55a-4be0-b82f-93dbf1da77d7' )\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_InstalledFeature, in the same shape as the
		/// SYS_InstalledBatch probe.
		/// </summary>
		public void CreateTable_SYS_InstalledFeature_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_InstalledFeature' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_InstalledFeature with a newid() default key. The closing INSERT writes to
		/// SYS_InstalledBatch rather than to the new table, so SYS_InstalledBatch must already
		/// exist when this text runs.
		/// </summary>
		public void CreateTable_SYS_InstalledFeature_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledFeature](\r\n\t\t\t\t[SYS_FeatureUuid] [uniqueidentifier] not null constraint [DF_SYS_InstalledFeature_SYS_FeatureUuid]  primary key default newid()\r\n\t\t\t)      \r\n\t\t\tgo\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] ( SYS_BatchUuid ) VALUES ( '12F89B1C-0246-4EE3-90AA-346E7ED63EDB' )\r\n\t\t");
		}
		/// <summary>
		/// Column probe: joins information_schema.columns to information_schema.tables on
		/// table_name and returns a row once SYS_InstalledBatch has a SYS_Mandatory column. The
		/// join compares names only, so any narrowing beyond the name comes from the AddIdentifier
		/// and IsInSchema text appended after it.
		/// </summary>
		public void Extend_SYS_InstalledBatch_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Mandatory' and t.[table_name] = 'SYS_InstalledBatch' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_Mandatory as BIT NOT NULL DEFAULT(1), so rows already present get 1 when the
		/// column is added. It then adds a nullable Relation_SYS_InstalledFeature column and a
		/// foreign key from it to SYS_InstalledFeature, so CreateTable_SYS_InstalledFeature has to
		/// have run first. The step ends by recording one more fixed batch id. Each statement is
		/// its own batch.
		/// </summary>
		public void Extend_SYS_InstalledBatch_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] ADD SYS_Mandatory BIT NOT NULL DEFAULT(1)\r\n\t\t\tgo\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] ADD Relation_SYS_InstalledFeature UNIQUEIDENTIFIER NULL\r\n\t\t\tgo\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] add constraint [FK_SYS_InstalledBatch_SYS_InstalledFeature] foreign key([Relation_SYS_InstalledFeature])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledFeature] ([SYS_FeatureUuid])\r\n\t\t\tgo\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] ( SYS_BatchUuid ) VALUES ( '1265BE1D-2A7F-4F95-8385-3AF10A8AE280' )\r\n\t\t");
		}
		/// <summary>
		/// Yields a count instead of an existence row: how many of the two ids seeded by
		/// CreateTable_SYS_InstalledBatch_Content are present. The result is 0, 1 or 2; with only
		/// the first id present it is 1. The query reads the table directly, so it fails if
		/// SYS_InstalledBatch does not exist.
		/// </summary>
		public void Extend_SYS_InstalledBatch2_MatchCriteriaQuery(string schema)
		{
			Write("(select count(*) from ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] where SYS_BatchUuid in ('65c47852-eea9-4926-942d-dec052c80e4b', 'afd1562b-a55a-4be0-b82f-93dbf1da77d7'))");
		}
		/// <summary>
		/// Restores each of the two seeded ids only when it is absent. Each INSERT ... SELECT
		/// carries a WHERE NOT EXISTS on the same id. When both rows exist nothing is inserted; if
		/// only the second was deleted, only the second comes back. Each INSERT is its own batch.
		/// </summary>
		public void Extend_SYS_InstalledBatch2_Content(string schema)
		{
			Write("\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] ( SYS_BatchUuid )\r\n\t\t\tSELECT '65c47852-eea9-4926-942d-dec052c80e4b' as SYS_BatchUuid \r\n\t\t\tWHERE NOT EXISTS ( SELECT 1 FROM ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] WHERE SYS_BatchUuid = '65c47852-eea9-4926-942d-dec052c80e4b' )\r\n\t\t\tgo\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] ( SYS_BatchUuid )\r\n\t\t\tSELECT 'afd1562b-a55a-4be0-b82f-93dbf1da77d7' as SYS_BatchUuid \r\n\t\t\tWHERE NOT EXISTS ( SELECT 1 FROM ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] WHERE SYS_BatchUuid = 'afd1562b-a55a-4be0-b82f-93dbf1da77d7' )\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_Entity.
		/// </summary>
		public void CreateTable_SYS_Entity_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_Entity' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_Entity, the table the other system tables point at through their
		/// Relation_SYS_* entity columns. Its key SYS_EntityUuid defaults to newid().
		/// CreationVersion and LastUpdateVersion are binary(8) NOT NULL defaulting to 0.
		/// SYS_SyncContent defaults to 'None'. Later steps extend this table with ALTER TABLE
		/// instead of changing this statement.
		/// </summary>
		public void CreateTable_SYS_Entity_Content(string schema)
		{
			Write("\t\t\tcreate table ");
			SchemaTemplate(schema);
			Write("[SYS_Entity](\r\n\t\t\t\t[SYS_EntityUuid] [uniqueidentifier] not null constraint [DF_SYS_Entity_SYS_EntityUuid]  primary key default newid(),\r\n\t\t\t\t[SYS_EntityName] [nvarchar](64) not null,\r\n\t\t\t\t[SYS_EntityTypeName] [nvarchar](128) not null,\r\n\t\t\t\t[SYS_EntityInvariantFriendlyName] [nvarchar](64),\r\n\t\t\t\t[SYS_SystemEntity] [bit] not null constraint [DF_SYS_Entity_SYS_SystemEntity] default 0,\r\n\t\t\t\t[CreationVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier,\r\n\t\t\t\t[SYS_LastSentAnchor] [binary](8) NULL,\r\n\t\t\t\t[SYS_LastReceivedAnchor] [binary](8) NULL,\r\n\t\t\t\t[SYS_SyncContent] [nvarchar] (64) not null constraint [DF_SYS_Entity_SYS_SyncContent] default 'None'\r\n\t\t\t)\r\n\t\t");
		}
		/// <summary>
		/// Column probe, in the shape shared by the UpdateTable probes, returning a row once
		/// SYS_Entity has a SYS_PersistBehavior column.
		/// </summary>
		public void UpdateTable_SYS_Entity_addPersistBehavior_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_PersistBehavior' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// A single statement with no go line. The column is NOT NULL with default 'Full', so SQL
		/// Server fills 'Full' into every existing row when the column is added.
		/// </summary>
		public void UpdateTable_SYS_Entity_addPersistBehavior_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_PersistBehavior [nvarchar](25) not null default 'Full'");
		}
		/// <summary>
		/// Table existence probe for SYS_Property.
		/// </summary>
		public void CreateTable_SYS_Property_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_Property' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_Property. Relation_SYS_Entity is NOT NULL but has no foreign key here;
		/// AlterTable_SYS_Property_Content adds it later. SYS_IsDefaultDisplayProperty and
		/// SYS_IsNullable are nullable bits whose default 0 applies to inserts that omit them.
		/// </summary>
		public void CreateTable_SYS_Property_Content(string schema)
		{
			Write("\t\t\tcreate table ");
			SchemaTemplate(schema);
			Write("[SYS_Property](\r\n\t\t\t\t[SYS_PropertyUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_Property_SYS_PropertyUuid]  primary key default newid(),\r\n\t\t\t\t[Relation_SYS_Entity] [uniqueidentifier] NOT NULL,\r\n\t\t\t\t[SYS_PropertyName] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_PropertyTypeName] [nvarchar](128) NOT NULL,\r\n\t\t\t\t[SYS_PropertyLengthPrecision] [int] NULL,\r\n\t\t\t\t[SYS_PropertyMetadata] [ntext] NULL,\r\n\t\t\t\t[SYS_PropertyInvariantFriendlyName] [nvarchar](64),\r\n\t\t\t\t[SYS_IsDefaultDisplayProperty] [bit] default 0,\r\n\t\t\t\t[SYS_IsNullable] [bit] default 0,\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_PersistBehavior on SYS_Property.
		/// </summary>
		public void UpdateTable_SYS_Property_addPersistBehavior_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_PersistBehavior' and t.[table_name] = 'SYS_Property' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Same column and default as on SYS_Entity: existing property rows receive 'Full'.
		/// </summary>
		public void UpdateTable_SYS_Property_addPersistBehavior_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ADD SYS_PersistBehavior [nvarchar](25) not null default 'Full'");
		}
		/// <summary>
		/// Column probe for SYS_SystemProperty on SYS_Property.
		/// </summary>
		public void UpdateTable_SYS_Property_addSystemProperty_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_SystemProperty' and t.[table_name] = 'SYS_Property' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_SystemProperty as NOT NULL default 0, so existing rows start at 0.
		/// UpdateTable_SYS_Property_add_Ownership_Content reads this flag to choose between
		/// 'System' and 'User', so this step must come before it.
		/// </summary>
		public void UpdateTable_SYS_Property_addSystemProperty_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ADD SYS_SystemProperty [bit] not null default 0");
		}
		/// <summary>
		/// Column probe for SYS_DefaultValueExpression on SYS_Property.
		/// </summary>
		public void UpdateTable_SYS_Property_addSYS_DefaultValueExpression_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_DefaultValueExpression' and t.[table_name] = 'SYS_Property' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(500) with no default, so existing rows hold NULL.
		/// UpdateWrongDefaultValues_SYS_Property rewrites values stored in this column.
		/// </summary>
		public void UpdateTable_SYS_Property_addSYS_DefaultValueExpression_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ADD SYS_DefaultValueExpression [nvarchar](500)");
		}
		/// <summary>
		/// Looks the foreign key up by constraint name in information_schema.table_constraints. A
		/// key of the same shape under another name does not produce a row.
		/// </summary>
		public void AlterTable_SYS_Property_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.table_constraints where [constraint_name] = 'FK_SYS_Property_SYS_Entity' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds a cascading foreign key, so deleting a SYS_Entity row also deletes the SYS_Property
		/// rows pointing to it. A new constraint is checked against existing data by default, so
		/// this fails if any property row names an entity id that SYS_Entity lacks.
		/// </summary>
		public void AlterTable_SYS_Property_Content(string schema)
		{
			Write("\t\t\talter table ");
			SchemaTemplate(schema);
			Write("[SYS_Property] /*with check*/ add constraint [FK_SYS_Property_SYS_Entity] foreign key([Relation_SYS_Entity])\r\n\t\t\treferences ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid])\r\n\t\t\ton delete cascade\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_Relation.
		/// </summary>
		public void CreateTable_SYS_Relation_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_Relation' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_Relation. The source and target entity columns are NOT NULL but
		/// unconstrained until AlterTable_SYS_Relation_Content adds their keys. SYS_Hierarchy holds
		/// up to 512 characters and may be NULL.
		/// </summary>
		public void CreateTable_SYS_Relation_Content(string schema)
		{
			Write("\t\t\tcreate table ");
			SchemaTemplate(schema);
			Write("[SYS_Relation](\r\n\t\t\t\t[SYS_RelationUuid] [uniqueidentifier] NOT NULL constraint [DF_Relation_SYS_RelationUuid] primary key default newid(),\r\n\t\t\t\t[Relation_SYS_SourceEntity] [uniqueidentifier] NOT NULL,\r\n\t\t\t\t[Relation_SYS_TargetEntity] [uniqueidentifier] NOT NULL,\r\n\t\t\t\t[SYS_RelationName] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_RelationTypeName] [nvarchar](128) NOT NULL,\r\n\t\t\t\t[SYS_RelationInvariantFriendlyName] [nvarchar](64),\r\n\t\t\t\t[SYS_BackReferenceName] [nvarchar] (64),\r\n\t\t\t\t[SYS_Hierarchy] [nvarchar](512) NULL,\r\n\t\t\t\t[SYS_HierarchyRelationName] [nvarchar](64) NULL,\r\n\t\t\t\t[SYS_HierarchicalBackReferenceName] nvarchar(64),\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t");
		}
		/// <summary>
		/// Although its name says SYS_Property, this probe checks SYS_Relation for a
		/// SYS_PersistBehavior column. DispatchTemplate can reach it only under this exact name,
		/// including the trailing 2.
		/// </summary>
		public void UpdateTable_SYS_Property_addPersistBehavior_MatchCriteriaQuery2(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_PersistBehavior' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_PersistBehavior to SYS_Relation as NOT NULL default 'Full', so existing
		/// relations receive 'Full'.
		/// </summary>
		public void UpdateTable_SYS_Property_addPersistBehavior_Content2(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_PersistBehavior [nvarchar](25) not null default 'Full'");
		}
		/// <summary>
		/// Column probe for SYS_SystemRelation on SYS_Relation.
		/// </summary>
		public void UpdateTable_SYS_Relation_AddSystemProperty_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_SystemRelation' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_SystemRelation as NOT NULL default 0. The relation Ownership step reads this
		/// flag, so it has to run first.
		/// </summary>
		public void UpdateTable_SYS_Relation_AddSystemProperty_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_SystemRelation [bit] not null default 0");
		}
		/// <summary>
		/// Column probe for SYS_IsNullable on SYS_Relation.
		/// </summary>
		public void UpdateTable_SYS_Relation_addIsNullable_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_IsNullable' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Unlike the flags above, this column is nullable. Its DEFAULT 0 applies only to rows
		/// inserted later, so relations that already exist keep NULL in it.
		/// </summary>
		public void UpdateTable_SYS_Relation_addIsNullable_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_IsNullable [bit] default 0");
		}
		/// <summary>
		/// Checks for the source foreign key by the name the content below gives it.
		/// </summary>
		public void AlterTable_SYS_Relation_MatchCriteriaQuery(string schema)
		{
			// The target-entity key written by the content below plays no part in this result.
			Write("(select 1 from information_schema.table_constraints where [constraint_name] = 'FK_SYS_RelationSourceEntity_SYS_EntityEntityUuid'  AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds both entity keys. Only the source key has ON DELETE CASCADE, because SQL Server
		/// refuses two cascading paths from one table to the same parent. Deleting an entity that
		/// some relation still names as its target is therefore rejected, while deleting a source
		/// entity removes its relations.
		/// </summary>
		public void AlterTable_SYS_Relation_Content(string schema)
		{
			Write("\t\t\talter table ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] add constraint [FK_SYS_RelationSourceEntity_SYS_EntityEntityUuid] foreign key([Relation_SYS_SourceEntity])\r\n\t\t\treferences ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid]) on delete cascade\r\n\t\t\tgo\r\n\t\t\talter table ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] add constraint [FK_SYS_RelationTargetEntity_SYS_EntityEntityUuid] foreign key([Relation_SYS_TargetEntity])\r\n\t\t\treferences ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid])\r\n\t\t");
		}
		/// <summary>
		/// Reads INFORMATION_SCHEMA.COLUMNS instead of TABLES, so it returns one row per column of
		/// SYS_SyncConfig and none when the table is absent. Here the schema condition comes before
		/// the table-name test.
		/// </summary>
		public void AddTable_SYS_SyncConfig_MatchCriteriaQuery(string schema)
		{
			Write("(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE ");
			IsInSchema(schema);
			Write(" AND TABLE_NAME = 'SYS_SyncConfig')");
		}
		/// <summary>
		/// Creates SYS_SyncConfig and seeds one row with a fresh newid() replica id and current
		/// version 0. SYS_CurrentVersion is NOT NULL with no default, so the INSERT has to supply
		/// it.
		/// </summary>
		public void AddTable_SYS_SyncConfig_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_SyncConfig] (\r\n\t\t\t\t[SYS_ReplicaUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_SyncConfig_ReplicaUuId] primary key default newid(),\r\n\t\t\t\t[SYS_CurrentVersion] [binary](8) NOT NULL,\r\n\t\t\t\t[SYS_ServerReplicaId] uniqueidentifier NULL,\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_SyncConfig] (SYS_ReplicaUuid, SYS_CurrentVersion) VALUES (newid(), 0)\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_MaxPeriodWithoutSync on SYS_SyncConfig.
		/// </summary>
		public void UpdateTable_SYS_SyncConfig_addMaxPeriodWithoutSync_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_MaxPeriodWithoutSync' and t.[table_name] = 'SYS_SyncConfig' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// NOT NULL default 30, so the seeded row gets 30 when the column is added.
		/// SYS_SyncConfig_UpdateMaxPeriodWithoutSync60 later moves such values to 60.
		/// </summary>
		public void UpdateTable_SYS_SyncConfig_addMaxPeriodWithoutSync_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_SyncConfig] ADD SYS_MaxPeriodWithoutSync [numeric] not null default 30");
		}
		/// <summary>
		/// Table existence probe for SYS_ValidationRule.
		/// </summary>
		public void CreateTable_SYS_ValidationRule_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_ValidationRule' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_ValidationRule. Its Relation_SYS_Entity column gets a key later from
		/// AlterTable_SYS_ValidationRule_Content. SYS_Condition is required, while SYS_Perpetrator,
		/// SYS_Message and the metadata may be NULL. The text ends with its own go line after the
		/// closing parenthesis.
		/// </summary>
		public void CreateTable_SYS_ValidationRule_Content(string schema)
		{
			Write("\t\t\tcreate table ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule](\r\n\t\t\t\t[SYS_ValidationRuleUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_ValidationRule_SYS_ValidationRuleUuid]  primary key default newid(),\r\n\t\t\t\t[Relation_SYS_Entity] [uniqueidentifier] NOT NULL,\r\n\t\t\t\t[SYS_EntityName] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_ValidationRuleName] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_Condition] [nvarchar](512) NOT NULL,\r\n\t\t\t\t[SYS_Perpetrator] [nvarchar](4000) NULL,\r\n\t\t\t\t[SYS_Message] [nvarchar](512) NULL,\r\n\t\t\t\t[SYS_ValidationRuleMetadata] [ntext] NULL,\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Looks up FK_SYS_ValidationRule_SYS_Entity by name in
		/// information_schema.table_constraints.
		/// </summary>
		public void AlterTable_SYS_ValidationRule_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.table_constraints where [constraint_name] = 'FK_SYS_ValidationRule_SYS_Entity' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Cascading key, so deleting an entity also deletes its validation rules. Existing rules
		/// must point at entities that exist, because the new constraint is checked against current
		/// rows.
		/// </summary>
		public void AlterTable_SYS_ValidationRule_Content(string schema)
		{
			Write("\t\t\talter table ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] add constraint [FK_SYS_ValidationRule_SYS_Entity] foreign key([Relation_SYS_Entity])\r\n\t\t\treferences ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid])\r\n\t\t\ton delete cascade\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_SystemRule on SYS_ValidationRule.
		/// </summary>
		public void UpdateTable_SYS_ValidationRule_addSystemRule_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_SystemRule' and t.[table_name] = 'SYS_ValidationRule' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_SystemRule as NOT NULL default 0. The ValidationRule Ownership step reads this
		/// flag.
		/// </summary>
		public void UpdateTable_SYS_ValidationRule_addSystemRule_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] ADD SYS_SystemRule [bit] not null default 0");
		}
		/// <summary>
		/// Table existence probe for SYS_ModelEntityInterface.
		/// </summary>
		public void CreateTable_SYS_ModelEntityInterface_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_ModelEntityInterface' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_ModelEntityInterface and, after a go line, its cascading key to SYS_Entity
		/// in the same step. For SYS_Property and SYS_ValidationRule the key comes from a separate
		/// step instead. The text starts without the leading newline and tabs.
		/// </summary>
		public void CreateTable_SYS_ModelEntityInterface_Content(string schema)
		{
			Write("create table ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface](\r\n\t\t\t\t[SYS_ModelEntityInterfaceUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_ModelEntityInterface_SYS_ModelEntityInterfaceUuid]  primary key default newid(),\r\n\t\t\t\t[Relation_SYS_Entity] [uniqueidentifier] NOT NULL,\r\n\t\t\t\t[SYS_InterfaceTypeName] [nvarchar](256) NOT NULL,\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\t\t\talter table ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface] add constraint [FK_SYS_ModelEntityInterface_SYS_Entity] foreign key([Relation_SYS_Entity])\r\n\t\t\treferences ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid])\r\n\t\t\ton delete cascade\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_SystemInterface on SYS_ModelEntityInterface.
		/// </summary>
		public void UpdateTable_SYS_ModelEntityInterface_addSystemInterface_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_SystemInterface' and t.[table_name] = 'SYS_ModelEntityInterface' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_SystemInterface as NOT NULL default 0. The ModelEntityInterface Ownership step
		/// reads it.
		/// </summary>
		public void UpdateTable_SYS_ModelEntityInterface_addSystemInterface_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface] ADD SYS_SystemInterface [bit] not null default 0");
		}
		/// <summary>
		/// Same text as CreateTable_SYS_ModelAction_MatchCriteriaQuery: both return a row exactly
		/// when a SYS_ModelAction table exists in the schema.
		/// </summary>
		public void Drop_SYS_ModelAction_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_ModelAction' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Drops SYS_ModelAction and all its rows. SQL Server refuses the drop while another
		/// table's foreign key references it, such as FK_SYS_Permission_SYS_ModelAction from
		/// AddTable_SYS_Permission_Content.
		/// </summary>
		public void Drop_SYS_ModelAction_Content(string schema)
		{
			Write("DROP TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction]");
		}
		/// <summary>
		/// Table existence probe for SYS_ModelAction.
		/// </summary>
		public void CreateTable_SYS_ModelAction_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_ModelAction' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_ModelAction with no entity link column. Condition, parameter and binding are
		/// stored in image (binary) columns, and SYS_ModelActionInvariantFriendlyName is already
		/// NOT NULL.
		/// </summary>
		public void CreateTable_SYS_ModelAction_Content(string schema)
		{
			Write("\t\t\tcreate table ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction](\r\n\t\t\t\t[SYS_ModelActionUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_ModelAction_SYS_ModelActionUuid]  primary key default newid(),\r\n\t\t\t\t[SYS_ModelActionName] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_ModelActionInvariantFriendlyName] [nvarchar](128) NOT NULL,\r\n\t\t\t\t[SYS_Condition] image,\r\n\t\t\t\t[SYS_Parameter] image,\r\n\t\t\t\t[SYS_Binding] image,\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t");
		}
		/// <summary>
		/// Queries INFORMATION_SCHEMA.COLUMNS alone by table and column name. It has neither the
		/// tables join nor the AddIdentifier text that the UpdateTable probes use.
		/// </summary>
		public void AddColumn_ModelActionParameterType_MatchCriteriaQuery(string schema)
		{
			Write("(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'SYS_ModelAction' AND COLUMN_NAME = 'SYS_ModelActionParameterType' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(128), so existing actions hold NULL.
		/// </summary>
		public void AddColumn_ModelActionParameterType_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ADD [SYS_ModelActionParameterType] [nvarchar](128) NULL");
		}
		/// <summary>
		/// Column probe for SYS_SystemAction on SYS_ModelAction.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_addSystemAction_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_SystemAction' and t.[table_name] = 'SYS_ModelAction' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_SystemAction as NOT NULL default 0. The ModelAction Ownership step reads it.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_addSystemAction_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ADD SYS_SystemAction [bit] not null default 0");
		}
		/// <summary>
		/// Probes table data rather than the catalog. It returns a row when SYS_Entity holds a
		/// system row whose SYS_EntityName is 'Entity', and it fails outright if SYS_Entity does
		/// not exist.
		/// </summary>
		public void AddSystemTablesto_SYS_Entity_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] where SYS_EntityName = 'Entity' and SYS_SystemEntity = 1)");
		}
		/// <summary>
		/// Registers five system tables as SYS_Entity rows with fixed ids and SYS_SystemEntity = 1,
		/// each followed by one TextProperty row in SYS_Property. Each property row is an INSERT
		/// ... SELECT that finds the entity's id by SYS_EntityName, so the entity INSERT must run
		/// first in its own batch. If two entity rows shared a name, the SELECT would add one
		/// property row per match.
		/// </summary>
		public void AddSystemTablesto_SYS_Entity_Content(string schema)
		{
			Write("\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity)\r\n\t\t\tvalues ('80A4AD0E-5FF8-46C5-8680-563A4C2F3894', 'SYS_Entity', 'Entity', 'DaldaVia.Data.DataModel.ModelEntity', 1)\r\n\t\t\tgo\r\n\t  \r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			// SYS_PropertyLengthPrecision is 64, the same as MaxStorageSize in the serialized
			// TextProperty XML stored as SYS_PropertyMetadata.
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata)\r\n\t\t\tselect\tSYS_EntityUuid, 'SYS_EntityName', 'EntityName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"Username\" MaxStorageSize=\"64\" />'\r\n\t\t\tfrom\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\twhere\tSYS_EntityName = 'SYS_Entity'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity)\r\n\t\t\tvalues ('83F49144-7DDF-4EFB-9EEF-7F4ECAF18EE8', 'SYS_Property', 'Property', 'DaldaVia.Data.DataModel.ModelEntity', 1)\r\n\t\t\tgo\r\n\t  \r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata)\r\n\t\t\tselect\tSYS_EntityUuid, 'SYS_PropertyName', 'PropertyName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"Username\" MaxStorageSize=\"64\" />'\r\n\t\t\tfrom\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\twhere\tSYS_EntityName = 'SYS_Property'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity)\r\n\t\t\tvalues ('76621F91-15FB-4DA6-BE1A-7EB566BF9BCC', 'SYS_Relation', 'Relation', 'DaldaVia.Data.DataModel.ModelEntity', 1)\r\n\t\t\tgo\r\n\t  \r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata)\r\n\t\t\tselect\tSYS_EntityUuid, 'SYS_RelationName', 'RelationName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"Username\" MaxStorageSize=\"64\" />'\r\n\t\t\tfrom\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\twhere\tSYS_EntityName = 'SYS_Relation'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity)\r\n\t\t\tvalues ('A9F5CE7B-60C9-4DEB-AD0B-33C2BECC042B', 'SYS_ValidationRule', 'ValidationRule', 'DaldaVia.Data.DataModel.ModelEntity', 1)\r\n\t\t\tgo\r\n\t  \r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata)\r\n\t\t\tselect\tSYS_EntityUuid, 'SYS_ValidationRuleName', 'ValidationRuleName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"Username\" MaxStorageSize=\"64\" />'\r\n\t\t\tfrom\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\twhere\tSYS_EntityName = 'SYS_ValidationRule'\r\n\t\t\tgo\r\n\t\t\t\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			// This INSERT lists SYS_EntityTypeName before SYS_EntityInvariantFriendlyName, the
			// reverse of the INSERTs above, and its VALUES follow this list's order.
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityTypeName, SYS_EntityInvariantFriendlyName, SYS_SystemEntity) \r\n\t\t\tVALUES ('ea9af0e0-afdd-401f-9b42-294ce28cfe49', 'SYS_ModelEntityInterface', 'DaldaVia.Data.DataModel.ModelEntity', 'ModelEntityInterface', 1)\r\n\t\t\tgo\r\n\t\t\t\r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata)\r\n\t\t\tselect\tSYS_EntityUuid, 'SYS_InterfaceTypeName', 'InterfaceTypeName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"InterfaceTypeName\" MaxStorageSize=\"64\" />'\r\n\t\t\tfrom\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\twhere\tSYS_EntityName = 'SYS_ModelEntityInterface'\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Data probe for a system SYS_Entity row whose SYS_EntityName is 'ModelAction'.
		/// </summary>
		public void Add_SYS_ModelAction_To_SYS_Entity_Table_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] where SYS_EntityName = 'ModelAction' and SYS_SystemEntity = 1)");
		}
		/// <summary>
		/// Registers SYS_ModelAction as a system entity with a fixed id, plus its name property,
		/// using the same insert-then-select pattern. Its id, together with the five from
		/// AddSystemTablesto_SYS_Entity_Content, forms the list the Ownership steps mark as
		/// 'System'. Those lists spell it in upper case, which does not matter because the
		/// comparison is on uniqueidentifier values.
		/// </summary>
		public void Add_SYS_ModelAction_To_SYS_Entity_Table_Content(string schema)
		{
			Write("\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityTypeName, SYS_EntityInvariantFriendlyName, SYS_SystemEntity)\r\n\t\t\tVALUES ('c85c6805-fb84-4dce-a697-8a780e61392c', 'SYS_ModelAction', 'DaldaVia.Data.DataModel.ModelEntity', 'ModelAction', 1)\r\n\t\t\tgo\r\n\t\t\t\r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata)\r\n\t\t\tselect\tSYS_EntityUuid, 'SYS_ModelActionName', 'ModelActionName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"ModelActionName\" MaxStorageSize=\"64\" />'\r\n\t\t\tfrom\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\twhere\tSYS_EntityName = 'SYS_ModelAction'\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Checks sys.types joined to sys.schemas for a user-defined table type named SYS_GuidList.
		/// It compares s.name with the schema written as a quoted literal instead of using
		/// IsInSchema.
		/// </summary>
		public void CreateTable_SYS_GuidList_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from sys.types t inner join sys.schemas s on t.schema_id = s.schema_id where t.name = 'SYS_GuidList' and t.is_user_defined = 1 and t.is_table_type = 1 and s.name = '");
			// Each single quote in the schema name is doubled so the literal stays closed: a'b is
			// written as 'a''b'.
			Write(ToStringHelper.ToStringWithCulture(schema).Replace("'", "''"));
			Write("')");
		}
		/// <summary>
		/// Creates the table type SYS_GuidList with one uniqueidentifier column, ElementUuid. The
		/// SchemaTemplate text is followed directly by the type name, with no brackets.
		/// </summary>
		public void CreateTable_SYS_GuidList_Content(string schema)
		{
			Write("create type ");
			SchemaTemplate(schema);
			Write("SYS_GuidList as table ( ElementUuid uniqueidentifier )");
		}
		/// <summary>
		/// Same sys.types test and quote doubling as CreateTable_SYS_GuidList_MatchCriteriaQuery,
		/// but written as a bare select with no surrounding parentheses.
		/// </summary>
		public void ReCreateType_SYS_GuidList_In_Certain_Schema_MatchCriteriaQuery(string schema)
		{
			Write("select 1 from sys.types t inner join sys.schemas s on t.schema_id = s.schema_id where t.name = 'SYS_GuidList' and t.is_user_defined = 1 and t.is_table_type = 1 and s.name = '");
			Write(ToStringHelper.ToStringWithCulture(schema).Replace("'", "''"));
			Write("'");
		}
		/// <summary>
		/// Identical text to CreateTable_SYS_GuidList_Content. CREATE TYPE fails if a type of that
		/// name already exists in the schema.
		/// </summary>
		public void ReCreateType_SYS_GuidList_In_Certain_Schema_Content(string schema)
		{
			Write("create type ");
			SchemaTemplate(schema);
			Write("SYS_GuidList as table ( ElementUuid uniqueidentifier )");
		}
		/// <summary>
		/// Table existence probe for SYS_BlobGarbage.
		/// </summary>
		public void CreateTable_SYS_BlobGarbage_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_BlobGarbage' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_BlobGarbage. Element and property ids are required, and SYS_Timestamp takes
		/// getdate() when an insert omits it. The key constraint is named with a PK_ prefix instead
		/// of DF_.
		/// </summary>
		public void CreateTable_SYS_BlobGarbage_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_BlobGarbage](\r\n\t\t\t\t[SYS_BlobGarbageUuid] [uniqueidentifier] not null constraint [PK_SYS_BlobGarbageUuid]  primary key default newid(),\r\n\t\t\t\t[SYS_ElementUuid] [uniqueidentifier] not null,\r\n\t\t\t\t[SYS_PropertyUuid] [uniqueidentifier] not null,\r\n\t\t\t\t[SYS_Timestamp] [datetime] default getdate()\r\n\t\t\t)\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_ChunkFetchQueue.
		/// </summary>
		public void CreateTable_SYS_ChunkFetchQueue_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_ChunkFetchQueue' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_ChunkFetchQueue, then in later batches adds a default of N'D' for
		/// SYS_Direction and a composite primary key on (SYS_Direction, SYS_BlobUuid). A blob can
		/// therefore appear once per direction: one 'D' row and one row with any other single
		/// character are allowed, but a second 'D' row for the same blob is rejected.
		/// </summary>
		public void CreateTable_SYS_ChunkFetchQueue_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ChunkFetchQueue](\r\n\t\t\t\t[SYS_ElementUuid] [uniqueidentifier] not null,\r\n\t\t\t\t[SYS_PropertyUuid] [uniqueidentifier] not null,\r\n\t\t\t\t[SYS_Direction] nchar(1) not null,\r\n\t\t\t\t[SYS_BlobUuid] [uniqueidentifier] not null,\r\n\t\t\t\t[SYS_Timestamp] [datetime] default getdate()\r\n\t\t\t)\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ChunkFetchQueue]\r\n\t\t\tADD CONSTRAINT DF_ChunkFetchQueue_SYS_Direction DEFAULT N'D' FOR SYS_Direction\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ChunkFetchQueue] \r\n\t\t\tADD CONSTRAINT PK_SYS_ChunkFetchQueue PRIMARY KEY (SYS_Direction, SYS_BlobUuid)\r\n\t\t");
		}
		/// <summary>
		/// Returns a row while the user-defined table type TcSys_DeleteList exists in the schema,
		/// with the schema literal quote-doubled as in the SYS_GuidList probe.
		/// </summary>
		public void RemoveTable_TcSys_DeleteList_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from sys.types t inner join sys.schemas s on t.schema_id = s.schema_id where t.name = 'TcSys_DeleteList' and t.is_user_defined = 1 and t.is_table_type = 1 and s.name = '");
			Write(ToStringHelper.ToStringWithCulture(schema).Replace("'", "''"));
			Write("')");
		}
		/// <summary>
		/// Drops the type. SQL Server refuses while any routine parameter or column still uses it.
		/// </summary>
		public void RemoveTable_TcSys_DeleteList_Content(string schema)
		{
			Write("drop type ");
			SchemaTemplate(schema);
			Write("TcSys_DeleteList");
		}
		/// <summary>
		/// Same type probe as the TcSys_DeleteList one, for SYS_DeleteList.
		/// </summary>
		public void RemoveTable_SYS_DeleteList_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from sys.types t inner join sys.schemas s on t.schema_id = s.schema_id where t.name = 'SYS_DeleteList' and t.is_user_defined = 1 and t.is_table_type = 1 and s.name = '");
			Write(ToStringHelper.ToStringWithCulture(schema).Replace("'", "''"));
			Write("')");
		}
		/// <summary>
		/// Drops SYS_DeleteList under the same rule as the TcSys_DeleteList drop.
		/// </summary>
		public void RemoveTable_SYS_DeleteList_Content(string schema)
		{
			Write("drop type ");
			SchemaTemplate(schema);
			Write("SYS_DeleteList");
		}
		/// <summary>
		/// Same text as CreateTable_SYS_LocalModelVersion_MatchCriteriaQuery: both return a row
		/// while the table exists.
		/// </summary>
		public void DropTable_SYS_LocalModelVersion_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_LocalModelVersion' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Drops SYS_LocalModelVersion together with any version number stored in it.
		/// </summary>
		public void DropTable_SYS_LocalModelVersion_Content(string schema)
		{
			Write("DROP TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_LocalModelVersion]");
		}
		public void CreateTable_SYS_LocalModelVersion_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_LocalModelVersion' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// The only column is an int primary key, so each version number can be stored at most
		/// once.
		/// </summary>
		public void CreateTable_SYS_LocalModelVersion_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_LocalModelVersion]( \r\n\t\t\t\t[SYS_LocalModelVersion] [int] NOT NULL PRIMARY KEY\r\n\t\t\t)\r\n\t\t");
		}
		/// <summary>
		/// Data probe returning a row when SYS_LocalModelVersion holds any row. The table name is
		/// written without brackets here.
		/// </summary>
		public void AddRow_SYS_LocalModelVersion_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from ");
			SchemaTemplate(schema);
			Write("SYS_LocalModelVersion)");
		}
		/// <summary>
		/// Inserts version 0. Because the column is the primary key, inserting 0 a second time is
		/// rejected.
		/// </summary>
		public void AddRow_SYS_LocalModelVersion_Content(string schema)
		{
			Write("INSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_LocalModelVersion] ( SYS_LocalModelVersion ) VALUES ( 0 )");
		}
		/// <summary>
		/// Returns a row only when SYS_ValidationRule has a SYS_SeverityLevel column with no
		/// default (COLUMN_DEFAULT IS NULL). Once the content's constraint exists, the column
		/// reports a default and the probe returns nothing.
		/// </summary>
		public void AddDefaultValueTo_Column_SeverityLevel_MatchCriteriaQuery(string schema)
		{
			Write("(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'SYS_ValidationRule' AND COLUMN_NAME = 'SYS_SeverityLevel' AND COLUMN_DEFAULT IS NULL AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds the named default 'Error' for SYS_SeverityLevel. It affects later inserts that omit
		/// the column and leaves existing rows as they are.
		/// </summary>
		public void AddDefaultValueTo_Column_SeverityLevel_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] ADD CONSTRAINT [DF_SYS_ValidationRule_SeverityLevel] DEFAULT 'Error' FOR SYS_SeverityLevel");
		}
		/// <summary>
		/// Data probe. In SQL, '''' is a literal holding one apostrophe, so this finds rows whose
		/// SYS_DefaultValueExpression is exactly that single character. The C# string passes the
		/// apostrophes through unchanged.
		/// </summary>
		public void UpdateWrongDefaultValues_SYS_Property_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from ");
			SchemaTemplate(schema);
			Write("SYS_Property WHERE SYS_DefaultValueExpression = '''')");
		}
		/// <summary>
		/// Replaces the one-apostrophe value with '''''', a literal holding two apostrophes: a row
		/// holding ' ends up holding ''. Afterwards no row holds the single apostrophe, so the
		/// probe above returns nothing.
		/// </summary>
		public void UpdateWrongDefaultValues_SYS_Property_Content(string schema)
		{
			Write("UPDATE ");
			SchemaTemplate(schema);
			Write("SYS_Property SET SYS_DefaultValueExpression = '''''' WHERE SYS_DefaultValueExpression = ''''");
		}
		/// <summary>
		/// Column probe for SYS_ReadOnlyExpression on SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_Entity_addReadOnlyExpression_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_ReadOnlyExpression' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(4000), NULL for existing entities.
		/// </summary>
		public void UpdateTable_SYS_Entity_addReadOnlyExpression_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_ReadOnlyExpression [nvarchar](4000)");
		}
		/// <summary>
		/// Returns a row when SYS_ModelActionInvariantFriendlyName already reports IS_NULLABLE =
		/// 'NO'.
		/// </summary>
		public void Alter_ModelActionInvariantFriendlyName_to_NOT_NULL_MatchCriteriaQuery(string schema)
		{
			Write("(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'SYS_ModelAction' AND COLUMN_NAME = 'SYS_ModelActionInvariantFriendlyName' AND IS_NULLABLE = 'NO' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// ALTER COLUMN has to restate the full type, nvarchar(128), along with NOT NULL. It fails
		/// if any existing action holds NULL in this column.
		/// </summary>
		public void Alter_ModelActionInvariantFriendlyName_to_NOT_NULL_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ALTER COLUMN [SYS_ModelActionInvariantFriendlyName] [nvarchar](128) NOT NULL");
		}
		/// <summary>
		/// Column probe for SYS_Ownership on SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_Entity_add_Ownership_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Ownership' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_Ownership as nullable with default 'User', which leaves existing rows NULL. It
		/// then sets 'System' where SYS_SystemEntity = 1 and 'User' where it is 0, and finally
		/// makes the column NOT NULL. SYS_SystemEntity is a NOT NULL bit, so the two updates cover
		/// every row. The updates sit in later batches because SQL Server compiles a whole batch
		/// first and would reject an UPDATE naming a column that batch adds.
		/// </summary>
		public void UpdateTable_SYS_Entity_add_Ownership_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_Ownership [nvarchar](50) NULL DEFAULT 'User'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] SET [SYS_Ownership] = 'System' WHERE SYS_SystemEntity = 1\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] SET [SYS_Ownership] = 'User' WHERE SYS_SystemEntity = 0\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ALTER COLUMN [SYS_Ownership] [nvarchar](50) NOT NULL\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_Ownership on SYS_Property.
		/// </summary>
		public void UpdateTable_SYS_Property_add_Ownership_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Ownership' and t.[table_name] = 'SYS_Property' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Same four batches as the SYS_Entity step, driven by SYS_SystemProperty. A fifth batch
		/// then marks as 'System' every property whose Relation_SYS_Entity is one of the six fixed
		/// system entity ids, whatever its flag. For example, the SYS_EntityName property row of
		/// entity 80A4AD0E-... was inserted with SYS_SystemProperty 0, so it first becomes 'User'
		/// and then 'System'.
		/// </summary>
		public void UpdateTable_SYS_Property_add_Ownership_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ADD SYS_Ownership [nvarchar](50) NULL DEFAULT 'User'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] SET [SYS_Ownership] = 'System' WHERE SYS_SystemProperty = 1\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] SET [SYS_Ownership] = 'User' WHERE SYS_SystemProperty = 0\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ALTER COLUMN [SYS_Ownership] [nvarchar](50) NOT NULL\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Property]\r\n\t\t\tSET ");
			SchemaTemplate(schema);
			Write("[SYS_Property].SYS_Ownership = 'System'\r\n\t\t\tWHERE Relation_SYS_Entity IN ('80A4AD0E-5FF8-46C5-8680-563A4C2F3894', '83F49144-7DDF-4EFB-9EEF-7F4ECAF18EE8', '76621F91-15FB-4DA6-BE1A-7EB566BF9BCC', 'A9F5CE7B-60C9-4DEB-AD0B-33C2BECC042B', 'C85C6805-FB84-4DCE-A697-8A780E61392C', 'EA9AF0E0-AFDD-401F-9B42-294CE28CFE49')\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_Ownership on SYS_Relation.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_Ownership_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Ownership' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Same pattern as the property step, driven by SYS_SystemRelation. The final batch marks
		/// relations 'System' by matching Relation_SYS_SourceEntity against the six fixed entity
		/// ids; the target entity is not consulted.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_Ownership_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_Ownership [nvarchar](50) NULL DEFAULT 'User'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] SET [SYS_Ownership] = 'System' WHERE SYS_SystemRelation = 1\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] SET [SYS_Ownership] = 'User' WHERE SYS_SystemRelation = 0\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ALTER COLUMN [SYS_Ownership] [nvarchar](50) NOT NULL\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation]\r\n\t\t\tSET ");
			SchemaTemplate(schema);
			Write("[SYS_Relation].SYS_Ownership = 'System'\r\n\t\t\tWHERE Relation_SYS_SourceEntity IN ('80A4AD0E-5FF8-46C5-8680-563A4C2F3894', '83F49144-7DDF-4EFB-9EEF-7F4ECAF18EE8', '76621F91-15FB-4DA6-BE1A-7EB566BF9BCC', 'A9F5CE7B-60C9-4DEB-AD0B-33C2BECC042B', 'C85C6805-FB84-4DCE-A697-8A780E61392C', 'EA9AF0E0-AFDD-401F-9B42-294CE28CFE49')\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_Ownership on SYS_ModelAction.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_add_Ownership_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Ownership' and t.[table_name] = 'SYS_ModelAction' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Here the column is added as NOT NULL with default 'User', so every existing action
		/// receives 'User' immediately. The updates then set flagged actions to 'System', and the
		/// final ALTER restates NOT NULL. There is no fixed-id pass, since SYS_ModelAction has no
		/// entity link column.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_add_Ownership_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ADD SYS_Ownership [nvarchar](50) not null default 'User'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] SET [SYS_Ownership] = 'System' WHERE SYS_SystemAction = 1\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] SET [SYS_Ownership] = 'User' WHERE SYS_SystemAction = 0\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ALTER COLUMN [SYS_Ownership] [nvarchar](50) NOT NULL\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_Ownership on SYS_ValidationRule.
		/// </summary>
		public void UpdateTable_SYS_ValidationRule_add_Ownership_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Ownership' and t.[table_name] = 'SYS_ValidationRule' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds the column as NOT NULL default 'User' like the ModelAction step, sets rows from
		/// SYS_SystemRule, then marks as 'System' every rule whose Relation_SYS_Entity is one of
		/// the six fixed system entity ids.
		/// </summary>
		public void UpdateTable_SYS_ValidationRule_add_Ownership_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] ADD SYS_Ownership [nvarchar](50) not null default 'User'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] SET [SYS_Ownership] = 'System' WHERE SYS_SystemRule = 1\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] SET [SYS_Ownership] = 'User' WHERE SYS_SystemRule = 0\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] ALTER COLUMN [SYS_Ownership] [nvarchar](50) NOT NULL\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule]\r\n\t\t\tSET ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule].SYS_Ownership = 'System'\r\n\t\t\tWHERE Relation_SYS_Entity IN ('80A4AD0E-5FF8-46C5-8680-563A4C2F3894', '83F49144-7DDF-4EFB-9EEF-7F4ECAF18EE8', '76621F91-15FB-4DA6-BE1A-7EB566BF9BCC', 'A9F5CE7B-60C9-4DEB-AD0B-33C2BECC042B', 'C85C6805-FB84-4DCE-A697-8A780E61392C', 'EA9AF0E0-AFDD-401F-9B42-294CE28CFE49')\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_Ownership on SYS_ModelEntityInterface.
		/// </summary>
		public void UpdateTable_SYS_ModelEntityInterface_add_Ownership_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Ownership' and t.[table_name] = 'SYS_ModelEntityInterface' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Same sequence as the ValidationRule step, driven by SYS_SystemInterface, with the
		/// fixed-id pass keyed on Relation_SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_ModelEntityInterface_add_Ownership_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface] ADD SYS_Ownership [nvarchar](50) not null default 'User'\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface] SET [SYS_Ownership] = 'System' WHERE SYS_SystemInterface = 1\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface] SET [SYS_Ownership] = 'User' WHERE SYS_SystemInterface = 0\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface] ALTER COLUMN [SYS_Ownership] [nvarchar](50) NOT NULL\r\n\t\t\tgo\r\n\t  \r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface]\r\n\t\t\tSET ");
			SchemaTemplate(schema);
			Write("[SYS_ModelEntityInterface].SYS_Ownership = 'System'\r\n\t\t\tWHERE Relation_SYS_Entity IN ('80A4AD0E-5FF8-46C5-8680-563A4C2F3894', '83F49144-7DDF-4EFB-9EEF-7F4ECAF18EE8', '76621F91-15FB-4DA6-BE1A-7EB566BF9BCC', 'A9F5CE7B-60C9-4DEB-AD0B-33C2BECC042B', 'C85C6805-FB84-4DCE-A697-8A780E61392C', 'EA9AF0E0-AFDD-401F-9B42-294CE28CFE49')\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_EntityView.
		/// </summary>
		public void AddTable_SYS_EntityView_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_EntityView' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_EntityView with SYS_Ownership built in and adds a cascading key from the
		/// nullable Relation_SYS_TargetEntity to SYS_Entity. It then registers the table as a
		/// system entity with one name property. Both INSERTs name SYS_Ownership, so the Ownership
		/// steps for SYS_Entity and SYS_Property must already have run.
		/// </summary>
		public void AddTable_SYS_EntityView_Content(string schema)
		{
			Write("\t\t\tcreate table ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView](\r\n\t\t\t\t[SYS_EntityViewUuid] [uniqueidentifier] not null constraint [DF_SYS_EntityView_SYS_EntityViewUuid]  primary key default newid(),\r\n\t\t\t\t[SYS_EntityViewName] [nvarchar](64) not null,\r\n\t\t\t\t[SYS_EntityViewTypeName] [nvarchar](128) not null,\r\n\t\t\t\t[SYS_Configuration] [nvarchar] (4000),\r\n\t\t\t\t[Relation_SYS_TargetEntity] [uniqueidentifier],\r\n\t\t\t\t[SYS_Ownership] [nvarchar](50) not null default 'User',\r\n\t\t\t\t[CreationVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] add constraint [FK_SYS_EntityView_SYS_Entity] foreign key([Relation_SYS_TargetEntity])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid])\r\n\t\t\tON DELETE CASCADE\r\n\t\t\tgo\r\n\t\t\t\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityTypeName, SYS_EntityInvariantFriendlyName, SYS_SystemEntity, SYS_Ownership) \r\n\t\t\tVALUES ('7fca5e64-0fd5-4f05-92c4-a783192cf356', 'SYS_EntityView', 'DaldaVia.Data.DataModel.ModelEntity', 'EntityView', 1, 'System')\r\n\t\t\tgo\r\n\t\t\t\r\n\t\t\tinsert into ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_Ownership, SYS_PropertyLengthPrecision, SYS_PropertyMetadata)\r\n\t\t\tselect SYS_EntityUuid, 'SYS_EntityViewName', 'EntityViewName', 'DaldaVia.Data.DataModel.TextProperty', 'System', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"EntityViewName\" MaxStorageSize=\"64\" />'\r\n\t\t\tfrom ");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\twhere SYS_EntityName = 'SYS_EntityView'\r\n\t\t");
		}
		/// <summary>
		/// Same text as AddTable_SYS_EntityView_MatchCriteriaQuery, so it reports only whether the
		/// table exists.
		/// </summary>
		public void UpdateTable_SYS_EntityView_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_EntityView' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Rewrites every row, since there is no WHERE. REPLACE swaps one xmlns:tc declaration
		/// inside SYS_Configuration for another and leaves text without it unchanged. The CASE maps
		/// a type name exactly equal to the Controls Form name to
		/// 'DaldaVia.Data.DataModel.View.Form' and any other value to
		/// 'DaldaVia.Data.DataModel.View.List'. REPLACE does not accept ntext, so this must run
		/// while SYS_Configuration is still nvarchar, before the AlterColumn step converts it.
		/// </summary>
		public void UpdateTable_SYS_EntityView_Content(string schema)
		{
			Write("\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView]\r\n\t\tSET SYS_Configuration = REPLACE(SYS_Configuration, 'xmlns:tc=\"clr-namespace:DaldaVia.Windows.Controls.Configuration;assembly=DaldaVia.Windows.Controls\"', 'xmlns:tc=\"clr-namespace:DaldaVia.Data.DataModel.View;assembly=DaldaVia.Data\"'),\r\n\t\tSYS_EntityViewTypeName = CASE WHEN SYS_EntityViewTypeName = 'DaldaVia.Windows.Controls.Configuration.Form' THEN 'DaldaVia.Data.DataModel.View.Form'\r\n\t\t\t\t\t\t\t\t ELSE 'DaldaVia.Data.DataModel.View.List' END\r\n\t\t");
		}
		/// <summary>
		/// Data probe for one fixed batch id in SYS_InstalledBatch.
		/// </summary>
		public void DummyBatch_To_Handle_ListEditProperty_MatchCriteriaQuery(string schema)
		{
			Write("(SELECT 1 FROM ");
			SchemaTemplate(schema);
			Write("[SYS_InstalledBatch] where SYS_BatchUuid = '094F7A52-7AE1-4c19-B3AD-FB1A081126EA')");
		}
		/// <summary>
		/// Writes only whitespace, so this step carries no SQL statement.
		/// </summary>
		public void DummyBatch_To_Handle_ListEditProperty_Content(string schema)
		{
			Write("\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_Permission.
		/// </summary>
		public void AddTable_SYS_Permission_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_Permission' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_Permission with four nullable links, to SYS_Entity, SYS_Property,
		/// SYS_Relation and SYS_ModelAction. Each gets a non-cascading foreign key in its own
		/// batch, so all four target tables must exist first. The table is then registered as a
		/// system entity with its name property. Those INSERTs name SYS_Ownership, so the
		/// SYS_Entity and SYS_Property Ownership steps come first.
		/// </summary>
		public void AddTable_SYS_Permission_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission](\r\n\t\t\t\t[SYS_PermissionUuid] [uniqueidentifier] not null constraint [DF_SYS_Permission_SYS_PermissionUuid]  primary key default newid(),\r\n\t\t\t\t[SYS_PermissionName] [nvarchar](64) not null,\r\n\t\t\t\t[SYS_PermissionInvariantFriendlyName] [nvarchar](64),\r\n\t\t\t\t[SYS_PermissionTypeName] [nvarchar](128) not null,\r\n\t\t\t\t[SYS_Condition] [nvarchar](512) not null,\t\t\t\t\r\n\t\t\t\t[SYS_AccessType] [nvarchar](64) not null,\r\n\t\t\t\t[Relation_SYS_Entity] [uniqueidentifier],\r\n\t\t\t\t[Relation_SYS_Property] [uniqueidentifier],\r\n\t\t\t\t[Relation_SYS_Relation] [uniqueidentifier],\r\n\t\t\t\t[Relation_SYS_ModelAction] [uniqueidentifier],\r\n\t\t\t\t[SYS_Ownership] [nvarchar](50) not null default 'User',\r\n\t\t\t\t[CreationVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\t  \r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD CONSTRAINT [FK_SYS_Permission_SYS_Entity] FOREIGN KEY ([Relation_SYS_Entity])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid])\r\n\t\t\tgo\r\n\t\t\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD CONSTRAINT [FK_SYS_Permission_SYS_Property] FOREIGN KEY ([Relation_SYS_Property])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ([SYS_PropertyUuid])\r\n\t\t\tgo\r\n\t\t\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD CONSTRAINT [FK_SYS_Permission_SYS_Relation] FOREIGN KEY ([Relation_SYS_Relation])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ([SYS_RelationUuid])\r\n\t\t\tgo\r\n\t\t\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD CONSTRAINT [FK_SYS_Permission_SYS_ModelAction] FOREIGN KEY ([Relation_SYS_ModelAction])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ([SYS_ModelActionUuid])\r\n\t\t\tgo\r\n\t\t\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity, SYS_Ownership)\r\n\t\t\tVALUES ('6E590EA0-5EC7-49db-83EF-2AA22CA8E377', 'SYS_Permission', 'Permission', 'DaldaVia.Data.DataModel.ModelEntity', 1, 'System')\r\n\t\t\tgo\r\n\t  \r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata, SYS_Ownership)\r\n\t\t\tSELECT\tSYS_EntityUuid, 'SYS_PermissionName', 'PermissionName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"PermissionName\" MaxStorageSize=\"64\" />', 'System'\r\n\t\t\tFROM\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\tWHERE\tSYS_EntityName = 'SYS_Permission'\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_NamedSetDefinition.
		/// </summary>
		public void AddTable_SYS_NamedSetDefinition_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_NamedSetDefinition' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Same create-then-register pattern as SYS_Permission, without any foreign keys. SYS_Query
		/// (up to 4000 characters) and SYS_EvaluationPolicy are required.
		/// </summary>
		public void AddTable_SYS_NamedSetDefinition_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_NamedSetDefinition](\r\n\t\t\t\t[SYS_NamedSetDefinitionUuid] [uniqueidentifier] not null constraint [DF_SYS_NamedSetDefinition_SYS_NamedSetDefinitionUuid]  primary key default newid(),\r\n\t\t\t\t[SYS_NamedSetDefinitionName] [nvarchar](64) not null,\r\n\t\t\t\t[SYS_NamedSetDefinitionInvariantFriendlyName] [nvarchar](64),\r\n\t\t\r\n\t\t\t\t[SYS_Query] [nvarchar](4000) not null,\r\n\t\t\t\t[SYS_EvaluationPolicy] [nvarchar](64) not null,\r\n\t\t\r\n\t\t\t\t[SYS_Ownership] [nvarchar](50) not null default 'User',\r\n\t\t\t\t[CreationVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8)  NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity, SYS_Ownership)\r\n\t\t\tVALUES ('B3977B6D-85AC-4AA8-983F-92C3C31B2660', 'SYS_NamedSetDefinition', 'NamedSetDefinition', 'DaldaVia.Data.DataModel.ModelEntity', 1, 'System')\r\n\t\t\tgo\r\n\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata, SYS_Ownership)\r\n\t\t\tSELECT\tSYS_EntityUuid, 'SYS_NamedSetDefinitionName', 'NamedSetDefinitionName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"NamedSetDefinitionName\" MaxStorageSize=\"64\" />', 'System'\r\n\t\t\tFROM\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\tWHERE\tSYS_EntityName = 'SYS_NamedSetDefinition'\r\n\t\t\tgo\r\n\t\t\r\n\t\t");
		}
		/// <summary>
		/// Column probe for Relation_SYS_EntityView on SYS_Permission.
		/// </summary>
		public void UpdateTable_SYS_Permission_addRelation_SYS_EntityView_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'Relation_SYS_EntityView' and t.[table_name] = 'SYS_Permission' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds the nullable Relation_SYS_EntityView column, then in a later batch a non-cascading
		/// key to SYS_EntityView. AddTable_SYS_EntityView must have run first.
		/// </summary>
		public void UpdateTable_SYS_Permission_addRelation_SYS_EntityView_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD Relation_SYS_EntityView [uniqueidentifier]\r\n\t\t\tgo\r\n\t\t\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD CONSTRAINT [FK_SYS_Permission_SYS_EntityView] FOREIGN KEY ([Relation_SYS_EntityView])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] ([SYS_EntityViewUuid])\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_DefaultFormName on SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_Entity_addDefaultFormName_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_DefaultFormName' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(128); existing entities hold NULL.
		/// </summary>
		public void UpdateTable_SYS_Entity_addDefaultFormName_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_DefaultFormName [nvarchar](128)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_DefaultListName on SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_Entity_addDefaultListName_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_DefaultListName' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(128), same as the default form name column.
		/// </summary>
		public void UpdateTable_SYS_Entity_addDefaultListName_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_DefaultListName [nvarchar](128)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_BackReferenceInvariantFriendlyName on SYS_Relation.
		/// </summary>
		public void UpdateTable_SYS_Relation_addBackReferenceInvariantFriendlyName_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_BackReferenceInvariantFriendlyName' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(64), the same size as SYS_BackReferenceName.
		/// </summary>
		public void UpdateTable_SYS_Relation_addBackReferenceInvariantFriendlyName_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_BackReferenceInvariantFriendlyName [nvarchar](64)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// The name ends in ContentMatchCriteriaQuery, not _MatchCriteriaQuery. DispatchTemplate
		/// resolves exact names, so this probe is reachable only under this spelling. It checks
		/// SYS_Permission for a SYS_Message column.
		/// </summary>
		public void UpdateTable_SYS_Permission_addMessage_ContentMatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Message' and t.[table_name] = 'SYS_Permission' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(256).
		/// </summary>
		public void UpdateTable_SYS_Permission_addMessage_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD SYS_Message [nvarchar](256)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_IsDisabled on SYS_ValidationRule.
		/// </summary>
		public void UpdateTable_SYS_ValidationRule_addIsDisabled_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_IsDisabled' and t.[table_name] = 'SYS_ValidationRule' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds SYS_IsDisabled as a nullable bit with DEFAULT 0, which leaves existing rows NULL.
		/// The next batch sets those NULLs to 0 and the last makes the column NOT NULL. For
		/// example, three existing rules each end with 0, and the default then fills new rows that
		/// omit the column.
		/// </summary>
		public void UpdateTable_SYS_ValidationRule_addIsDisabled_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] ADD SYS_IsDisabled [BIT] DEFAULT 0\r\n\t\t\tgo\r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] SET SYS_IsDisabled = 0 WHERE SYS_IsDisabled IS NULL\r\n\t\t\tgo\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ValidationRule] ALTER COLUMN SYS_IsDisabled [BIT] NOT NULL\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_IsDisabled on SYS_Permission.
		/// </summary>
		public void UpdateTable_SYS_Permission_IsDisabled_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_IsDisabled' and t.[table_name] = 'SYS_Permission' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Same three-batch add, backfill and NOT NULL sequence as the ValidationRule step, applied
		/// to SYS_Permission.
		/// </summary>
		public void UpdateTable_SYS_Permission_IsDisabled_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ADD SYS_IsDisabled [BIT] DEFAULT 0\r\n\t\t\tgo\r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] SET SYS_IsDisabled = 0 WHERE SYS_IsDisabled IS NULL\r\n\t\t\tgo\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Permission] ALTER COLUMN SYS_IsDisabled [BIT] NOT NULL\r\n\t\t");
		}
		/// <summary>
		/// Same text as UpdateTable_SYS_Entity_DropColumnValidationBinding_MatchCriteriaQuery: both
		/// return a row while SYS_Entity has a SYS_ValidationBinding column.
		/// </summary>
		public void UpdateTable_SYS_Entity_add_SYS_ValidationBinding_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_ValidationBinding' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable image column, NULL for existing entities.
		/// </summary>
		public void UpdateTable_SYS_Entity_add_SYS_ValidationBinding_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_ValidationBinding [image]");
		}
		/// <summary>
		/// Matches only while SYS_Configuration reports a character_maximum_length of 4000, that
		/// is, while it is still nvarchar(4000). After the content below converts it to ntext, the
		/// reported length is no longer 4000 and the probe returns nothing.
		/// </summary>
		public void UpdateTable_SYS_EntityView_AlterColumn_SYS_Configuration_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Configuration' and t.[table_name] = 'SYS_EntityView' AND character_maximum_length = 4000 AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Changes the column type by copying through a temporary column: add TEMPCOL as ntext,
		/// copy the values, drop the old column, re-add it under the same name as ntext, copy back,
		/// then drop TEMPCOL. Each statement is its own batch because each one uses a column the
		/// batch before added or removed. The re-added column moves to the end of the table's
		/// column order.
		/// </summary>
		public void UpdateTable_SYS_EntityView_AlterColumn_SYS_Configuration_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] ADD TEMPCOL ntext\r\n\t\t\tgo\r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] SET TEMPCOL = SYS_Configuration\r\n\t\t\tgo\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] DROP COLUMN SYS_Configuration\r\n\t\t\tgo\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] ADD SYS_Configuration ntext\r\n\t\t\tgo\r\n\t\t\tUPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] SET SYS_Configuration = TEMPCOL\r\n\t\t\tgo\r\n\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] DROP COLUMN TEMPCOL\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_DefaultRelationListName on SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_Entity_addDefaultRelationListName_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_DefaultRelationListName' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(128), like the other default view name columns.
		/// </summary>
		public void UpdateTable_SYS_Entity_addDefaultRelationListName_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_DefaultRelationListName [nvarchar](128)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_Trigger.
		/// </summary>
		public void CreateTable_SYS_Trigger_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_Trigger' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_Trigger with SYS_Ownership and SYS_IsDisabled built in, then registers it as
		/// a system entity with its name property. Its key to SYS_Entity comes from
		/// UpdateTable_SYS_Trigger_addConstraint_Content, not from this step.
		/// </summary>
		public void CreateTable_SYS_Trigger_Content(string schema)
		{
			Write("\t\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Trigger](\r\n\t\t\t\t[SYS_TriggerUuid] [uniqueidentifier] NOT NULL constraint [DF_SYS_Trigger_SYS_TriggerUuid]  primary key default newid(),\r\n\t\t\t\t[Relation_SYS_Entity] [uniqueidentifier] NOT NULL,\r\n\t\t\t\t[SYS_TriggerName] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_TriggerType] [nvarchar](256) NOT NULL,\r\n\t\t\t\t[SYS_TriggerInvariantFriendlyName] [nvarchar](128) NOT NULL,\r\n\t\t\t\t[SYS_ExecutionMode] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_ExecutionTime] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_UseTransaction] bit NOT NULL default 0, \r\n\t\t\t\t[SYS_Binding] image,\r\n\t\t\t\t[SYS_IsDisabled] bit NOT NULL default 0, \r\n\t\t\t\t[SYS_Ownership] [nvarchar](50) NOT NULL default 'User',\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\t\t\t\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity, SYS_Ownership)\r\n\t\t\tVALUES ('3C447BF4-4DA9-491D-A027-278F7380DE6B', 'SYS_Trigger', 'Trigger', 'DaldaVia.Data.DataModel.ModelEntity', 1, 'System')\r\n\t\t\tgo\r\n\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata, SYS_Ownership)\r\n\t\t\tSELECT\tSYS_EntityUuid, 'SYS_TriggerName', 'TriggerName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"TriggerName\" MaxStorageSize=\"64\" />', 'System'\r\n\t\t\tFROM\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\tWHERE\tSYS_EntityName = 'SYS_Trigger'\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_DefaultAggregateFunction on SYS_Property.
		/// </summary>
		public void UpdateTable_SYS_Property_addDefaultAggregateFunction_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_DefaultAggregateFunction' and t.[table_name] = 'SYS_Property' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(256).
		/// </summary>
		public void UpdateTable_SYS_Property_addDefaultAggregateFunction_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ADD SYS_DefaultAggregateFunction [nvarchar](256)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_EntityViewInvariantFriendlyName on SYS_EntityView.
		/// </summary>
		public void UpdateTable_SYS_EntityView_addInvariantFriendlyName_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_EntityViewInvariantFriendlyName' and t.[table_name] = 'SYS_EntityView' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(64).
		/// </summary>
		public void UpdateTable_SYS_EntityView_addInvariantFriendlyName_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_EntityView] ADD [SYS_EntityViewInvariantFriendlyName] [nvarchar](64)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Despite SYS_Action in the name, this probes SYS_ModelAction for a SYS_RunsOnUIThread
		/// column.
		/// </summary>
		public void UpdateTable_SYS_Action_addRunsOnUIThread_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_RunsOnUIThread' and t.[table_name] = 'SYS_ModelAction' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// NOT NULL DEFAULT(1), so every existing action gets 1.
		/// </summary>
		public void UpdateTable_SYS_Action_addRunsOnUIThread_Content(string schema)
		{
			Write("\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ADD SYS_RunsOnUIThread BIT NOT NULL DEFAULT(1)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Probes for SYS_OnDeleteAction, the column the content below adds, although the method
		/// name says CascadeAction.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_SYS_CascadeAction_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_OnDeleteAction' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(128).
		/// </summary>
		public void UpdateTable_SYS_Relation_add_SYS_CascadeAction_Content(string schema)
		{
			Write("\t\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_OnDeleteAction [nvarchar](128)\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Returns a row while SYS_Entity still has SYS_ValidationBinding, the column the content
		/// below removes.
		/// </summary>
		public void UpdateTable_SYS_Entity_DropColumnValidationBinding_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_ValidationBinding' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// DROP COLUMN discards the stored bindings. It fails if a constraint or index still
		/// depends on the column.
		/// </summary>
		public void UpdateTable_SYS_Entity_DropColumnValidationBinding_Content(string schema)
		{
			Write("\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] DROP COLUMN SYS_ValidationBinding\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_DefaultValueExpression on SYS_Relation.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_SYS_DefaultValueExpression_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_DefaultValueExpression' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(500), matching the column of the same name on SYS_Property.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_SYS_DefaultValueExpression_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_DefaultValueExpression [nvarchar](500)");
		}
		/// <summary>
		/// Column probe for SYS_EvaluateDefaultValueExpression on SYS_Property.
		/// </summary>
		public void UpdateTable_SYS_Property_add_SYS_EvaluateDefaultValueExpression_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_EvaluateDefaultValueExpression' and t.[table_name] = 'SYS_Property' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(500).
		/// </summary>
		public void UpdateTable_SYS_Property_add_SYS_EvaluateDefaultValueExpression_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Property] ADD SYS_EvaluateDefaultValueExpression [nvarchar](500)");
		}
		/// <summary>
		/// Column probe for SYS_EvaluateDefaultValueExpression on SYS_Relation.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_SYS_EvaluateDefaultValueExpression_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_EvaluateDefaultValueExpression' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable nvarchar(500), matching the SYS_Property column.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_SYS_EvaluateDefaultValueExpression_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_EvaluateDefaultValueExpression [nvarchar](500)");
		}
		/// <summary>
		/// Looks up FK_SYS_Trigger_SYS_Entity by name in INFORMATION_SCHEMA.TABLE_CONSTRAINTS.
		/// </summary>
		public void UpdateTable_SYS_Trigger_addConstraint_MatchCriteriaQuery(string schema)
		{
			Write("(SELECT 1 FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE [CONSTRAINT_NAME] = 'FK_SYS_Trigger_SYS_Entity' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Cascading key, so deleting an entity also deletes its triggers. Existing trigger rows
		/// must point at existing entities, or the constraint is rejected.
		/// </summary>
		public void UpdateTable_SYS_Trigger_addConstraint_Content(string schema)
		{
			Write("\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Trigger] ADD CONSTRAINT [FK_SYS_Trigger_SYS_Entity] FOREIGN KEY ([Relation_SYS_Entity])\r\n\t\t\tREFERENCES ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ([SYS_EntityUuid])\r\n\t\t\tON DELETE CASCADE\r\n\t\t");
		}
		/// <summary>
		/// Table existence probe for SYS_Culture.
		/// </summary>
		public void CreateTable_SYS_Culture_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.tables where [table_name] = 'SYS_Culture' AND ");
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Creates SYS_Culture and registers it as a system entity with its name property.
		/// Relation_SYS_FallbackCulture is a nullable uniqueidentifier with no foreign key.
		/// </summary>
		public void CreateTable_SYS_Culture_Content(string schema)
		{
			Write("\t\tCREATE TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Culture](\r\n\t\t\t\t[SYS_CultureUuid] [uniqueidentifier] NOT NULL constraint [PK_SYS_Culture_SYS_CultureUuid]  primary key default newid(),\r\n\t\t\t\t[SYS_CultureName] [nvarchar](64) NOT NULL,\r\n\t\t\t\t[SYS_CultureInvariantFriendlyName] [nvarchar](128) NOT NULL,\r\n\t\t\t\t[Relation_SYS_FallbackCulture] [uniqueidentifier] NULL,\r\n\t\t\t\t[SYS_Ownership] [nvarchar](50) NOT NULL default 'User',\r\n\t\t\t\t[CreationVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[LastUpdateVersion] binary(8) NOT NULL default 0,\r\n\t\t\t\t[CurrentSyncSource] uniqueidentifier\r\n\t\t\t)\r\n\t\t\tgo\r\n\t\t\t\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] (SYS_EntityUuid, SYS_EntityName, SYS_EntityInvariantFriendlyName, SYS_EntityTypeName, SYS_SystemEntity, SYS_Ownership)\r\n\t\t\tVALUES ('A9A12C2B-EE27-44C3-8D38-7EA43F088455', 'SYS_Culture', 'Culture', 'DaldaVia.Data.DataModel.ModelEntity', 1, 'System')\r\n\t\t\tgo\r\n\r\n\t\t\tINSERT INTO ");
			SchemaTemplate(schema);
			Write("[SYS_Property] (Relation_SYS_Entity, SYS_PropertyName, SYS_PropertyInvariantFriendlyName, SYS_PropertyTypeName, SYS_PropertyLengthPrecision, SYS_PropertyMetadata, SYS_Ownership)\r\n\t\t\tSELECT\tSYS_EntityUuid, 'SYS_CultureName', 'CultureName', 'DaldaVia.Data.DataModel.TextProperty', 64, '<TextProperty xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:z=\"http://schemas.microsoft.com/2003/10/Serialization/\" xmlns=\"http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel\" z:Id=\"1\" Name=\"CultureName\" MaxStorageSize=\"64\" />', 'System'\r\n\t\t\tFROM\t");
			SchemaTemplate(schema);
			Write("[SYS_Entity]\r\n\t\t\tWHERE\tSYS_EntityName = 'SYS_Culture'\r\n\t\t\tgo\r\n\t\t");
		}
		/// <summary>
		/// Column probe for SYS_AuditMode on SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_Entity_AuditMode_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_AuditMode' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Nullable with default 'None', so existing entities keep NULL and only later inserts
		/// receive 'None'.
		/// </summary>
		public void UpdateTable_SYS_Entity_AuditMode_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_AuditMode [nvarchar](64) default 'None'");
		}
		/// <summary>
		/// Column probe for SYS_IsDefaultCulture on SYS_Culture.
		/// </summary>
		public void UpdateTable_SYS_Culture_add_SYS_IsDefaultCulture_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_IsDefaultCulture' and t.[table_name] = 'SYS_Culture' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// NOT NULL default(0), so every existing culture gets 0.
		/// </summary>
		public void UpdateTable_SYS_Culture_add_SYS_IsDefaultCulture_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Culture] ADD SYS_IsDefaultCulture [bit] NOT NULL default(0) ");
		}
		/// <summary>
		/// Probes only SYS_Condition. The content adds it together with SYS_CorrespondingRelation
		/// in one ALTER statement.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_LogicalRelations_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_Condition' and t.[table_name] = 'SYS_Relation' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// One ALTER adds both nullable columns, so they appear together or not at all.
		/// </summary>
		public void UpdateTable_SYS_Relation_add_LogicalRelations_Content(string schema)
		{
			Write("\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Relation] ADD SYS_Condition [nvarchar](4000), SYS_CorrespondingRelation [uniqueidentifier]\r\n\t\tgo\r\n\t");
		}
		/// <summary>
		/// Column probe for SYS_IsGenericRelationEntity on SYS_Entity.
		/// </summary>
		public void UpdateTable_SYS_Entity_IsGenericRelationEntity_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_IsGenericRelationEntity' and t.[table_name] = 'SYS_Entity' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// NOT NULL DEFAULT(0), so every existing entity gets 0.
		/// </summary>
		public void UpdateTable_SYS_Entity_IsGenericRelationEntity_Content(string schema)
		{
			Write("ALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_Entity] ADD SYS_IsGenericRelationEntity BIT NOT NULL DEFAULT(0)");
		}
		/// <summary>
		/// Probes only SYS_ShowInFormsExpression, the first of the two columns the content adds.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_add_VisibleExpressions_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_ShowInFormsExpression' and t.[table_name] = 'SYS_ModelAction' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// Adds two nullable ntext columns in separate batches. If the second ALTER fails, the
		/// probe still sees the first column.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_add_VisibleExpressions_Content(string schema)
		{
			Write("\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ADD SYS_ShowInFormsExpression [ntext] NULL\r\n\t\tgo\r\n\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ADD SYS_ShowInListsExpression [ntext] NULL\r\n\t\t");
		}
		/// <summary>
		/// Probes only for SYS_StringTableType, the first of the four types the content creates.
		/// The query text spans several lines.
		/// </summary>
		public void CreateTableValuedParameterTableTypes_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from sys.types t inner join sys.schemas s on t.schema_id = s.schema_id where \r\n\t\t\tt.name = 'SYS_StringTableType' and t.is_user_defined = 1 and t.is_table_type = 1 \r\n\t\t\tand s.name = '");
			Write(ToStringHelper.ToStringWithCulture(schema).Replace("'", "''"));
			Write("')");
		}
		/// <summary>
		/// Creates four single-column table types in separate batches. SYS_DecimalTableType
		/// declares Element as bare Decimal, which SQL Server treats as decimal(18,0): it holds
		/// whole numbers only, so 2.5 is stored as 3. DATETIME2 without a precision keeps seven
		/// fractional digits.
		/// </summary>
		public void CreateTableValuedParameterTableTypes_Content(string schema)
		{
			Write("\t\tcreate type ");
			SchemaTemplate(schema);
			Write("SYS_StringTableType as table ( Element NVARCHAR(MAX) )\r\n\t\tgo\r\n\t\tcreate type ");
			SchemaTemplate(schema);
			Write("SYS_DecimalTableType as table ( Element Decimal )\r\n\t\tgo\r\n\t\tcreate type ");
			SchemaTemplate(schema);
			Write("SYS_BooleanTableType as table ( Element Bit )\r\n\t\tgo\r\n\t\tcreate type ");
			SchemaTemplate(schema);
			Write("SYS_DateTimeTableType as table ( Element DATETIME2 )\r\n\t\t");
		}
		/// <summary>
		/// Data probe returning a row when any SYS_SyncConfig row holds a value other than 60.
		/// </summary>
		public void SYS_SyncConfig_UpdateMaxPeriodWithoutSync60_MatchCriteriaQuery(string schema)
		{
			Write("(SELECT 1 FROM ");
			SchemaTemplate(schema);
			Write("[SYS_SyncConfig] WHERE SYS_MaxPeriodWithoutSync <> 60)");
		}
		/// <summary>
		/// Sets those rows to 60. For example, the seeded row, which received 30 from the column
		/// default, becomes 60, after which the probe returns nothing.
		/// </summary>
		public void SYS_SyncConfig_UpdateMaxPeriodWithoutSync60_Content(string schema)
		{
			Write("UPDATE ");
			SchemaTemplate(schema);
			Write("[SYS_SyncConfig] SET SYS_MaxPeriodWithoutSync = 60 WHERE SYS_MaxPeriodWithoutSync <> 60");
		}
		/// <summary>
		/// Column probe for SYS_ExecuteWithoutPrompt on SYS_ModelAction.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_add_ExecuteWithoutPrompt_MatchCriteriaQuery(string schema)
		{
			Write("(select 1 from information_schema.columns c inner join information_schema.tables t on t.table_name = c.table_name where c.[column_name] = 'SYS_ExecuteWithoutPrompt' and t.[table_name] = 'SYS_ModelAction' AND ");
			AddIdentifier();
			IsInSchema(schema);
			Write(")");
		}
		/// <summary>
		/// NOT NULL default(0), so every existing action gets 0.
		/// </summary>
		public void UpdateTable_SYS_ModelAction_add_ExecuteWithoutPrompt_Content(string schema)
		{
			Write("\t\tALTER TABLE ");
			SchemaTemplate(schema);
			Write("[SYS_ModelAction] ADD SYS_ExecuteWithoutPrompt [bit] NOT NULL default(0)\r\n\t\t");
		}
		/// <summary>
		/// A bare select with no parentheses, for a test table USR_TestTable1 in the schema. The
		/// IsInSchema text is the last thing written.
		/// </summary>
		public void UnitTest_CreateTestTable1_MatchCriteriaQuery(string schema)
		{
			Write("select 1 from information_schema.tables where [table_name] = 'USR_TestTable1' AND ");
			IsInSchema(schema);
		}
		/// <summary>
		/// Creates USR_TestTable1 with an int ID and an nvarchar(50) Description, qualified by
		/// SchemaTemplate.
		/// </summary>
		public void UnitTest_CreateTestTable1_Content(string schema)
		{
			Write("create table ");
			SchemaTemplate(schema);
			Write("USR_TestTable1(ID int, Description nvarchar(50))");
		}
		/// <summary>
		/// Same text as UnitTest_CreateTestTable1_MatchCriteriaQuery.
		/// </summary>
		public void UnitTest_DropTestTable1_MatchCriteriaQuery(string schema)
		{
			Write("select 1 from information_schema.tables where [table_name] = 'USR_TestTable1' AND ");
			IsInSchema(schema);
		}
		/// <summary>
		/// Drops USR_TestTable1 in the schema SchemaTemplate names.
		/// </summary>
		public void UnitTest_DropTestTable1_Content(string schema)
		{
			Write("drop table ");
			SchemaTemplate(schema);
			Write("USR_TestTable1");
		}
		/// <summary>
		/// Same bare probe shape as the USR_TestTable1 probe, for USR_TestTable1_1.
		/// </summary>
		public void UnitTest_CreateTestTable1_1_MatchCriteriaQuery(string schema)
		{
			Write("select 1 from information_schema.tables where [table_name] = 'USR_TestTable1_1' AND ");
			IsInSchema(schema);
		}
		/// <summary>
		/// Same columns as USR_TestTable1, under the name USR_TestTable1_1.
		/// </summary>
		public void UnitTest_CreateTestTable1_1_Content(string schema)
		{
			Write("create table ");
			SchemaTemplate(schema);
			Write("USR_TestTable1_1(ID int, Description nvarchar(50))");
		}
		/// <summary>
		/// Ignores the schema argument and has no IsInSchema condition, so it matches a
		/// USR_TestTable2 in any schema the connection can see.
		/// </summary>
		public void UnitTest_CreateTestTable2_MatchCriteriaQuery(string schema)
		{
			Write("select 1 from information_schema.tables where [table_name] = 'USR_TestTable2'");
		}
		/// <summary>
		/// The table name is unqualified, so SQL Server creates it in the connection's default
		/// schema, whatever schema was passed in.
		/// </summary>
		public void UnitTest_CreateTestTable2_Content(string schema)
		{
			Write("create table USR_TestTable2(ID int, Description nvarchar(50))");
		}
		/// <summary>
		/// Schema-free probe like the USR_TestTable2 one, for USR_TestTable2_2.
		/// </summary>
		public void UnitTest_CreateTestTable2_2_MatchCriteriaQuery(string schema)
		{
			Write("select 1 from information_schema.tables where [table_name] = 'USR_TestTable2_2'");
		}
		/// <summary>
		/// Unqualified like USR_TestTable2, so it lands in the default schema.
		/// </summary>
		public void UnitTest_CreateTestTable2_2_Content(string schema)
		{
			Write("create table USR_TestTable2_2(ID int, Description nvarchar(50))");
		}
		/// <summary>
		/// Writes a plain sentence instead of a statement, so the server rejects the text if it is
		/// executed. The class has no MatchCriteriaQuery method with this prefix.
		/// </summary>
		public void UnitTest_BrokenTemplate_Content(string schema)
		{
			Write("This sql statement is not working!");
		}
	}
}
