namespace DaldaVia.Data.Database.StringTemplates
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Collections.Generic;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Database.StringTemplates.SubTemplates;

    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "Database\\StringTemplates\\DataTemplates.tt"
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class DataTemplates : SqlTransformBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }
        
        #line 147 "Database\\StringTemplates\\DataTemplates.tt"

    public DataTemplates(SqlDialect dialect)
        :base(dialect)
    {
    }

    public DataTemplates(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
        :base(generationEnvironment, dialect)
    {}

    public void Insert(string schema, ModelEntityBase entity, StorageColumn[] columns)
    {

	#line default
	#line hidden
	#line 1 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INSERT INTO ");

	#line default
	#line hidden
	#line 2 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 3 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 4 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 5 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("] (");

	#line default
	#line hidden
	#line 6 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 7 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid");

	#line default
	#line hidden
	#line 8 "Database\\StringTemplates\\DataTemplates.tt"
	 foreach(var c in columns) {
		 if (c.IsLocalized && this.PrimaryCulture != null){ 

	#line default
	#line hidden
	#line 10 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", ");

	#line default
	#line hidden
	#line 11 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.ColumnName(c);

					
	#line default
	#line hidden
	#line 12 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("_");

	#line default
	#line hidden
	#line 13 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(this.PrimaryCulture.DatabaseName));

	#line default
	#line hidden
	#line 14 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ");

	#line default
	#line hidden
	#line 15 "Database\\StringTemplates\\DataTemplates.tt"
		} else { 

	#line default
	#line hidden
	#line 16 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", ");

	#line default
	#line hidden
	#line 17 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.ColumnName(c);

					
	#line default
	#line hidden
	#line 18 "Database\\StringTemplates\\DataTemplates.tt"
 	
		}
	}

	#line default
	#line hidden
	#line 19 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", CreationVersion, LastUpdateVersion, CurrentSyncSource)\r\nVALUES (@");

	#line default
	#line hidden
	#line 20 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 21 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid");

	#line default
	#line hidden
	#line 22 "Database\\StringTemplates\\DataTemplates.tt"
	 foreach(var c in columns) {
	
	#line default
	#line hidden
	#line 23 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", @");

	#line default
	#line hidden
	#line 24 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.ColumnName(c);

				
	#line default
	#line hidden
	#line 25 "Database\\StringTemplates\\DataTemplates.tt"
	
		} 

	#line default
	#line hidden
	#line 26 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", @version, @version, @syncSource);\r\n");

	#line default
	#line hidden
	#line 27 "Database\\StringTemplates\\DataTemplates.tt"
	 this.GO(); this.WriteLine();

	#line default
	#line hidden
	#line 28 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("DELETE FROM ");

	#line default
	#line hidden
	#line 29 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 30 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead]\r\nWHERE SYS_DeadUuid = @");

	#line default
	#line hidden
	#line 31 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 32 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid;");

	#line default
	#line hidden
	}

	public void Update(string schema, ModelEntityBase entity, StorageColumn[] columns)
    {

	#line default
	#line hidden
	#line 36 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("UPDATE ");

	#line default
	#line hidden
	#line 37 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 38 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 39 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 40 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("]\r\nSET LastUpdateVersion = @version\r\n");

	#line default
	#line hidden
	#line 41 "Database\\StringTemplates\\DataTemplates.tt"
	 
	foreach(var c in columns) {
		if (c.IsLocalized && this.PrimaryCulture != null){ 

	#line default
	#line hidden
	#line 43 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(",");

	#line default
	#line hidden
	#line 44 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.ColumnName(c);

					
	#line default
	#line hidden
	#line 45 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("_");

	#line default
	#line hidden
	#line 46 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(this.PrimaryCulture.DatabaseName));

	#line default
	#line hidden
	#line 47 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" = @");

	#line default
	#line hidden
	#line 48 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.ColumnName(c);

					
	#line default
	#line hidden
	#line 50 "Database\\StringTemplates\\DataTemplates.tt"
		} 
		else { 

	#line default
	#line hidden
	#line 51 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(",");

	#line default
	#line hidden
	#line 52 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.ColumnName(c);

					
	#line default
	#line hidden
	#line 53 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" = ");

	#line default
	#line hidden
	#line 54 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("@");

	#line default
	#line hidden
	#line 55 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.ColumnName(c);

					
	#line default
	#line hidden
	#line 57 "Database\\StringTemplates\\DataTemplates.tt"
	
		}
	}

	#line default
	#line hidden
	#line 58 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(",\r\nCurrentSyncSource = @syncSource\r\nWHERE ");

	#line default
	#line hidden
	#line 59 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 60 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid = @");

	#line default
	#line hidden
	#line 61 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 62 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid");

	#line default
	#line hidden
	}
	
	public void Delete(string schema, ModelEntityBase entity, IEnumerable<IEnumerable<Relation>> relationDependencyPath)
    {

	#line default
	#line hidden
	#line 66 "Database\\StringTemplates\\DataTemplates.tt"
	 if (entity.IsDataSynced) { 

	#line default
	#line hidden
	#line 67 "Database\\StringTemplates\\DataTemplates.tt"
	 	if (relationDependencyPath.Count() > 0) { 

	#line default
	#line hidden
	#line 68 "Database\\StringTemplates\\DataTemplates.tt"
	foreach(var r in relationDependencyPath)
		{

	#line default
	#line hidden
	#line 69 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INSERT INTO ");

	#line default
	#line hidden
	#line 70 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 71 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead]( [SYS_DeadUuid], [Relation_SYS_DeadEntity], [SYS_DeletionDate], [CreationVersion], [LastUpdateVersion], [CurrentSyncSource])\r\nSELECT ");

	#line default
	#line hidden
	#line 72 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Parent);

				
	#line default
	#line hidden
	#line 73 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid, \'");

	#line default
	#line hidden
	#line 74 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(r.First().Parent.ElementGuid));

	#line default
	#line hidden
	#line 75 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\', ");

	#line default
	#line hidden
	#line 76 "Database\\StringTemplates\\DataTemplates.tt"
	 this.InsertDeletionDate(); 

	#line default
	#line hidden
	#line 77 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", @creationVersion, @version, @syncSource\r\nFROM ");

	#line default
	#line hidden
	#line 78 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

					this.TableName(r.First().Parent);

				
	#line default
	#line hidden
	#line 79 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine(); 

	#line default
	#line hidden
	#line 80 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("WHERE ");

	#line default
	#line hidden
	#line 81 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Parent);

				
	#line default
	#line hidden
	#line 82 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid NOT IN ( SELECT SYS_DeadUuid FROM ");

	#line default
	#line hidden
	#line 83 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 84 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead] )\r\nAND ");

	#line default
	#line hidden
	#line 85 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 86 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Parent);

				
	#line default
	#line hidden
	#line 87 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".Relation_");

	#line default
	#line hidden
	#line 88 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(r.First().Name));

	#line default
	#line hidden
	#line 89 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" IN \r\n(SELECT ");

	#line default
	#line hidden
	#line 90 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Target);

				
	#line default
	#line hidden
	#line 91 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid FROM ");

	#line default
	#line hidden
	#line 92 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 93 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Target);

				
	#line default
	#line hidden
	#line 94 "Database\\StringTemplates\\DataTemplates.tt"
	 this.Write(" \r\n"); 
			if (r.Count() > 0) {
				foreach(var path in r.Skip(1))
				{

	#line default
	#line hidden
	#line 96 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INNER JOIN ");

	#line default
	#line hidden
	#line 97 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(path.Target);

							
	#line default
	#line hidden
	#line 98 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ON ");

	#line default
	#line hidden
	#line 99 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(path.Parent);

							
	#line default
	#line hidden
	#line 100 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 101 "Database\\StringTemplates\\DataTemplates.tt"
	 this.RelationName(path); 

	#line default
	#line hidden
	#line 102 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" = ");

	#line default
	#line hidden
	#line 103 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(path.Target);

							
	#line default
	#line hidden
	#line 104 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 105 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.TableName(path.Target);

							
	#line default
	#line hidden
	#line 106 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid");

	#line default
	#line hidden
	#line 107 "Database\\StringTemplates\\DataTemplates.tt"
	 if (path != r.Skip(1).Last()) { 

	#line default
	#line hidden
	#line 108 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ");

	#line default
	#line hidden
	#line 109 "Database\\StringTemplates\\DataTemplates.tt"
	 }
					}
	#line default
	#line hidden
	#line 110 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine();
		}
	#line default
	#line hidden
	#line 111 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("WHERE ");

	#line default
	#line hidden
	#line 112 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 113 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 114 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 115 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 116 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid = @");

	#line default
	#line hidden
	#line 117 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 118 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid )\r\n");

	#line default
	#line hidden
	#line 119 "Database\\StringTemplates\\DataTemplates.tt"
if (r != relationDependencyPath.Last()) { 

	#line default
	#line hidden
	#line 120 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" go ");

	#line default
	#line hidden
	#line 121 "Database\\StringTemplates\\DataTemplates.tt"
	 }
		}
	#line default
	#line hidden
	#line 122 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine();
		}
	#line default
	#line hidden
	#line 123 "Database\\StringTemplates\\DataTemplates.tt"
 					 		this.GO(); this.WriteLine(); 

	#line default
	#line hidden
	#line 124 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INSERT INTO ");

	#line default
	#line hidden
	#line 125 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 126 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead]( [SYS_DeadUuid], [Relation_SYS_DeadEntity], [SYS_DeletionDate],[CreationVersion], [LastUpdateVersion], [CurrentSyncSource])\r\nSELECT @deadUuid, @modelEntityUuid, ");

	#line default
	#line hidden
	#line 127 "Database\\StringTemplates\\DataTemplates.tt"
	 this.InsertDeletionDate(); 

	#line default
	#line hidden
	#line 128 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", @creationVersion, @version, @syncSource\r\nWHERE @deadUuid NOT IN ( SELECT SYS_DeadUuid FROM ");

	#line default
	#line hidden
	#line 129 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 130 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead] )");

	#line default
	#line hidden
	#line 131 "Database\\StringTemplates\\DataTemplates.tt"
 } 

	#line default
	#line hidden
	#line 132 "Database\\StringTemplates\\DataTemplates.tt"
 					 		this.GO(); this.WriteLine(); 
		if (relationDependencyPath.Count() > 0) {
		foreach(var r in relationDependencyPath)
		{

	#line default
	#line hidden
	#line 134 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine(); 

	#line default
	#line hidden
	#line 135 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("DELETE FROM ");

	#line default
	#line hidden
	#line 136 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 137 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Parent);

				
	#line default
	#line hidden
	#line 138 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine(); 

	#line default
	#line hidden
	#line 139 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("WHERE ");

	#line default
	#line hidden
	#line 140 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 141 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Parent);

				
	#line default
	#line hidden
	#line 142 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".Relation_");

	#line default
	#line hidden
	#line 143 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(r.First().Name));

	#line default
	#line hidden
	#line 144 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" IN \r\n(SELECT ");

	#line default
	#line hidden
	#line 145 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Target);

				
	#line default
	#line hidden
	#line 146 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid FROM ");

	#line default
	#line hidden
	#line 147 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 148 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(r.First().Target);

				
	#line default
	#line hidden
	#line 149 "Database\\StringTemplates\\DataTemplates.tt"
	 this.Write(" \r\n"); 
			if (r.Skip(1).Count() > 0) {
					foreach(var path in r.Skip(1))
				{

	#line default
	#line hidden
	#line 151 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INNER JOIN ");

	#line default
	#line hidden
	#line 152 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(path.Target);

							
	#line default
	#line hidden
	#line 153 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ON ");

	#line default
	#line hidden
	#line 154 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(path.Parent);

							
	#line default
	#line hidden
	#line 155 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 156 "Database\\StringTemplates\\DataTemplates.tt"
	 this.RelationName(path); 

	#line default
	#line hidden
	#line 157 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" = ");

	#line default
	#line hidden
	#line 158 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(path.Target);

							
	#line default
	#line hidden
	#line 159 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 160 "Database\\StringTemplates\\DataTemplates.tt"
	 this.TableName(path.Target); 

	#line default
	#line hidden
	#line 161 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid ");

	#line default
	#line hidden
	#line 162 "Database\\StringTemplates\\DataTemplates.tt"
	 if (path != r.Last()) { 

	#line default
	#line hidden
	#line 163 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ");

	#line default
	#line hidden
	#line 164 "Database\\StringTemplates\\DataTemplates.tt"
	 }
				}
	#line default
	#line hidden
	#line 165 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine();
			}
	#line default
	#line hidden
	#line 166 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("WHERE ");

	#line default
	#line hidden
	#line 167 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 168 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 169 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 170 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 171 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid = @");

	#line default
	#line hidden
	#line 172 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 173 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid )\r\n\t");

	#line default
	#line hidden
	#line 174 "Database\\StringTemplates\\DataTemplates.tt"
if (r != relationDependencyPath.Last()) { 

	#line default
	#line hidden
	#line 175 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" go ");

	#line default
	#line hidden
	#line 176 "Database\\StringTemplates\\DataTemplates.tt"
	 
				}
			}
	#line default
	#line hidden
	#line 177 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine(); 
		} 

	#line default
	#line hidden
	#line 178 "Database\\StringTemplates\\DataTemplates.tt"
	 		this.GO(); this.WriteLine(); 

	#line default
	#line hidden
	#line 179 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("DELETE FROM ");

	#line default
	#line hidden
	#line 180 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 181 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 182 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 183 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("] WHERE ");

	#line default
	#line hidden
	#line 184 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 185 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid = @");

	#line default
	#line hidden
	#line 186 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 187 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid;");

	#line default
	}

	public void DeleteMultiple(string schema, ModelEntityBase entity)
    {

	#line default
	#line hidden
	#line 191 "Database\\StringTemplates\\DataTemplates.tt"
	 if (entity.IsDataSynced) { 

	#line default
	#line hidden
	#line 192 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INSERT INTO ");

	#line default
	#line hidden
	#line 193 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 194 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead]( [SYS_DeadUuid], [Relation_SYS_DeadEntity], [SYS_DeletionDate], [CreationVersion], [LastUpdateVersion], [CurrentSyncSource])\r\nSELECT P.ElementUuid, \'");

	#line default
	#line hidden
	#line 195 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.ElementGuid));

	#line default
	#line hidden
	#line 196 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\', ");

	#line default
	#line hidden
	#line 197 "Database\\StringTemplates\\DataTemplates.tt"
 this.InsertDeletionDate(); 

	#line default
	#line hidden
	#line 198 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", D.CreationVersion, @version, @SyncSource\r\nFROM ");

	#line default
	#line hidden
	#line 199 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 200 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 201 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 202 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("] D INNER JOIN @DeleteParameterTable P on D.");

	#line default
	#line hidden
	#line 203 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 204 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid = P.ElementUuid\r\nWHERE P.ElementUuid NOT IN ( SELECT SYS_DeadUuid FROM ");

	#line default
	#line hidden
	#line 205 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 206 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead] )");

	#line default
	#line hidden
	#line 207 "Database\\StringTemplates\\DataTemplates.tt"
 } 

	#line default
	#line hidden
	#line 208 "Database\\StringTemplates\\DataTemplates.tt"
 		this.GO(); this.WriteLine(); 

	#line default
	#line hidden
	#line 209 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("DELETE FROM ");

	#line default
	#line hidden
	#line 210 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 211 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 212 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 213 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("] \r\nWHERE ");

	#line default
	#line hidden
	#line 214 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 215 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid IN ( SELECT ElementUuid FROM @DeleteParameterTable );");

	#line default
	}

	public void DependencyHierarchy(string schema, DependencyHierarchy it)
		{
			foreach (var kvp in it.DependentModelEntities)
			{

	#line default
	#line hidden
	#line 219 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INNER JOIN ");

	#line default
	#line hidden
	#line 220 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(kvp.Key.Target);

							
	#line default
	#line hidden
	#line 221 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ON ");

	#line default
	#line hidden
	#line 222 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(kvp.Key.Parent);

							
	#line default
	#line hidden
	#line 223 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 224 "Database\\StringTemplates\\DataTemplates.tt"
	 this.RelationName(kvp.Key); 

	#line default
	#line hidden
	#line 225 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" = ");

	#line default
	#line hidden
	#line 226 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.SchemaTemplate(schema);

								this.TableName(kvp.Key.Target);

							
	#line default
	#line hidden
	#line 227 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(".");

	#line default
	#line hidden
	#line 228 "Database\\StringTemplates\\DataTemplates.tt"
	
						this.TableName(kvp.Key.Target);

							
	#line default
	#line hidden
	#line 229 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid\r\n");

	#line default
	#line hidden
	#line 230 "Database\\StringTemplates\\DataTemplates.tt"
	}
		}

	public void TenantDatabaseVersion(string schema)
	{

	#line default
	#line hidden
	#line 233 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT [SYS_CurrentVersion], [SYS_ReplicaUuid], [SYS_ServerReplicaId], [SYS_MaxPeriodWithoutSync] FROM ");

	#line default
	#line hidden
	#line 234 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 235 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncConfig]");

	#line default
	}

	public void UserTables(string schema)
	{

	#line default
	#line hidden
	#line 238 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT [SYS_EntityName] FROM ");

	#line default
	#line hidden
	#line 239 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 240 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Entity] WHERE SYS_Ownership = \'User\'");

	#line default
	}

	public void SystemTables(string schema)
	{

	#line default
	#line hidden
	#line 243 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT [SYS_EntityName] FROM ");

	#line default
	#line hidden
	#line 244 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 245 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Entity] WHERE SYS_Ownership = \'System\'");

	#line default
	}

	public void GetCurrentVersion(string schema)
	{

	#line default
	#line hidden
	#line 248 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT [SYS_CurrentVersion] FROM ");

	#line default
	#line hidden
	#line 249 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 250 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncConfig] With (UpdLock)");

	#line default
	}

	public void SetCurrentVersion(string schema)
	{

	#line default
	#line hidden
	#line 253 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 254 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 255 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncConfig] SET SYS_CurrentVersion = @currentTime");

	#line default
	}

	public void SetServerReplicaId(string schema)
	{

	#line default
	#line hidden
	#line 258 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 259 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 260 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncConfig] SET SYS_ServerReplicaId = @serverReplicaId");

	#line default
	}

	public void SetLastSentAnchor(string schema)
	{

	#line default
	#line hidden
	#line 263 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 264 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 265 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Entity] SET SYS_LastSentAnchor = @anchor WHERE [SYS_EntityUuid] = @entityUuid");

	#line default
	}

	public void SetLastReceivedAnchor(string schema)
	{

	#line default
	#line hidden
	#line 268 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 269 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 270 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Entity] SET SYS_LastReceivedAnchor = @anchor WHERE [SYS_EntityUuid] = @entityUuid");

	#line default
	}

	public void GetLastSentAnchor(string schema)
	{

	#line default
	#line hidden
	#line 273 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT SYS_LastSentAnchor FROM ");

	#line default
	#line hidden
	#line 274 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 275 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Entity] WHERE [SYS_EntityUuid] = @entityUuid");

	#line default
	}

	public void GetLastReceivedAnchor(string schema)
	{

	#line default
	#line hidden
	#line 278 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT SYS_LastReceivedAnchor FROM ");

	#line default
	#line hidden
	#line 279 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 280 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Entity] WHERE [SYS_EntityUuid] = @entityUuid");

	#line default
	}

	public void InstalledBatches(string schema)
	{

	#line default
	#line hidden
	#line 283 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT SYS_BatchUuid, SYS_Mandatory, Relation_SYS_InstalledFeature FROM ");

	#line default
	#line hidden
	#line 284 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 285 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_InstalledBatch]");

	#line default
	}

	public void AddInstalledBatch(string schema)
	{

	#line default
	#line hidden
	#line 288 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tINSERT INTO ");

	#line default
	#line hidden
	#line 289 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 290 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_InstalledBatch] (SYS_BatchUuid, SYS_Mandatory, Relation_SYS_InstalledFeature) VALUES" +
" (@guid, @mandatory, @feature)");

	#line default
	}

	public void RemoveInstalledBatch(string schema)
	{

	#line default
	#line hidden
	#line 294 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tDELETE FROM ");

	#line default
	#line hidden
	#line 295 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 296 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_InstalledBatch] WHERE [SYS_BatchUuid] = @guid");

	#line default
	}

	public void CheckInstallBatchTableInstalled(string schema)
	{

	#line default
	#line hidden
	#line 299 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = \'SYS_InstalledBatch\' AND ");

	#line default
	#line hidden
	#line 300 "Database\\StringTemplates\\DataTemplates.tt"
	this.IsInSchema(schema); 

	#line default
	}

	public void InstalledFeatures(string schema)
	{

	#line default
	#line hidden
	#line 303 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT [SYS_FeatureUuid] FROM ");

	#line default
	#line hidden
	#line 304 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 305 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_InstalledFeature]");

	#line default
	}

	public void AddInstalledFeature(string schema)
	{

	#line default
	#line hidden
	#line 308 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tINSERT INTO ");

	#line default
	#line hidden
	#line 309 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 310 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_InstalledFeature] ([SYS_FeatureUuid]) VALUES (@guid)");

	#line default
	}

	public void RemoveInstalledFeature(string schema)
	{

	#line default
	#line hidden
	#line 313 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tDELETE FROM ");

	#line default
	#line hidden
	#line 314 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 315 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_InstalledFeature] WHERE [SYS_FeatureUuid] = @guid");

	#line default
	}

	public void ExecuteDatabaseCommandOnServer(string schema, string command, bool isSynced, bool transactionActive)
	{
		if(transactionActive){
	
	#line default
	#line hidden
	#line 316 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("IF @@TRANCOUNT = 0 BEGIN\r\n\tRAISERROR (N\'InvalidTransactionState\', 16, 0)\r\n\tEND\r\n" +
"ELSE BEGIN\r\n");

	#line default
	#line hidden
	#line 320 "Database\\StringTemplates\\DataTemplates.tt"
		 
		}

	#line default
	#line hidden
	#line 321 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("    BEGIN TRANSACTION;\r\n    BEGIN TRY\r\n    DECLARE @version BINARY(8)\r\n");

	#line default
	#line hidden
	#line 324 "Database\\StringTemplates\\DataTemplates.tt"
	
		if(isSynced)
		{
this.Write("SELECT @version = [SYS_CurrentVersion] + 1 FROM ");
			this.SchemaTemplate(schema);
this.Write("[SYS_SyncConfig] With (UpdLock);");
		}
		else
		{
this.Write("SELECT @version = 0");
		}
		this.WriteLine();
		this.Write(this.ToStringHelper.ToStringWithCulture(command));
		this.WriteLine();
		this.WriteLine();
		if(isSynced)
		{
this.Write("UPDATE ");
			this.SchemaTemplate(schema);
this.Write("[SYS_SyncConfig] SET SYS_CurrentVersion = @version;");
			this.WriteLine();
		}

	#line default
	#line hidden
	#line 324 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("    COMMIT TRANSACTION;\r\n    SELECT @version as CurrentVersion;\r\n    END TRY\r\n" +
"    BEGIN CATCH\r\n    IF @@TRANCOUNT > 0 BEGIN\r\n    \tROLLBACK TRANSACTION;\r\n    END\r\n" +
"    \r\n    DECLARE @ErrorMessage NVARCHAR(2048);\r\n    DECLARE @ErrorSeverity INT;\r\n" +
"    DECLARE @ErrorState INT;\r\n    SELECT @ErrorMessage = LTRIM(STR(ERROR_NUMBER())) + \': \' + ERROR_MESSAGE(), " +
"@ErrorSeverity = ERROR_SEVERITY(), @ErrorState = ERROR_STATE()\r\n    \tRAISERROR( @ErrorMessage, @ErrorSeverity, @ErrorState );\r\n" +
"    END CATCH\r\n\t");

	#line default
	#line hidden
	#line 339 "Database\\StringTemplates\\DataTemplates.tt"
	 if(transactionActive){ 

	#line default
	#line hidden
	#line 340 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("END\r\n");

	#line default
	#line hidden
	#line 341 "Database\\StringTemplates\\DataTemplates.tt"
	 } 

	#line default
	#line hidden
	}

	public void AddBlobsToGarbageCollection(string schema, ModelEntityBase entity, BinaryProperty blobProperty, object newBlobGuid)
	{

	#line default
	#line hidden
	#line 343 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INSERT INTO ");

	#line default
	#line hidden
	#line 344 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 345 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_BlobGarbage] ( SYS_ElementUuid, SYS_PropertyUuid, SYS_BlobGarbageUuid )\r\nSELECT \'");

	#line default
	#line hidden
	#line 346 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.ElementGuid));

	#line default
	#line hidden
	#line 347 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\', \'");

	#line default
	#line hidden
	#line 348 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(blobProperty.ElementGuid));

	#line default
	#line hidden
	#line 349 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\', ");

	#line default
	#line hidden
	#line 350 "Database\\StringTemplates\\DataTemplates.tt"
	 this.DatabaseName(blobProperty); 

	#line default
	#line hidden
	#line 351 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" FROM ");

	#line default
	#line hidden
	#line 352 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 353 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 354 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 355 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("]\r\nWHERE ");

	#line default
	#line hidden
	#line 356 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 357 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid = @");

	#line default
	#line hidden
	#line 358 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 359 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid AND ");

	#line default
	#line hidden
	#line 360 "Database\\StringTemplates\\DataTemplates.tt"
	 this.DatabaseName(blobProperty); 

	#line default
	#line hidden
	#line 361 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" IS NOT NULL ");

	#line default
	#line hidden
	#line 362 "Database\\StringTemplates\\DataTemplates.tt"
	 this.WriteLine(); 
		if (newBlobGuid != null)
		{

	#line default
	#line hidden
	#line 364 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("  AND ");

	#line default
	#line hidden
	#line 365 "Database\\StringTemplates\\DataTemplates.tt"
	 this.DatabaseName(blobProperty); 

	#line default
	#line hidden
	#line 366 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" <> \'");

	#line default
	#line hidden
	#line 367 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(newBlobGuid));

	#line default
	#line hidden
	#line 368 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\'");

	#line default
	#line hidden
	#line 369 "Database\\StringTemplates\\DataTemplates.tt"
	
		}
	}

	public void AddBlobsOfObjectsToGarbageCollection(string schema, ModelEntityBase entity, BinaryProperty blobProperty)
	{
	
	#line default
	#line hidden
	#line 373 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INSERT INTO ");

	#line default
	#line hidden
	#line 374 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 375 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_BlobGarbage] ( SYS_ElementUuid, SYS_PropertyUuid, SYS_BlobGarbageUuid )\r\nSELECT \'");

	#line default
	#line hidden
	#line 376 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.ElementGuid));

	#line default
	#line hidden
	#line 377 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\', \'");

	#line default
	#line hidden
	#line 378 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(blobProperty.ElementGuid));

	#line default
	#line hidden
	#line 379 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\', ");

	#line default
	#line hidden
	#line 380 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(blobProperty.Name));

	#line default
	#line hidden
	#line 381 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" FROM ");

	#line default
	#line hidden
	#line 382 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 383 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 384 "Database\\StringTemplates\\DataTemplates.tt"
	
			this.TableName(entity);

				
	#line default
	#line hidden
	#line 385 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("]\r\nWHERE ");

	#line default
	#line hidden
	#line 386 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(blobProperty.Name));

	#line default
	#line hidden
	#line 387 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" IS NOT NULL AND ");

	#line default
	#line hidden
	#line 388 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 389 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid IN ( SELECT ElementUuid FROM @DeleteParameterTable )");

	#line default
	}

	public void GetGarbageBlobs(string schema)
	{

	#line default
	#line hidden
	#line 392 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SELECT TOP (100) SYS_ElementUuid, SYS_PropertyUuid, SYS_BlobGarbageUuid \r\nFROM ");

	#line default
	#line hidden
	#line 393 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 394 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_BlobGarbage];");

	#line default
	}

	public void AddBlobToFetchQueueCommand(string schema)
	{

	#line default
	#line hidden
	#line 397 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("INSERT INTO ");

	#line default
	#line hidden
	#line 398 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 399 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_ChunkFetchQueue] ( SYS_ElementUuid, SYS_PropertyUuid, SYS_Direction, SYS_BlobUuid" +
" )\r\nSELECT @ElementUuid, @PropertyUuid, @Direction, @BlobUuid\r\nWHERE NOT EXISTS " +
"( SELECT 1 FROM ");

	#line default
	#line hidden
	#line 400 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 401 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_ChunkFetchQueue] \r\nWHERE SYS_Direction = @Direction AND SYS_BlobUuid = @BlobUu" +
"id )");

	#line default
	}

	public void GetLastUpdateVersionsOfEntities(string schema, string[] entities)
	{
	
	#line default
	#line hidden
	#line 405 "Database\\StringTemplates\\DataTemplates.tt"
	 foreach(var e in entities) { 

	#line default
	#line hidden
	#line 406 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SELECT \'");

	#line default
	#line hidden
	#line 407 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(e));

	#line default
	#line hidden
	#line 408 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\' as EntityName, MAX(LastUpdateVersion) as LastUpdateVersion FROM ");

	#line default
	#line hidden
	#line 409 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 410 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 411 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(e));

	#line default
	#line hidden
	#line 412 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("]\r\n\t\t\t\t");

	#line default
	#line hidden
	#line 413 "Database\\StringTemplates\\DataTemplates.tt"
	 if (e != entities.Last()) {

	#line default
	#line hidden
	#line 414 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("UNION\r\n");

	#line default
	#line hidden
	#line 415 "Database\\StringTemplates\\DataTemplates.tt"
	 } }

	#line default
	#line hidden
	}

	public void GetVersionInfo(string schema, ModelEntityBase entity)
	{

	#line default
	#line hidden
	#line 418 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SELECT TOP (1) ");

	#line default
	#line hidden
	#line 419 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 420 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid, CreationVersion, LastUpdateVersion\r\nFROM ");

	#line default
	#line hidden
	#line 421 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 422 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 423 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 424 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("]\r\nWHERE ");

	#line default
	#line hidden
	#line 425 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));

	#line default
	#line hidden
	#line 426 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid = @ObjectUuid\r\n");

	#line default
	}

	public void GetVersionInfoOfDead(string schema)
	{
	
	#line default
	#line hidden
	#line 429 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SELECT TOP (1) ");

	#line default
	#line hidden
	#line 430 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 431 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Dead.CreationVersion as CreationVersion, ");

	#line default
	#line hidden
	#line 432 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 433 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Dead.LastUpdateVersion as LastUpdateVersion\r\nFROM ");

	#line default
	#line hidden
	#line 434 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 435 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Dead\r\nLEFT JOIN ");

	#line default
	#line hidden
	#line 436 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 437 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Entity ON ");

	#line default
	#line hidden
	#line 438 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 439 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Entity.SYS_EntityUuid = ");

	#line default
	#line hidden
	#line 440 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 441 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Dead.Relation_SYS_DeadEntity\r\nWHERE (");

	#line default
	#line hidden
	#line 442 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 443 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Dead.SYS_DeadUuid = @ObjectUuid)\r\nAND (");

	#line default
	#line hidden
	#line 444 "Database\\StringTemplates\\DataTemplates.tt"
this.SchemaTemplate(schema); 

	#line default
	#line hidden
	#line 445 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SYS_Dead.Relation_SYS_DeadEntity = @ModelElementUuid)\r\n");

	#line default
	}

	public void GetBlobsFromFetchQueueCommand(string schema)
	{

	#line default
	#line hidden
	#line 448 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("SELECT SYS_ElementUuid, SYS_PropertyUuid, SYS_Direction, SYS_BlobUuid\r\nFROM ");

	#line default
	#line hidden
	#line 449 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 450 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_ChunkFetchQueue] \r\nWHERE SYS_Direction = @Direction");

	#line default
	}

	public void RemoveBlobsFromFetchQueueCommand(string schema)
	{

	#line default
	#line hidden
	#line 453 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("DELETE FROM ");

	#line default
	#line hidden
	#line 454 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 455 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_ChunkFetchQueue] \r\nWHERE SYS_Direction = @Direction AND SYS_BlobUuid = @BlobUu" +
"id");

	#line default
	}

	public void AttachClient(string schema)
	{

	#line default
	#line hidden
	#line 458 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tINSERT INTO ");

	#line default
	#line hidden
	#line 459 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 460 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient] ([SYS_ClientReplicaId], [SYS_Device], [SYS_InitialSync], [SYS_LastSy" +
"ncAttempt], [SYS_LastSuccessfulSync], [SYS_IsDeprecated], [SYS_ClientVersion]) \r\n" +
"\tVALUES (@clientReplicaId, @device, @initialSync, @syncAttempt, ");

	#line default
	#line hidden
	#line 461 "Database\\StringTemplates\\DataTemplates.tt"
	  this.InsertSyncDate(); 

	#line default
	#line hidden
	#line 462 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", @detached, @clientVersion)");

	#line default
	}

	public void DetachClient(string schema)
	{

	#line default
	#line hidden
	#line 465 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 466 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 467 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tSET [SYS_IsDeprecated] = 1\r\n\tWHERE [SYS_Device] = @device");

	#line default
	}

	public void UpdateSyncClientSuccessful(string schema)
	{

	#line default
	#line hidden
	#line 470 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 471 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 472 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tSET [SYS_LastSuccessfulSync] = ");

	#line default
	#line hidden
	#line 473 "Database\\StringTemplates\\DataTemplates.tt"
	 this.InsertSyncDate(); 

	#line default
	#line hidden
	#line 474 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(",\r\n\tSYS_ClientVersion = @clientVersion\r\n\tWHERE [SYS_ClientReplicaId] = @client" +
"ReplicaId\r\n\tAND [SYS_Device] = @device");

	#line default
	}

	public void UpdateSyncClientUnSuccessful(string schema)
	{

	#line default
	#line hidden
	#line 477 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 478 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 479 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tSET SYS_ClientVersion = @clientVersion\r\n\tWHERE [SYS_ClientRep" +
"licaId] = @clientReplicaId\r\n\tAND [SYS_Device] = @device");

	#line default
	}

	public void UpdateSyncClientLastSyncAttempt(string schema)
	{

	#line default
	#line hidden
	#line 482 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 483 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 484 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tSET [SYS_LastSyncAttempt] = ");

	#line default
	#line hidden
	#line 485 "Database\\StringTemplates\\DataTemplates.tt"
	 this.InsertSyncDate(); 

	#line default
	#line hidden
	#line 486 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(",\r\n\tSYS_ClientVersion = @clientVersion\r\n\tWHERE [SYS_ClientReplicaId] = @client" +
"ReplicaId\r\n\tAND [SYS_Device] = @device");

	#line default
	}

	public void UpdateSyncClientLastSuccessfulUpload(string schema)
	{

	#line default
	#line hidden
	#line 489 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tUPDATE ");

	#line default
	#line hidden
	#line 490 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 491 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tSET [SYS_LastSuccessfulUpload] = ");

	#line default
	#line hidden
	#line 492 "Database\\StringTemplates\\DataTemplates.tt"
	 this.InsertSyncDate(); 

	#line default
	#line hidden
	#line 493 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tWHERE [SYS_ClientReplicaId] = @clientReplicaId\r\n\tAND [SYS_Device] = @device");

	#line default
	}

	public void InsertSyncDate() 
	{ 
		#line default
	#line hidden
	#line 496 "Database\\StringTemplates\\DataTemplates.tt"
		var t = new SqlInsertSyncDateTemplate(this.Dialect); 
		t.InsertSyncDate();
		this.Write(t.TransformText()); 
	#line default
	#line hidden
	#line 497 "Database\\StringTemplates\\DataTemplates.tt"
	 } 

	#line default
	#line hidden
	#line 498 "Database\\StringTemplates\\DataTemplates.tt"
	 public void InsertDeletionDate() 
	{ 
		#line default
	#line hidden
	#line 499 "Database\\StringTemplates\\DataTemplates.tt"
		var t = new SqlInsertSyncDateTemplate(this.Dialect); 
		t.InsertDeletionDate();
		this.Write(t.TransformText()); 
	#line default
	#line hidden
	#line 500 "Database\\StringTemplates\\DataTemplates.tt"
	 } 

	public void GetActiveSyncClient(string schema)
	{

	#line default
	#line hidden
	#line 502 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT [SYS_ClientReplicaId], [SYS_Device], [SYS_InitialSync], [SYS_LastSuccessful" +
"Sync], [SYS_IsDeprecated], [SYS_ClientVersion] \r\n\tFROM ");

	#line default
	#line hidden
	#line 503 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 504 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tWHERE [SYS_Device] = @device\r\n\tAND [SYS_IsDeprecated] = 0");

	#line default
	}

	public void GetDeprecatedSyncClient(string schema)
	{

	#line default
	#line hidden
	#line 507 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT [SYS_ClientReplicaId], [SYS_Device], [SYS_InitialSync], [SYS_LastSuccessful" +
"Sync], [SYS_IsDeprecated], [SYS_ClientVersion] \r\n\tFROM ");

	#line default
	#line hidden
	#line 508 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 509 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tWHERE [SYS_Device] = @device\r\n\tAND [SYS_ClientReplicaId] = @cl" +
"ientReplicaId\r\n\tAND [SYS_IsDeprecated] = 1");

	#line default
	}

	public void GetSyncPeriodInfo(string schema)
	{

	#line default
	#line hidden
	#line 512 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT cli.[SYS_LastSuccessfulSync], SYSUTCDATETIME() as \'CurrentTime\',\tcfg.[SYS_Ma" +
"xPeriodWithoutSync]\r\n\tFROM ");

	#line default
	#line hidden
	#line 513 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 514 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncConfig] cfg\r\n\tJOIN ");

	#line default
	#line hidden
	#line 515 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 516 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient] cli on cli.[SYS_Device] = @device and cli.[SYS_IsDeprecated] = 0");

	#line default
	}


	public void GetLatestSuccessfulSyncDateOverAllClients(string schema)
	{

	#line default
	#line hidden
	#line 519 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tSELECT MIN([SYS_LastSuccessfulSync]) as LastSuccessfulSync\r\n\tFROM ");

	#line default
	#line hidden
	#line 520 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 521 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncClient]\r\n\tWHERE [SYS_IsDeprecated] = 0");

	#line default
	}

	public void CleanupGraveyard(string schema, bool serverGeneratedTime)
	{
		if(serverGeneratedTime){

	#line default
	#line hidden
	#line 523 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tDECLARE @deletionDate datetime2;\r\n\tSELECT @deletionDate = DATEADD(day, -[SYS_Max" +
"PeriodWithoutSync], SYSUTCDATETIME()) FROM ");

	#line default
	#line hidden
	#line 524 "Database\\StringTemplates\\DataTemplates.tt"
	
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 525 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_SyncConfig];\r\n");

	#line default
	#line hidden
	#line 526 "Database\\StringTemplates\\DataTemplates.tt"
 }

	#line default
	#line hidden
	#line 527 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\tDELETE FROM ");

	#line default
	#line hidden
	#line 528 "Database\\StringTemplates\\DataTemplates.tt"
	 
		this.SchemaTemplate(schema);

	#line default
	#line hidden
	#line 529 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[SYS_Dead]\r\n\tWHERE [SYS_DeletionDate] IS NOT NULL\r\n\tAND [SYS_DeletionDate] <= @" +
"deletionDate");

	#line default
	}

	public void IsInSchema(string schema) 
	{ 
		#line default
	#line hidden
	#line 532 "Database\\StringTemplates\\DataTemplates.tt"
		var t = new SqlIsInSchemaTemplate(this.Dialect); 
		t.IsInSchema(schema);
		this.Write(t.TransformText()); 
	#line default
	#line hidden
	#line 533 "Database\\StringTemplates\\DataTemplates.tt"
	 } 

	#line default
	#line hidden
	#line 534 "Database\\StringTemplates\\DataTemplates.tt"
	

    public void ReadLocalizedTextValues(string schema, EntityObject entityObject, Culture[] cultures)
    {
		if(entityObject != null && cultures != null && cultures.Any())
		{

	#line default
	#line hidden
	#line 537 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" SELECT ");

	#line default
	#line hidden
	#line 538 "Database\\StringTemplates\\DataTemplates.tt"

				IEnumerable<TextProperty> localizedTextProperties = entityObject.Entity.Properties.OfType<TextProperty>().Where(p => p.IsLocalized);
				foreach( TextProperty property in localizedTextProperties)
				{
					foreach ( Culture culture in cultures)
					{

	#line default
	#line hidden
	#line 542 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ");

	#line default
	#line hidden
	#line 543 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(property.Name));

	#line default
	#line hidden
	#line 544 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("_");

	#line default
	#line hidden
	#line 545 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(culture.DatabaseName));

	#line default
	#line hidden
	#line 546 "Database\\StringTemplates\\DataTemplates.tt"
	
						if (culture != cultures.Last()){

	#line default
	#line hidden
	#line 547 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(",");

	#line default
	#line hidden
	#line 548 "Database\\StringTemplates\\DataTemplates.tt"
	
						}
					}

					if (property != localizedTextProperties.Last()){

	#line default
	#line hidden
	#line 551 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(",");

	#line default
	#line hidden
	#line 552 "Database\\StringTemplates\\DataTemplates.tt"
	
					}
				}

	#line default
	#line hidden
	#line 553 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" FROM ");

	#line default
	#line hidden
	#line 554 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 555 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 556 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.TableName(entityObject.Entity);

				
	#line default
	#line hidden
	#line 557 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("]\r\n\t\t\t\tWHERE [");

	#line default
	#line hidden
	#line 558 "Database\\StringTemplates\\DataTemplates.tt"
	
					this.TableName(entityObject.Entity);

					
	#line default
	#line hidden
	#line 559 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid] = \'");

	#line default
	#line hidden
	#line 560 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entityObject.ObjectUuid));

	#line default
	#line hidden
	#line 561 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("\'");

	#line default
	#line hidden
	#line 562 "Database\\StringTemplates\\DataTemplates.tt"
	
				}
			}

	public void StoreLocalizedTextValues(string schema, EntityObject entityObject)
	{
		if(entityObject != null && entityObject.LocalizedPropertyValues != null)
		{
	
	#line default
	#line hidden
	#line 567 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" UPDATE ");

	#line default
	#line hidden
	#line 568 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.SchemaTemplate(schema);

				
	#line default
	#line hidden
	#line 569 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("[");

	#line default
	#line hidden
	#line 570 "Database\\StringTemplates\\DataTemplates.tt"
	
				this.TableName(entityObject.Entity);

				
	#line default
	#line hidden
	#line 571 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("]\r\nSET ");

	#line default
	#line hidden
	#line 572 "Database\\StringTemplates\\DataTemplates.tt"

				var localizedPropertyValues = entityObject.LocalizedPropertyValues.Values;
				foreach(var property in localizedPropertyValues){
					foreach(var localization in property.Localizations.Values){

	#line default
	#line hidden
	#line 574 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" ");

	#line default
	#line hidden
	#line 575 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(property.Property.Name));

	#line default
	#line hidden
	#line 576 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("_");

	#line default
	#line hidden
	#line 577 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(localization.Culture.DatabaseName));

	#line default
	#line hidden
	#line 578 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" = @");

	#line default
	#line hidden
	#line 579 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(property.Property.Name));

	#line default
	#line hidden
	#line 580 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("_");

	#line default
	#line hidden
	#line 581 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(localization.Culture.DatabaseName));

	#line default
	#line hidden
	#line 582 "Database\\StringTemplates\\DataTemplates.tt"
	
						if(localization != property.Localizations.Values.Last())
						{

	#line default
	#line hidden
	#line 584 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", ");

	#line default
	#line hidden
	#line 585 "Database\\StringTemplates\\DataTemplates.tt"
	 }
					}
					if(property != localizedPropertyValues.Last()){

	#line default
	#line hidden
	#line 587 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(", ");

	#line default
	#line hidden
	#line 588 "Database\\StringTemplates\\DataTemplates.tt"
	 }
				}

	#line default
	#line hidden
	#line 589 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(" WHERE [");

	#line default
	#line hidden
	#line 590 "Database\\StringTemplates\\DataTemplates.tt"
	
					this.TableName(entityObject.Entity);

					
	#line default
	#line hidden
	#line 591 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid] = @");

	#line default
	#line hidden
	#line 592 "Database\\StringTemplates\\DataTemplates.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(entityObject.Entity.Name));

	#line default
	#line hidden
	#line 593 "Database\\StringTemplates\\DataTemplates.tt"
this.Write("Uuid");

	#line default
	#line hidden
	#line 594 "Database\\StringTemplates\\DataTemplates.tt"
	
			}
		}

	#line default
	#line hidden
	}
}
