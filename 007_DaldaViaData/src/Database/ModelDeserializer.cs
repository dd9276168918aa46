/*
 * Builds an in-memory Model from a set of raw tables that a subclass loads. DeserializeModel asks
 * the abstract LoadModelData for a ModelTables bundle, then DeserializeModelFromTables walks the
 * tables in a fixed order: entities first, then properties, actions, entity views, relations,
 * validation rules, interfaces, named sets, permissions, triggers and cultures. Later steps find
 * elements made by earlier ones by name or Guid, so the order matters. Row cells are reached
 * through column indexes from DeserializeDataTableOrdinals, enum values are parsed from their
 * text, and each element gets its version data from SetVersionInfo. Serialized blobs such as
 * conditions, parameters and bindings go through DataContractSerializer in ReadObject, and
 * DeserializePropertyXML widens a property table by unpacking its SYS_PropertyMetadata XML into
 * typed columns that ReadAdditionalProperties reads later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.Data.Sync;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Shared base for model loaders: subclasses only supply the tables through LoadModelData,
    /// while all the row-to-element mapping below is common code.
    /// </summary>
    abstract class ModelDeserializer
    {
        /// <summary>
        /// Supplies every table that DeserializeModelFromTables reads; the Guid-to-bool callback is
        /// handed through unchanged from DeserializeModel. The consumers below read rows from each
        /// returned table without null checks, except LogicalRelationsTable, which is opened only
        /// when the relations table holds at least one logical relation.
        /// </summary>
        protected internal abstract ModelDeserializer.ModelTables LoadModelData(Func<Guid, bool> hasBatchInstalled);
        /// <summary>
        /// Parses a DataContract-style XML array of AssemblyBinding and keeps only the first
        /// entry's Name, ClassName and MethodName. DeserializeTrigger uses it when ReadObject fails
        /// on a trigger binding. If no AssemblyBinding element exists, First throws
        /// InvalidOperationException; if a child element is missing, Element returns null and
        /// reading Value throws NullReferenceException.
        /// </summary>
        internal static AssemblyBinding DeserializeLegacyAssemblyBinding(string bindingString)
        {
            // The string is encoded as UTF-16 bytes so that XDocument.Load can read it from a
            // stream; the stream is disposed once the three values have been copied out.
            using (MemoryStream s = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(bindingString)))
            {
                XNamespace actionsNamespace = "http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel.Actions";
                // Elements on the document matches only the root, so the root itself must be
                // ArrayOfAssemblyBinding in the actions namespace; any other root yields an empty
                // sequence and First throws.
                var xml = XDocument.Load(s).Elements(actionsNamespace + "ArrayOfAssemblyBinding").Elements(actionsNamespace + "AssemblyBinding").First();

                // Name is looked up in the data model namespace, unlike ClassName and MethodName,
                // which use the actions namespace; asking for an element in the wrong namespace
                // finds nothing.
                XNamespace dataModelNamespace = "http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel";
                var name = xml.Element(dataModelNamespace + "Name").Value;
                var className = xml.Element(actionsNamespace + "ClassName").Value;
                var methodName = xml.Element(actionsNamespace + "MethodName").Value;
                return new AssemblyBinding() { Name = name, ClassName = className, MethodName = methodName };
            }

        }
        /// <summary>
        /// Fills the given Model, or a new one when target is null, and returns that same instance.
        /// The collections of an existing target are not cleared first: every step below adds to
        /// them, and DeserializeEntities overwrites LocalModelVersion only when the entity table
        /// has at least one row.
        /// </summary>
        internal Model DeserializeModel(Func<Guid, bool> hasBatchInstalled, Model target = null)
        {
            target = target ?? new Model();
            // Table loading happens first and in full, so a failing load leaves the target
            // untouched; a failure during the mapping below can leave it partly filled.
            ModelTables tables = LoadModelData(hasBatchInstalled);
            this.DeserializeModelFromTables(target, tables);
            return target;
        }

        /// <summary>
        /// Returns a new table with all columns of the raw table plus 19 appended columns filled
        /// from each row's SYS_PropertyMetadata XML. The raw table is only read. None of the
        /// appended names may already be a column of the raw table, because Dictionary.Add would
        /// throw ArgumentException on the duplicate key. ReadAdditionalProperties later reads
        /// exactly these appended columns by name.
        /// </summary>
        protected static SlimDataTable DeserializePropertyXML(SlimDataTable rawDataTable)
        {
            #region calculate target DataTable layout
            // Ordinal of the XML column whose content is unpacked row by row below.
            int OrdinalProptertyMetadata = rawDataTable.GetOrdinal("SYS_PropertyMetadata");
            var targetOrdinals = new Dictionary<string, int>();
            // The ordinal map is copied into a fresh dictionary, so adding the new columns does
            // not touch the raw table's own map.
            foreach (var entry in rawDataTable.Ordinals)
            {
                targetOrdinals.Add(entry.Key, entry.Value);
            }
            var baseColumnCount = rawDataTable.MaxOrdinal;
            string[] newItems = new string[]
            {
                "MaxStorageSize",
                "ValidationScript",
                "DefaultValueExpression",
                "EvaluateDefaultValueExpression",
                "Precision",
                "Scale",
                "FormatPattern",
                "Formula",
                "ShowTime",
                "ContentProcessing",
                "StorageType",
                "FractionalSecondsPrecision",
                "FileNameColumn",
                "FileMimeTypeColumn",
                "FileSizeColumn",
                "MaxFileSizeInKB",
                "AllowedMimeTypes",
                "AllowedExtensions",
                "isLocalized"
            };
            // Each new column takes the current entry count as its ordinal, so the new columns are
            // appended in list order. Example: with 10 raw columns at 0 to 9, MaxStorageSize gets
            // 10, ValidationScript 11 and isLocalized 28. This lines up only when the raw ordinals
            // run densely from 0.
            foreach (var item in newItems)
            {
                targetOrdinals.Add(item, targetOrdinals.Count);
            }
            // All target ordinals are fetched once here, so the row loop fills cells by index
            // instead of doing 19 dictionary lookups per row.
            var MaxStorageSizeOrdinal = targetOrdinals["MaxStorageSize"];
            var ValidationScriptOrdinal = targetOrdinals["ValidationScript"];
            var DefaultValueExpressionOrdinal = targetOrdinals["DefaultValueExpression"];
            var EvaluateDefaultValueExpressionOrdinal = targetOrdinals["EvaluateDefaultValueExpression"];
            var PrecisionOrdinal = targetOrdinals["Precision"];
            var ScaleOrdinal = targetOrdinals["Scale"];
            var FormatPatternOrdinal = targetOrdinals["FormatPattern"];
            var FormulaOrdinal = targetOrdinals["Formula"];
            var ShowTimeOrdinal = targetOrdinals["ShowTime"];
            var ContentProcessingOrdinal = targetOrdinals["ContentProcessing"];
            var StorageTypeOrdinal = targetOrdinals["StorageType"];
            var FractionalSecondsPrecisionOrdinal = targetOrdinals["FractionalSecondsPrecision"];
            var FileNameColumnOrdinal = targetOrdinals["FileNameColumn"];
            var FileMimeTypeColumnOrdinal = targetOrdinals["FileMimeTypeColumn"];
            var FileSizeColumnOrdinal = targetOrdinals["FileSizeColumn"];
            var MaxFileSizeInKBOrdinal = targetOrdinals["MaxFileSizeInKB"];
            var AllowedMimeTypesOrdinal = targetOrdinals["AllowedMimeTypes"];
            var AllowedExtensionsOrdinal = targetOrdinals["AllowedExtensions"];
            var isLocalizedOrdinal = targetOrdinals["isLocalized"];

            #endregion

            var mgr = new XmlNamespaceManager(new NameTable());
            mgr.AddNamespace("TCN", "http://schemas.datacontract.org/2004/07/DaldaVia.Data.DataModel");

            // The byte order mark as a character; when the stored text begins with it, that one
            // character is cut off so the text handed to XmlReader starts at the markup.
            var UTF8ByteOrderMark = (char)0xFEFF;
            // Collects the widened rows; they become the object[][] of the returned table.
            var targetTable = new List<object[]>();
            for (int i = 0; i < rawDataTable.RowCount; i++)
            {
                #region prepare metadata reading

                // The metadata text must be non-empty, because xml[0] on an empty string throws
                // IndexOutOfRangeException.
                var xml = rawDataTable.GetValue<string>(i, OrdinalProptertyMetadata);
                if (xml[0] == UTF8ByteOrderMark)
                {
                    xml = xml.Substring(1);
                }

                // Every value starts as DBNull, which ReadAdditionalProperties reads as "leave the
                // property's own default", except isLocalized, which starts as false so a row
                // without it gets false rather than DBNull.
                object MaxStorageSizeValue = DBNull.Value;
                object PrecisionValue = DBNull.Value;
                object ScaleValue = DBNull.Value;
                object MaxFileSizeInKBValue = DBNull.Value;
                object FractionalSecondsPrecisionValue = DBNull.Value;
                object ShowTimeValue = DBNull.Value;
                object isLocalizedValue = false;
                object defaultValueExpressionValue = DBNull.Value;
                object evaluateDefaultValueExpressionValue = DBNull.Value;
                object FormatPatternValue = DBNull.Value;
                object FormulaValue = DBNull.Value;
                object ContentProcessingValue = DBNull.Value;
                object StorageTypeValue = DBNull.Value;
                object FileNameColumnValue = DBNull.Value;
                object FileMimeTypeColumnValue = DBNull.Value;
                object FileSizeColumnValue = DBNull.Value;
                object AllowedMimeTypesValue = DBNull.Value;
                object AllowedExtensionsValue = DBNull.Value;
                #endregion

                // Each row gets its own reader over its own string; both are disposed before the
                // row is assembled.
                using (StringReader stringReader = new StringReader(xml))
                using (XmlReader reader = XmlReader.Create(stringReader))
                {
                    // After this first Read the reader sits on the first node of the text, and the
                    // attribute pass below reads that node's attributes as values.
                    reader.Read(); //throw away second nodeType 'None' node?

                    // Values may be written as attributes of the first node. Names are matched
                    // case-sensitively, so the two expression entries must start with a lower-case
                    // letter while most others start upper-case. int.Parse and bool.Parse throw
                    // FormatException on bad text, and unknown attribute names are ignored.
                    // AllowedMimeTypes and AllowedExtensions are never taken from attributes.
                    if (reader.HasAttributes)
                    {
                        while (reader.MoveToNextAttribute())
                        {
                            switch (reader.Name)
                            {
                                case "MaxStorageSize":
                                    MaxStorageSizeValue = int.Parse(reader.Value);
                                    break;
                                case "Precision":
                                    PrecisionValue = int.Parse(reader.Value);
                                    break;
                                case "Scale":
                                    ScaleValue = int.Parse(reader.Value);
                                    break;
                                case "MaxFileSizeInKB":
                                    MaxFileSizeInKBValue = int.Parse(reader.Value);
                                    break;
                                case "FractionalSecondsPrecision":
                                    FractionalSecondsPrecisionValue = int.Parse(reader.Value);
                                    break;
                                case "ShowTime":
                                    ShowTimeValue = bool.Parse(reader.Value);
                                    break;
                                case "isLocalized":
                                    isLocalizedValue = bool.Parse(reader.Value);
                                    break;
                                case "defaultValueExpression":
                                    defaultValueExpressionValue = reader.Value;
                                    break;
                                case "evaluateDefaultValueExpression":
                                    evaluateDefaultValueExpressionValue = reader.Value;
                                    break;
                                case "FormatPattern":
                                    FormatPatternValue = reader.Value;
                                    break;
                                case "Formula":
                                    FormulaValue = reader.Value;
                                    break;
                                case "ContentProcessing":
                                    ContentProcessingValue = reader.Value;
                                    break;
                                case "StorageType":
                                    StorageTypeValue = reader.Value;
                                    break;
                                case "FileNameColumn":
                                    FileNameColumnValue = reader.Value;
                                    break;
                                case "FileMimeTypeColumn":
                                    FileMimeTypeColumnValue = reader.Value;
                                    break;
                                case "FileSizeColumn":
                                    FileSizeColumnValue = reader.Value;
                                    break;
                            }
                        }
                        // Returns the reader from the last attribute to its element, so the next
                        // Read continues from the element rather than from inside its attribute
                        // list.
                        reader.MoveToElement();
                    }


                    // ReadOuterXml already leaves the reader on the node after the element it
                    // consumed. skipRead makes the loop test skip Read once, so that node is
                    // examined instead of jumped over.
                    bool skipRead = false;
                    // When skipRead is true the || short-circuits and Read is not called; the flag
                    // is cleared at once so later rounds read normally.
                    while (skipRead || reader.Read())
                    {
                        skipRead = false;
                        // Only non-empty start elements are handled; an empty element such as a
                        // self-closing tag has no text child, so its value stays at the default
                        // set above. Elements given as children are matched with the same
                        // case-sensitive names as the attributes, and a child element overrides an
                        // attribute of the same name read earlier.
                        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                        {
                            switch (reader.Name)
                            {
                                // Read steps into the element's text node, whose Value is then
                                // parsed. The continue inside a switch targets the enclosing while
                                // loop, so the loop's Read then moves on to the end tag. An
                                // element holding markup instead of text gives a Value that
                                // int.Parse rejects with FormatException.
                                case "MaxStorageSize":
                                    reader.Read();
                                    MaxStorageSizeValue = int.Parse(reader.Value);
                                    continue;
                                case "Precision":
                                    reader.Read();
                                    PrecisionValue = int.Parse(reader.Value);
                                    continue;
                                case "Scale":
                                    reader.Read();
                                    ScaleValue = int.Parse(reader.Value);
                                    continue;
                                case "MaxFileSizeInKB":
                                    reader.Read();
                                    MaxFileSizeInKBValue = int.Parse(reader.Value);
                                    continue;
                                case "FractionalSecondsPrecision":
                                    reader.Read();
                                    FractionalSecondsPrecisionValue = int.Parse(reader.Value);
                                    continue;
                                // bool.Parse ignores case and surrounding white space, so "true"
                                // and "True" both work, while "1" throws FormatException.
                                case "ShowTime":
                                    reader.Read();
                                    ShowTimeValue = bool.Parse(reader.Value);
                                    continue;
                                case "isLocalized":
                                    reader.Read();
                                    isLocalizedValue = bool.Parse(reader.Value);
                                    continue;
                                // The expression and text values are kept as raw strings; nothing
                                // here checks their content.
                                case "defaultValueExpression":
                                    reader.Read();
                                    defaultValueExpressionValue = reader.Value;
                                    continue;
                                case "evaluateDefaultValueExpression":
                                    reader.Read();
                                    evaluateDefaultValueExpressionValue = reader.Value;
                                    continue;
                                case "FormatPattern":
                                    reader.Read();
                                    FormatPatternValue = reader.Value;
                                    continue;
                                case "Formula":
                                    reader.Read();
                                    FormulaValue = reader.Value;
                                    continue;
                                case "ContentProcessing":
                                    reader.Read();
                                    ContentProcessingValue = reader.Value;
                                    continue;
                                case "StorageType":
                                    reader.Read();
                                    StorageTypeValue = reader.Value;
                                    continue;
                                case "FileNameColumn":
                                    reader.Read();
                                    FileNameColumnValue = reader.Value;
                                    continue;
                                case "FileMimeTypeColumn":
                                    reader.Read();
                                    FileMimeTypeColumnValue = reader.Value;
                                    continue;
                                case "FileSizeColumn":
                                    reader.Read();
                                    FileSizeColumnValue = reader.Value;
                                    continue;
                                // ReadOuterXml returns the whole element, its tag and children
                                // included, as one string; ReadAdditionalProperties later parses
                                // that markup and collects the text of each descendant element as
                                // one list entry.
                                case "AllowedMimeTypes":
                                    AllowedMimeTypesValue = reader.ReadOuterXml();
                                    skipRead = true;
                                    // This break only leaves the switch; with skipRead set, the
                                    // loop examines the node that ReadOuterXml left the reader on
                                    // without calling Read.
                                    break;
                                case "AllowedExtensions":
                                    AllowedExtensionsValue = reader.ReadOuterXml();
                                    skipRead = true;
                                    break;
                            }
                        }
                    }
                }

                #region transform row
                // Each new row is as wide as the full widened layout; raw cells are copied at
                // their own positions from 0 up to, but not including, MaxOrdinal.
                var newRow = new object[targetOrdinals.Count];
                for (int o = 0; o < rawDataTable.MaxOrdinal; o++)
                {
                    newRow[o] = rawDataTable.GetValue(i, o);
                }

                // new Columns
                newRow[MaxStorageSizeOrdinal] = MaxStorageSizeValue;
                // ValidationScript is never filled from the metadata: the column exists in the
                // layout and always holds DBNull.
                newRow[ValidationScriptOrdinal] = DBNull.Value;
                newRow[DefaultValueExpressionOrdinal] = defaultValueExpressionValue;
                newRow[EvaluateDefaultValueExpressionOrdinal] = evaluateDefaultValueExpressionValue;
                newRow[PrecisionOrdinal] = PrecisionValue;
                newRow[ScaleOrdinal] = ScaleValue;
                newRow[FormatPatternOrdinal] = FormatPatternValue;
                newRow[FormulaOrdinal] = FormulaValue;
                newRow[ShowTimeOrdinal] = ShowTimeValue;
                newRow[ContentProcessingOrdinal] = ContentProcessingValue;
                newRow[StorageTypeOrdinal] = StorageTypeValue;
                newRow[FractionalSecondsPrecisionOrdinal] = FractionalSecondsPrecisionValue;
                newRow[FileNameColumnOrdinal] = FileNameColumnValue;
                newRow[FileMimeTypeColumnOrdinal] = FileMimeTypeColumnValue;
                newRow[FileSizeColumnOrdinal] = FileSizeColumnValue;
                newRow[MaxFileSizeInKBOrdinal] = MaxFileSizeInKBValue;
                newRow[AllowedMimeTypesOrdinal] = AllowedMimeTypesValue;
                newRow[AllowedExtensionsOrdinal] = AllowedExtensionsValue;
                // isLocalized is false rather than DBNull when the metadata omits it, as set up
                // before the reader ran.
                newRow[isLocalizedOrdinal] = isLocalizedValue;
                #endregion

                targetTable.Add(newRow);
            }
            // The widened ordinal map and the collected rows form the result; each row array holds
            // exactly one cell per entry in that map.
            return new SlimDataTable(targetOrdinals, targetTable.ToArray());
        }

        #region backend to DataModel transformation


        /// <summary>
        /// Maps either the full enum name or its one-letter code to Ownership; for example "s" and
        /// "System" both give Ownership.System. Matching is case-sensitive, and any other text,
        /// including the empty string that DBNull.ToString gives, throws ArgumentException. Several
        /// steps below use Enum.Parse for ownership instead, which does not accept the one-letter
        /// codes.
        /// </summary>
        private static Ownership ParseOwnership(string source)
        {
            switch (source)
            {
                case "ApplicationSpecific":
                case "a":
                    return Ownership.ApplicationSpecific;
                case "User":
                case "u":
                    return Ownership.User;
                case "System":
                case "s":
                    return Ownership.System;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unknown Owernship type {0}", source));
            }
        }

        /// <summary>
        /// Builds one property from a row of the widened property table. It reads the base columns,
        /// creates the subtype chosen by the type-name column, sets the expressions before Name as
        /// the existing note requires, sets the shared fields, fills subtype-specific fields
        /// through ReadAdditionalProperties and finally stamps version data. An unknown type name,
        /// ownership code or enum name throws, which aborts the whole load.
        /// </summary>
        private static ModelProperty DeserializeProperty(SlimDataTable dataTable, object[] row, DeserializeDataTableOrdinals ordinals, string entityName)
        {
            string propertyName = row[ordinals.PropertyNameOrdinal].ToString();
            // The UUID cell must hold a boxed Guid; a string or DBNull makes the cast throw
            // InvalidCastException.
            Guid propertyUuid = (Guid)row[ordinals.PropertyUuidOrdinal];
            string typeName = row[ordinals.PropertyTypeNameOrdinal].ToString();
            string isNullableString = row[ordinals.PropertyIsNullableOrdinal].ToString();
            int length = (int)row[ordinals.PropertyLengthPrecisionOrdinal];
            string invariantFriendlyName = row[ordinals.PropertyInvariantFriendlyName].ToString();
            bool isDefaultDisplayProperty = Convert.ToBoolean(row[ordinals.PropertyIsDefaultDisplayProperty], CultureInfo.InvariantCulture);
            // Enum.Parse is case-sensitive here and accepts enum names or numeric text; empty text
            // throws ArgumentException.
            PersistBehavior persistBehavior = (PersistBehavior)Enum.Parse(typeof(PersistBehavior), row[ordinals.PropertyPersistBehavior].ToString());
            object defaultValueExpression = row[ordinals.PropertyDefaultValueExpression];
            object evaluateDefaultValueExpression = row[ordinals.PropertyEvaluateDefaultValueExpression];
            Ownership ownership = ParseOwnership(row[ordinals.PropertyOwnership].ToString());
            // An empty cell, and DBNull, whose ToString is empty, keeps
            // DefaultAggregateFunction.None instead of calling Enum.Parse.
            DefaultAggregateFunction defaultAggregateFunction = DefaultAggregateFunction.None;
            var defaultAggreateFunctionStr = row[ordinals.PropertyDefaultAggregateFunction].ToString();
            if (!string.IsNullOrEmpty(defaultAggreateFunctionStr))
            {
                defaultAggregateFunction = (DefaultAggregateFunction)Enum.Parse(typeof(DefaultAggregateFunction), defaultAggreateFunctionStr);
            }

            // The concrete subtype decides which extra columns ReadAdditionalProperties applies.
            ModelProperty newProperty = CreateProperty(typeName);

            // DefaultValueExpression and EvaluateDefaultValueExpression have to be set before the Name of the 
            // property in order to avoid adding the path part of the expression to the property's name
            object defaultValueExpressionRow = row[ordinals.PropertyDefaultValueExpression];
            // The direct (string) cast requires the cell to be a string; any other non-null value
            // throws InvalidCastException.
            if (defaultValueExpressionRow != DBNull.Value && defaultValueExpressionRow != null)
            {
                newProperty.DefaultValueExpression = (string)defaultValueExpressionRow;
            }

            object evaluateDefaultValueExpressionRow = row[ordinals.PropertyEvaluateDefaultValueExpression];
            if (evaluateDefaultValueExpressionRow != DBNull.Value && evaluateDefaultValueExpressionRow != null)
            {
                newProperty.EvaluateDefaultValueExpression = (string)evaluateDefaultValueExpressionRow;
            }

            newProperty.Name = propertyName;
            newProperty.ElementGuid = propertyUuid;
            // Convert.ToBoolean on a string accepts only "True" or "False", ignoring case; text
            // such as "1" throws FormatException.
            newProperty.IsNullable = Convert.ToBoolean(isNullableString, CultureInfo.InvariantCulture);
            newProperty.InvariantFriendlyName = invariantFriendlyName;
            newProperty.IsDefaultDisplayProperty = isDefaultDisplayProperty;
            newProperty.PersistBehavior = persistBehavior;
            newProperty.Ownership = ownership;
            newProperty.DefaultAggregateFunction = defaultAggregateFunction;

            // After Name is set, the expressions are assigned a second time, but only when their
            // text is non-empty; an empty string set by the first pass stays as it is.
            if (defaultValueExpression != DBNull.Value && defaultValueExpression != null && !String.IsNullOrEmpty(defaultValueExpression.ToString()))
            {
                newProperty.DefaultValueExpression = defaultValueExpression.ToString();
            }
            if (evaluateDefaultValueExpression != DBNull.Value && evaluateDefaultValueExpression != null && !String.IsNullOrEmpty(evaluateDefaultValueExpression.ToString()))
            {
                newProperty.EvaluateDefaultValueExpression = evaluateDefaultValueExpression.ToString();
            }

            // The extra fields are found by column name, so dataTable must carry the columns
            // appended by DeserializePropertyXML.
            ReadAdditionalProperties(newProperty, dataTable, row);

            // Version data is stamped last, once every other field is in place.
            SetVersionInfo(row, ordinals.PropertyCreationVersion, ordinals.PropertyLastUpdateVersion, ordinals.PropertyCurrentSyncSource, newProperty);

            return newProperty;
        }

        /// <summary>
        /// Copies the subtype-specific values from the widened columns onto the property. Each
        /// is-check is independent rather than an else-if, so a type that matches more than one
        /// class gets every matching block applied in turn. A DBNull cell leaves the field at the
        /// property's own default. The casts expect the boxed types DeserializePropertyXML stores:
        /// int for sizes and precisions, bool for ShowTime and isLocalized, string for the rest.
        /// Each GetOrdinal call looks up the column name again for every row.
        /// </summary>
        private static void ReadAdditionalProperties(ModelProperty newProperty, SlimDataTable dataTable, object[] row)
        {
            if (newProperty is TextProperty)
            {
                TextProperty textProperty = newProperty as TextProperty;
                object maxStorageSizeValue = row[dataTable.GetOrdinal("MaxStorageSize")];
                if (maxStorageSizeValue != DBNull.Value)
                {
                    // Unboxing with (int) needs an exact boxed int, which matches the int.Parse
                    // results that DeserializePropertyXML stores.
                    textProperty.MaxStorageSize = (int)maxStorageSizeValue;
                }
                object isLocalizedValue = row[dataTable.GetOrdinal("isLocalized")];
                if (isLocalizedValue != DBNull.Value)
                {
                    // isLocalized is never DBNull in a widened table, because it defaults to
                    // false, so a text property always has IsLocalized set.
                    textProperty.IsLocalized = (bool)isLocalizedValue;
                }
            }
            if (newProperty is NumericProperty)
            {
                NumericProperty numericProperty = newProperty as NumericProperty;
                object precisionValue = row[dataTable.GetOrdinal("Precision")];
                if (precisionValue != DBNull.Value)
                {
                    numericProperty.Precision = (int)precisionValue;
                }
                object scaleValue = row[dataTable.GetOrdinal("Scale")];
                if (scaleValue != DBNull.Value)
                {
                    numericProperty.Scale = (int)scaleValue;
                }
                object formatPatternValue = row[dataTable.GetOrdinal("FormatPattern")];
                if (formatPatternValue != DBNull.Value)
                {
                    numericProperty.FormatPattern = (string)formatPatternValue;
                }
            }
            // FractionalSecondsPrecision and ShowTime are applied here only to properties that are
            // DateTimeProperty instances.
            if (newProperty is DateTimeProperty)
            {
                DateTimeProperty dateTimeProperty = newProperty as DateTimeProperty;
                object fractionalSecondsPrecisionValue = row[dataTable.GetOrdinal("FractionalSecondsPrecision")];
                if (fractionalSecondsPrecisionValue != DBNull.Value)
                {
                    dateTimeProperty.FractionalSecondsPrecision = (int)fractionalSecondsPrecisionValue;
                }
                object showTimeValue = row[dataTable.GetOrdinal("ShowTime")];
                if (showTimeValue != DBNull.Value)
                {
                    dateTimeProperty.ShowTime = (bool)showTimeValue;
                }
            }
            // DateProperty takes Precision and FormatPattern from the same columns that the
            // numeric block reads.
            if (newProperty is DateProperty)
            {
                DateProperty dateProperty = newProperty as DateProperty;
                object precisionValue = row[dataTable.GetOrdinal("Precision")];
                if (precisionValue != DBNull.Value)
                {
                    dateProperty.Precision = (int)precisionValue;
                }
                object formatPatternValue = row[dataTable.GetOrdinal("FormatPattern")];
                if (formatPatternValue != DBNull.Value)
                {
                    dateProperty.FormatPattern = (string)formatPatternValue;
                }
            }
            if (newProperty is FileProperty)
            {
                FileProperty fileProperty = newProperty as FileProperty;

                object fileNameColumnValue = row[dataTable.GetOrdinal("FileNameColumn")];
                if (fileNameColumnValue != DBNull.Value)
                {
                    fileProperty.FileNameColumn = (string)fileNameColumnValue;
                }
                object fileMimeTypeColumnValue = row[dataTable.GetOrdinal("FileMimeTypeColumn")];
                if (fileMimeTypeColumnValue != DBNull.Value)
                {
                    fileProperty.FileMimeTypeColumn = (string)fileMimeTypeColumnValue;
                }
                object fileSizeColumnValue = row[dataTable.GetOrdinal("FileSizeColumn")];
                if (fileSizeColumnValue != DBNull.Value)
                {
                    fileProperty.FileSizeColumn = (string)fileSizeColumnValue;
                }
                object maxFileSizeInKBValue = row[dataTable.GetOrdinal("MaxFileSizeInKB")];
                if (maxFileSizeInKBValue != DBNull.Value)
                {
                    fileProperty.MaxFileSizeInKB = (int)maxFileSizeInKBValue;
                }

                object allowedMimeTypes = row[dataTable.GetOrdinal("AllowedMimeTypes")];
                if (allowedMimeTypes != DBNull.Value)
                {
                    // The cell holds the markup captured by ReadOuterXml. An xsi:nil attribute
                    // that parses as true on the root leaves AllowedMimeTypes unset. Otherwise
                    // every descendant element's text becomes one array entry: a root with two
                    // child elements holding "image/png" and "image/jpeg" gives a two-entry array,
                    // and a root with no children gives an empty array.
                    var xDoc = XDocument.Parse((string)allowedMimeTypes);
                    XAttribute nilAttribute = xDoc.Root.Attribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance"));
                    if (!(nilAttribute != null && Boolean.Parse(nilAttribute.Value)))
                    {
                        var mimeTypes = xDoc.Root.Descendants().Select(x => x.Value);
                        fileProperty.AllowedMimeTypes = mimeTypes.ToArray();
                    }
                }

                object allowedExtensions = row[dataTable.GetOrdinal("AllowedExtensions")];
                if (allowedExtensions != DBNull.Value)
                {
                    // Same handling as the MIME list: a nil root leaves the field unset, and any
                    // other root yields one entry per descendant element's text.
                    var xDoc = XDocument.Parse((string)allowedExtensions);
                    XAttribute nilAttribute = xDoc.Root.Attribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance"));
                    if (!(nilAttribute != null && Boolean.Parse(nilAttribute.Value)))
                    {
                        var extensions = xDoc.Root.Descendants().Select(x => x.Value);
                        fileProperty.AllowedExtensions = extensions.ToArray();
                    }
                }

                object contentProcessingValue = row[dataTable.GetOrdinal("ContentProcessing")];
                if (contentProcessingValue != DBNull.Value)
                {
                    // The stored text must be an exact, case-sensitive enum name or numeric text;
                    // anything else makes Enum.Parse throw ArgumentException.
                    fileProperty.ContentProcessing = (ContentProcessing)Enum.Parse(typeof(ContentProcessing), (string)contentProcessingValue);
                }
                object storageTypeValue = row[dataTable.GetOrdinal("StorageType")];
                if (storageTypeValue != DBNull.Value)
                {
                    fileProperty.StorageType = (StorageType)Enum.Parse(typeof(StorageType), (string)storageTypeValue);
                }
            }
            // BinaryProperty reads MaxStorageSize from the same column that text properties use,
            // plus the content-processing and storage-type settings.
            if (newProperty is BinaryProperty)
            {
                BinaryProperty binaryProperty = newProperty as BinaryProperty;
                object maxStorageSizeValue = row[dataTable.GetOrdinal("MaxStorageSize")];
                if (maxStorageSizeValue != DBNull.Value)
                {
                    binaryProperty.MaxStorageSize = (int)maxStorageSizeValue;
                }
                object contentProcessingValue = row[dataTable.GetOrdinal("ContentProcessing")];
                if (contentProcessingValue != DBNull.Value)
                {
                    binaryProperty.ContentProcessing = (ContentProcessing)Enum.Parse(typeof(ContentProcessing), (string)contentProcessingValue);
                }
                object storageTypeValue = row[dataTable.GetOrdinal("StorageType")];
                if (storageTypeValue != DBNull.Value)
                {
                    binaryProperty.StorageType = (StorageType)Enum.Parse(typeof(StorageType), (string)storageTypeValue);
                }
            }
            // A calculated property takes its formula together with the display settings
            // FormatPattern and ShowTime.
            if (newProperty is CalculatedProperty)
            {
                CalculatedProperty calcProperty = newProperty as CalculatedProperty;
                object formulaValue = row[dataTable.GetOrdinal("Formula")];
                if (formulaValue != DBNull.Value)
                {
                    calcProperty.Formula = (string)formulaValue;
                }
                object formatPatternValue = row[dataTable.GetOrdinal("FormatPattern")];
                if (formatPatternValue != DBNull.Value)
                {
                    calcProperty.FormatPattern = (string)formatPatternValue;
                }
                object showTimeValue = row[dataTable.GetOrdinal("ShowTime")];
                if (showTimeValue != DBNull.Value)
                {
                    calcProperty.ShowTime = (bool)showTimeValue;
                }
            }
        }

        /// <summary>
        /// Maps either the full type name or a short code to a new, empty property of that type;
        /// for example "dtp" and the full DateTimeProperty name both give a DateTimeProperty.
        /// Matching is case-sensitive, and any other text throws ArgumentException naming the
        /// unknown type.
        /// </summary>
        private static ModelProperty CreateProperty(string propertyType)
        {
            switch (propertyType)
            {
                case "DaldaVia.Data.DataModel.TextProperty":
                case "tp":
                    return new TextProperty();

                case "DaldaVia.Data.DataModel.NumericProperty":
                case "np":
                    return new NumericProperty();

                case "DaldaVia.Data.DataModel.DateTimeProperty":
                case "dtp":
                    return new DateTimeProperty();

                case "DaldaVia.Data.DataModel.DateProperty":
                case "dp":
                    return new DateProperty();

                case "DaldaVia.Data.DataModel.FileProperty":
                case "fp":
                    return new FileProperty();

                case "DaldaVia.Data.DataModel.GuidProperty":
                case "gp":
                    return new GuidProperty();

                case "DaldaVia.Data.DataModel.BinaryProperty":
                case "binp":
                    return new BinaryProperty();

                case "DaldaVia.Data.DataModel.BooleanProperty":
                case "bp":
                    return new BooleanProperty();

                case "DaldaVia.Data.DataModel.CalculatedProperty":
                case "cp":
                    return new CalculatedProperty();

                case "DaldaVia.Data.DataModel.EntityObjectCollectionProperty":
                case "eoc":
                    return new EntityObjectCollectionProperty();

                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "unknown property type '{0}'", propertyType));
            }
        }

        /// <summary>
        /// Both version cells must hold byte arrays, because the (Byte[]) cast throws
        /// InvalidCastException on DBNull; DbAdapter converts each array to the stored ulong. A
        /// DBNull sync source becomes null, and any other value must be a boxed Guid.
        /// </summary>
        private static void SetVersionInfo(object[] row, int creationVersionOrdinal, int lastUpdateVersionOrdinal, int currentSyncSourceOrdinal, ModelElement element)
        {
            element.CreationVersion = DbAdapter.ByteArrayToUnsignedLong((Byte[])row[creationVersionOrdinal]);
            element.LastUpdateVersion = DbAdapter.ByteArrayToUnsignedLong((Byte[])row[lastUpdateVersionOrdinal]);
            element.CurrentSyncSource = !Convert.IsDBNull(row[currentSyncSourceOrdinal]) ? (Guid?)row[currentSyncSourceOrdinal] : null;
        }

        #endregion

        #region tables to model transformation

        private void DeserializeModelFromTables(Model model, ModelTables modelData)
        {
            // Entities must be deserialized first so everything else can create relations to it.
            // Properties must be deserialized next because relations and logical relations need to link to properties.
            DeserializeEntities(model, modelData.EntitiesTable);

            // Properties look up their entity by Guid in the entity list built by the previous
            // step.
            DeserializeProperties(model, modelData.PropertiesTable);
            // Actions resolve their condition and parameter entities by name, so they come after
            // the entities; they must also exist before permissions, which can attach to an
            // action.
            DeserializeModelActions(model, modelData.ActionTable);
            // Entity views resolve their target entity by name, and permissions can attach to a
            // view, so views come before permissions.
            DeserializeEntityViews(model, modelData.EntityViewTable);
            // Relations need both the source and target entities; logical relations also need each
            // target's Relations list to be filled before their CorrespondingRelation is resolved.
            DeserializeRelations(model, modelData.RelationsTable, modelData.LogicalRelationsTable);
            DeserializeValidationRules(model, modelData.ValidationRulesTable);
            DeserializeInterfaces(model, modelData.InterfacesTable);
            DeserializeNamedSetDefinitions(model, modelData.NamedSetDefinitionsTable);
            // Permissions attach to an entity, property, relation, action or entity view found by
            // Guid, so every one of those kinds must already be in the model.
            DeserializePermissions(model, modelData.PermissionsTable);
            DeserializeTrigger(model, modelData.TriggerTable);
            DeserializeCultures(model, modelData.CulturesTable);

            // treat generic relation entities extra
            var genericRelationEntities = model.Entities.Where(e => e.IsGenericRelationEntity).ToList();
            if (genericRelationEntities.Any())
            {
                var linkedEntities = model.Entities
                                          .Where(e => e.Ownership != Ownership.System
                                                      && e.Ownership != Ownership.User
                                                      && !e.IsGenericRelationEntity
                                                 )
                                          .ToArray();
                genericRelationEntities.ForEach(e => e.AddGenericLogicalRelations(linkedEntities));
            }
        }

        /// <summary>
        /// Creates one ModelEntity per row, attaches each to the model, then adds them all in one
        /// AddRange at the end, so a row that throws leaves no entity from this table in the model.
        /// An empty table adds nothing and leaves LocalModelVersion unchanged.
        /// </summary>
        private void DeserializeEntities(Model model, SlimDataTable entityDataTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(entityDataTable);
            List<ModelEntityBase> newEntities = new List<ModelEntityBase>();
            for (int index = 0; index < entityDataTable.RowCount; ++index)
            {
                object[] row = entityDataTable.GetRow(index);

                string entityName = row[ordinal.EntityNameOrdinal].ToString();
                // The UUID cell must be a boxed Guid; properties are later matched to entities by
                // this value.
                Guid entityUuid = (Guid)row[ordinal.EntityUuidOrdinal];
                string typeName = row[ordinal.EntityTypeNameOrdinal].ToString();
                string invariantFriendlyName = row[ordinal.EntityInvariantFriendlyName].ToString();
                // Entity ownership goes through ParseOwnership, so both full names and one-letter
                // codes are accepted.
                Ownership ownership = ParseOwnership(row[ordinal.EntityOwnership].ToString());
                string syncBehavior = row[ordinal.EntitySyncBehavior].ToString();
                PersistBehavior persistBehavior = (PersistBehavior)Enum.Parse(typeof(PersistBehavior), row[ordinal.EntityPersistBehavior].ToString());
                string defaultFormName = row[ordinal.EntityDefaultFormName].ToString();
                string defaultListName = row[ordinal.EntityDefaultListName].ToString();
                string defaultRelationListName = row[ordinal.EntityDefaultRelationListName].ToString();
                // A negative ordinal marks a column the table does not have; then the flag is
                // false without reading any cell.
                bool isGenericRelationEntity = ordinal.EntityIsGenericRelationEntity >= 0 && Convert.ToBoolean(row[ordinal.EntityIsGenericRelationEntity]);
                AuditMode auditMode = AuditMode.None;
                var entityAuditModeObj = row[ordinal.EntityAuditMode];
                // DBNull or empty text keeps AuditMode.None; any other text must be an exact enum
                // name.
                if (!Convert.IsDBNull(entityAuditModeObj) && !String.IsNullOrEmpty(entityAuditModeObj.ToString()))
                {
                    auditMode = (AuditMode)Enum.Parse(typeof(AuditMode), row[ordinal.EntityAuditMode].ToString());
                }

                var readOnlyExpressionObj = row[ordinal.EntityReadOnlyExpression];
                string readOnlyExpression = null;
                // Only DBNull or null leave ReadOnlyExpression null; an empty string is kept as an
                // empty string.
                if (readOnlyExpressionObj != DBNull.Value && readOnlyExpressionObj != null)
                {
                    readOnlyExpression = row[ordinal.EntityReadOnlyExpression].ToString();
                }

                // The model version is read only from the first row, so every row is expected to
                // carry the same value; the cell must be a boxed int.
                if (index == 0)
                {
                    model.LocalModelVersion = (int)row[ordinal.LocalModelVersion];
                }

                // SyncBehavior is parsed inside the initializer, so an empty or unknown sync value
                // throws before the entity is attached.
                ModelEntity newModelEntity = new ModelEntity()
                {
                    ElementGuid = entityUuid,
                    InvariantFriendlyName = invariantFriendlyName,
                    Ownership = ownership,
                    Name = entityName,
                    SyncBehavior = (SyncContent)Enum.Parse(typeof(SyncContent), syncBehavior),
                    PersistBehavior = persistBehavior,
                    ReadOnlyExpression = readOnlyExpression,
                    DefaultFormName = defaultFormName,
                    DefaultListName = defaultListName,
                    DefaultRelationListName = defaultRelationListName,
                    AuditMode = auditMode,
                    IsGenericRelationEntity = isGenericRelationEntity
                };

                SetVersionInfo(row, ordinal.EntityCreationVersion, ordinal.EntityLastUpdateVersion, ordinal.EntityCurrentSyncSource, newModelEntity);
                // Each entity is attached to the model before it joins the model's entity
                // collection in the AddRange below.
                newModelEntity.Attach(model);
                newEntities.Add(newModelEntity);
            }

            model.Entities.AddRange(newEntities);
        }

        /// <summary>
        /// Groups the property rows by entity Guid and adds each group to its entity in one batch.
        /// GroupBy keeps rows in table order within a group. An entity Guid missing from the model
        /// throws KeyNotFoundException, and ToDictionary throws if two entities share a Guid.
        /// </summary>
        private void DeserializeProperties(Model model, SlimDataTable propertyTable)
        {
            DeserializeDataTableOrdinals ordinals = new DeserializeDataTableOrdinals(propertyTable);

            var entityLookup = model.Entities.ToDictionary(e => e.ElementGuid);
            foreach (var group in propertyTable.Rows.GroupBy(r => r[ordinals.EntityUuidOrdinal]))
            {
                var newEntity = entityLookup[(Guid)group.Key];
                var newProperties = new List<ModelProperty>();
                foreach (object[] row in group)
                {
                    // ignore properties without name or with a name the entity already contains.
                    var name = row[ordinals.PropertyNameOrdinal].ToString();
                    // The name check sees only properties already on the entity before this group;
                    // properties of the group itself join the entity only after the loop.
                    if ((string.IsNullOrEmpty(name)) || (newEntity.Properties.Contains(name)))
                    {
                        continue;
                    }
                    var newProperty = DeserializeProperty(propertyTable, row, ordinals, newEntity.Name);

                    // do not add Id properties that have the same name 
                    // as the entity plus "Uuid"
                    if (newProperty.Name.Equals(newEntity.Name + "Uuid"))
                    {
                        continue;
                    }

                    newProperties.Add(newProperty);
                }

                // Batch add the new properties to the entity
                newEntity.Properties.AddRange(newProperties);

                //Fix the DefaultDisplayedProperty, it still has the wrong name assigned
                foreach (var property in newProperties)
                {
                    if (property.IsDefaultDisplayProperty)
                    {
                        newEntity.DefaultDisplayPropertyName = property.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one ModelAction per row. Conditions, parameter and binding come from UTF-8 XML
        /// blobs read through ReadObject, and entity references inside them are resolved by name
        /// once the action exists. Each action is added to model.Actions as soon as its row is
        /// done.
        /// </summary>
        private void DeserializeModelActions(Model model, SlimDataTable modelActionTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(modelActionTable);

            ModelAction newModelAction = null;
            foreach (object[] row in modelActionTable.Rows)
            {
                // The Guid is rebuilt from the cell's text, so the column may hold either a Guid
                // or a string form of one.
                Guid modelActionUuid = new Guid(row[ordinal.ModelActionUuidOrdinal].ToString());
                string modelActionName = row[ordinal.ModelActionNameOrdinal].ToString();
                string modelActionInvariantFriendlyName = row[ordinal.ModelActionInvariantFriendlyNameOrdinal].ToString();
                Ownership ownership = ParseOwnership(row[ordinal.ModelActionOwnership].ToString());
                // The as-cast yields null for DBNull, so a missing blob leads to no conditions
                // instead of an exception.
                byte[] executionCondition = row[ordinal.ModelActionExecutionConditionOrdinal] as byte[];
                string conditionXml = executionCondition == null ? null : System.Text.Encoding.UTF8.GetString(executionCondition);
                ModelCollection<Condition> conditions = !String.IsNullOrEmpty(conditionXml) ? this.ReadObject<ModelCollection<Condition>>(conditionXml) : null;
                bool runsOnUIThread = Convert.ToBoolean(row[ordinal.ModelActionRunsOnUIThread]);
                // A missing column, marked by ordinal -1, gives an empty expression string.
                string showInFormsExpression = ordinal.ModelActionShowInFormsExpressionOrdinal != -1 ? row[ordinal.ModelActionShowInFormsExpressionOrdinal].ToString() : string.Empty;
                string showInListsExpression = ordinal.ModelActionShowInListsExpressionOrdinal != -1 ? row[ordinal.ModelActionShowInListsExpressionOrdinal].ToString() : string.Empty;
                byte[] parameters = row[ordinal.ModelActionParameterOrdinal] as byte[];
                // Only the first serialized parameter is used; an absent blob or an empty list
                // leaves Parameter null.
                List<ModelActionParameterDefinition> xmlParameter = parameters == null ? null : this.ReadObject<List<ModelActionParameterDefinition>>(Encoding.UTF8.GetString(parameters));
                ModelActionParameterDefinition parameter = (xmlParameter != null && xmlParameter.Count > 0) ? xmlParameter.First() : null;

                byte[] bindings = row[ordinal.ModelActionBindingOrdinal] as byte[];
                // The binding blob is read the same way; only its first entry becomes the action's
                // Binding.
                List<ModelActionBinding> xmlBinding = bindings == null ? null : this.ReadObject<List<ModelActionBinding>>(System.Text.Encoding.UTF8.GetString(bindings));
                ModelActionBinding assemblyBinding = xmlBinding != null && xmlBinding.Count > 0 ? xmlBinding.First() : null;

                // A missing column makes ExecuteWithoutPrompt false.
                bool executeWithoutPrompt = ordinal.ModelActionExecuteWithoutPromptOrdinal >= 0 && Convert.ToBoolean(row[ordinal.ModelActionExecuteWithoutPromptOrdinal]);
                newModelAction = new ModelAction()
                {
                    ElementGuid = modelActionUuid,
                    Name = modelActionName,
                    InvariantFriendlyName = modelActionInvariantFriendlyName,
                    Ownership = ownership,
                    Parameter = parameter,
                    Binding = assemblyBinding,
                    RunsOnUIThread = runsOnUIThread,
                    ShowInFormsExpression = showInFormsExpression,
                    ShowInListsExpression = showInListsExpression,
                    ExecuteWithoutPrompt = executeWithoutPrompt
                };

                if (conditions != null)
                {
                    // resolve model entity of entity type conditions
                    foreach (var condition in conditions)
                    {
                        var entityTypeCondition = condition as ModelEntityTypeCondition;
                        if (entityTypeCondition != null)
                        {
                            // An entity name that the model does not have makes the indexer throw;
                            // the exception is caught and logged as a warning, and the condition
                            // is still added with its entity unset.
                            try
                            {
                                entityTypeCondition.ModelEntity = model.Entities[entityTypeCondition.ModelEntityName];
                            }
                            catch
                            {
                                Logger.Write(LogLevel.Warning, String.Format("Invalid Typed Parameter in Action: {0}", entityTypeCondition.ModelEntityName));
                            }
                        }

                        newModelAction.Conditions.Add(condition);
                    }
                }

                // resolve typed parameter model entity
                var typedParameter = newModelAction.Parameter as TypedParameter;
                if (typedParameter != null)
                {
                    if (typedParameter != null)
                    {
                        if (typedParameter.ModelEntityName != null && model.Entities.Contains(typedParameter.ModelEntityName))
                        {
                            newModelAction.Parameter.ModelEntity = model.Entities[typedParameter.ModelEntityName];
                        }
                    }
                }

                // Version data and the add to model.Actions come last, after every lookup for this
                // action is done.
                SetVersionInfo(row, ordinal.ModelActionCreationVersionOrdinal, ordinal.ModelActionLastUpdateVersionOrdinal, ordinal.ModelActionCurrentSyncSourceOrdinal, newModelAction);
                model.Actions.Add(newModelAction);
            }

        }

        /// <summary>
        /// Builds one EntityView per row. The target entity is looked up with TryGetValue, so an
        /// unknown name leaves TargetEntity null instead of throwing. Ownership goes through
        /// Enum.Parse, which takes only full enum names, not the one-letter codes.
        /// </summary>
        private void DeserializeEntityViews(Model model, SlimDataTable entityViewTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(entityViewTable);

            EntityView newEntityView = null;
            foreach (object[] row in entityViewTable.Rows)
            {
                Guid modelEntityViewUuid = new Guid(row[ordinal.EntityViewUuidOrdinal].ToString());
                string entityViewName = row[ordinal.EntityViewNameOrdinal].ToString();
                string entityViewFriendlyName = row[ordinal.EntityViewInvariantFriendlyNameOrdinal].ToString();
                string entityViewTypeName = row[ordinal.EntityViewTypeNameOrdinal].ToString();
                string entityViewConfigurationXML = row[ordinal.EntityViewConfigurationOrdinal].ToString();
                string entityViewTargetEntityName = row[ordinal.EntityViewTargetEntityNameOrdinal].ToString();
                Ownership ownership = (Ownership)Enum.Parse(typeof(Ownership), row[ordinal.EntityViewOwnershipOrdinal].ToString());
                ModelEntityBase targetEntity = null;
                model.Entities.TryGetValue(entityViewTargetEntityName, out targetEntity);

                newEntityView = new EntityView()
                {
                    ElementGuid = modelEntityViewUuid,
                    Name = entityViewName,
                    InvariantFriendlyName = entityViewFriendlyName,
                    TypeName = entityViewTypeName,
                    Ownership = ownership,
                    TargetEntity = targetEntity
                };

                // An empty configuration leaves the view's configuration as constructed. Any
                // exception from assigning the markup is caught: Configuration is set to null and
                // a warning logged, so one bad view does not stop the load.
                if (!string.IsNullOrEmpty(entityViewConfigurationXML))
                {
                    try
                    {
                        newEntityView.ConfigurationMarkup = entityViewConfigurationXML;
                    }
                    catch
                    {
                        newEntityView.Configuration = null;
                        Logger.Write(LogLevel.Warning, String.Format("Invalid Configuration: {0}", entityViewConfigurationXML));
                    }
                }

                // Each view is added to model.EntityViews right away, where permissions can later
                // find it by Guid.
                SetVersionInfo(row, ordinal.EntityViewCreationVersionOrdinal, ordinal.EntityViewLastUpdateVersionOrdinal, ordinal.EntityViewCurrentSyncSourceOrdinal, newEntityView);
                model.EntityViews.Add(newEntityView);
            }
        }

        /// <summary>
        /// Deserializes the relations of the model.
        /// </summary>
        /// <param name="model">The model to add the relations to.</param>
        /// <param name="relationTable">The data table with the relations to deserialize.</param>
        /// <param name="logicalRelationTable">The data table with the logical relations to deserialize.</param>
        private void DeserializeRelations(Model model, SlimDataTable relationTable, SlimDataTable logicalRelationTable)
        {
            // Set as soon as one logical relation row is seen; the second table is read only when
            // this is true.
            bool containsLogicalRelations = false;
            // The relations table holds plain and logical relations together, told apart by the
            // full type name in each row.
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(relationTable);
            List<Tuple<string, Relation>> newRelationMapping = new List<Tuple<string, Relation>>();
            foreach (object[] row in relationTable.Rows)
            {
                string modelEntityName = row[ordinal.EntityNameOrdinal].ToString();
                string relationName = row[ordinal.RelationNameOrdinal].ToString();
                Guid relationUuid = (Guid)row[ordinal.RelationUuidOrdinal];
                string relationDimensionEntityName = row[ordinal.RelationDimensionEntityNameOrdinal].ToString();
                string relationTypeName = row[ordinal.RelationTypeNameOrdinal].ToString();
                string relationInvariantFriendlyName = row[ordinal.RelationInvariantFriendlyName].ToString();
                PersistBehavior persistBehavior = (PersistBehavior)Enum.Parse(typeof(PersistBehavior), row[ordinal.RelationPersistBehavior].ToString());
                string relationBackReferenceName = row[ordinal.RelationBackReferenceName].ToString();
                Ownership ownership = (Ownership)Enum.Parse(typeof(Ownership), row[ordinal.RelationOwnership].ToString());
                string backReferenceInvariantFriendlyName = row[ordinal.RelationBackreferenceInvariantFriendlyName].ToString();
                bool isNullable = Convert.ToBoolean(row[ordinal.RelationIsNullable].ToString());
                var relationDefaultValueExpression = row[ordinal.RelationDefaultValueExpression];
                var relationEvaluateDefaultValueExpression = row[ordinal.RelationEvaluateDefaultValueExpression];
                var relationOnDeleteActionObj = row[ordinal.RelationOnDeleteAction];
                // A DBNull on-delete cell gives OnDeleteAction.NoAction; any other value must be
                // an exact enum name.
                OnDeleteAction onDeleteAction = relationOnDeleteActionObj != DBNull.Value ? (OnDeleteAction)Enum.Parse(typeof(OnDeleteAction), relationOnDeleteActionObj.ToString()) : OnDeleteAction.NoAction;

                // The type name must equal the class's full name exactly; a row whose type matches
                // neither relation class is skipped without any message.
                if (relationTypeName == typeof(Relation).FullName)
                {
                    // The target entity is found by name through the indexer, which throws if the
                    // model lacks that entity.
                    Relation newRelation = new Relation()
                    {
                        ElementGuid = relationUuid,
                        Name = relationName,
                        InvariantFriendlyName = relationInvariantFriendlyName,
                        Target = model.Entities[relationDimensionEntityName],
                        BackReferenceName = relationBackReferenceName,
                        PersistBehavior = persistBehavior,
                        Ownership = ownership,
                        BackReferenceInvariantFriendlyName = backReferenceInvariantFriendlyName,
                        IsNullable = isNullable,
                        OnDeleteAction = onDeleteAction
                    };

                    // The expressions are set only when the cell holds non-empty text; otherwise
                    // the relation keeps its own defaults.
                    if (relationDefaultValueExpression != DBNull.Value && relationDefaultValueExpression != null && !String.IsNullOrEmpty(relationDefaultValueExpression.ToString()))
                    {
                        newRelation.DefaultValueExpression = relationDefaultValueExpression.ToString();
                    }
                    if (relationEvaluateDefaultValueExpression != DBNull.Value && relationEvaluateDefaultValueExpression != null && !String.IsNullOrEmpty(relationEvaluateDefaultValueExpression.ToString()))
                    {
                        newRelation.EvaluateDefaultValueExpression = relationEvaluateDefaultValueExpression.ToString();
                    }

                    SetVersionInfo(row, ordinal.EntityCreationVersion, ordinal.EntityLastUpdateVersion, ordinal.EntityCurrentSyncSource, newRelation);

                    // Plain relations are collected with their source entity name and added in
                    // bulk after the loop.
                    newRelationMapping.Add(Tuple.Create(modelEntityName, newRelation));
                }
                else if (relationTypeName == typeof(LogicalRelation).FullName)
                {
                    LogicalRelation newLogicalRelation = new LogicalRelation()
                    {
                        ElementGuid = relationUuid,
                        Name = relationName,
                        InvariantFriendlyName = relationInvariantFriendlyName,
                        Target = model.Entities[relationDimensionEntityName],
                        PersistBehavior = persistBehavior,
                        Ownership = ownership,
                        IsNullable = isNullable
                    };

                    SetVersionInfo(row, ordinal.EntityCreationVersion, ordinal.EntityLastUpdateVersion, ordinal.EntityCurrentSyncSource, newLogicalRelation);

                    // Logical relations are added to their source entity immediately, one row at a
                    // time.
                    model.Entities[modelEntityName].LogicalRelations.Add(newLogicalRelation);
                    containsLogicalRelations = true;
                }
            }

            // Bulk add the new relations to all the entities
            foreach (var entry in newRelationMapping.GroupBy(r => r.Item1))
            {
                model.Entities[entry.Key].Relations.AddRange(entry.Select(g => g.Item2));
            }

            // The extra table supplies Condition and CorrespondingRelation for logical relations
            // that already exist on their entities.
            if (containsLogicalRelations)
            {
                DeserializeDataTableOrdinals logicalRelationOrdinals = new DeserializeDataTableOrdinals(logicalRelationTable);

                foreach (object[] row in logicalRelationTable.Rows)
                {
                    Guid entityUuid = (Guid)row[logicalRelationOrdinals.EntityUuidOrdinal];
                    Guid relationUuid = (Guid)row[logicalRelationOrdinals.RelationUuidOrdinal];
                    string condition = row[logicalRelationOrdinals.RelationCondition].ToString();
                    object correspondingRelation = row[logicalRelationOrdinals.RelationCorrespondingRelation];
                    // Single throws unless exactly one entity matches the Guid and exactly one of
                    // its logical relations matches the relation Guid.
                    LogicalRelation logicalRelation = model.Entities.Single(x => x.ElementGuid == entityUuid).LogicalRelations.Single(x => x.ElementGuid == relationUuid);

                    if (correspondingRelation != DBNull.Value)
                    {
                        // The corresponding relation is searched only among the target entity's
                        // plain relations, filled by the bulk add above; Single throws if none or
                        // more than one has that Guid.
                        Guid? correspondingRelationUuid = (Guid?)correspondingRelation;
                        logicalRelation.CorrespondingRelation = logicalRelation.Target.Relations.Single(x => x.ElementGuid == correspondingRelationUuid);
                    }
                    logicalRelation.Condition = condition;
                }
            }
        }

        /// <summary>
        /// Skips rows with an empty rule name, then groups the rules by entity name and adds each
        /// group in one AddRange. The entity indexer throws if a named entity does not exist, and
        /// ownership must be a full enum name.
        /// </summary>
        private void DeserializeValidationRules(Model model, SlimDataTable validationRulesTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(validationRulesTable);
            List<Tuple<string, ValidationRule>> newValidationRuleMapping = new List<Tuple<string, ValidationRule>>();
            foreach (object[] row in validationRulesTable.Rows)
            {
                string ruleName = row[ordinal.ValidationRuleNameOrdinal].ToString();
                if (ruleName.Length > 0)
                {
                    string entityName = row[ordinal.ValidationEntityNameOrdinal].ToString();
                    string ruleUuid = row[ordinal.ValidationRuleUuidOrdinal].ToString();
                    string rulePerpetrator = row[ordinal.ValidationRulePerpetratorOrdinal].ToString();
                    string ruleCondition = row[ordinal.ValidationRuleConditionOrdinal].ToString();
                    string ruleMessage = row[ordinal.ValidationRuleMessageOrdinal].ToString();
                    Ownership ownership = (Ownership)Enum.Parse(typeof(Ownership), row[ordinal.ValidationRuleOwnership].ToString());
                    // The disabled flag is read as text, so it must be "True" or "False" in any
                    // letter case.
                    bool ruleIsDisabled = Convert.ToBoolean(row[ordinal.ValidationRuleIsDisabled].ToString());

                    ValidationRule newValidationRule = new ValidationRule()
                    {
                        ElementGuid = new Guid(ruleUuid),
                        Name = ruleName,
                        Condition = ruleCondition,
                        Message = ruleMessage,
                        Perpetrator = rulePerpetrator,
                        Ownership = ownership,
                        IsDisabled = ruleIsDisabled,
                    };

                    SetVersionInfo(row, ordinal.ValidationCreationVersion, ordinal.ValidationLastUpdateVersion, ordinal.ValidationCurrentSyncSource, newValidationRule);
                    // The rule is kept with its entity's name until the grouping step below.
                    newValidationRuleMapping.Add(Tuple.Create(entityName, newValidationRule));
                }
            }

            // Bulk add the rules to the correct entities
            foreach (var entry in newValidationRuleMapping.GroupBy(r => r.Item1, r => r.Item2))
            {
                model.Entities[entry.Key].ValidationRules.AddRange(entry);
            }
        }

        /// <summary>
        /// For each row, the entity found by name creates and returns the interface entry itself;
        /// ownership and version data are then set on that returned object.
        /// </summary>
        private void DeserializeInterfaces(Model model, SlimDataTable interfacesTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(interfacesTable);
            foreach (object[] row in interfacesTable.Rows)
            {
                string uuid = row[ordinal.InterfaceTypeUuidOrdinal].ToString();
                string entityName = row[ordinal.EntityNameOrdinal].ToString();
                string typeName = row[ordinal.InterfaceTypeNameOrdinal].ToString();
                Ownership ownership = (Ownership)Enum.Parse(typeof(Ownership), row[ordinal.InterfaceOwnership].ToString());
                // The UUID is rebuilt from text; an unknown entity name makes the indexer throw.
                ModelEntityInterface entityInterface = model.Entities[entityName].AddImplementedInterface(typeName, new Guid(uuid));
                entityInterface.Ownership = ownership;
                SetVersionInfo(row, ordinal.InterfaceCreationVersion, ordinal.InterfaceLastUpdateVersion, ordinal.InterfaceCurrentSyncSource, entityInterface);
            }
        }

        /// <summary>
        /// Adds one named set definition per row whose name is non-empty. Evaluation policy and
        /// ownership are parsed with Enum.Parse, so both must be full enum names; an unreadable
        /// UUID text makes the Guid constructor throw FormatException.
        /// </summary>
        private void DeserializeNamedSetDefinitions(Model model, SlimDataTable namedSetDefinitionsTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(namedSetDefinitionsTable);
            foreach (object[] row in namedSetDefinitionsTable.Rows)
            {
                string name = row[ordinal.NamedSetDefinitionName].ToString();
                if (!string.IsNullOrEmpty(name))
                {
                    string uuid = row[ordinal.NamedSetDefinitionUuid].ToString();
                    string invarintFriendlyName = row[ordinal.NamedSetDefinitionInvariantFriendlyName].ToString();
                    string query = row[ordinal.NamedSetDefinitionQuery].ToString();
                    EvaluationPolicy evaluationPolicy = (EvaluationPolicy)Enum.Parse(typeof(EvaluationPolicy), row[ordinal.NamedSetDefinitionEvaluationPolicy].ToString());
                    Ownership ownership = (Ownership)Enum.Parse(typeof(Ownership), row[ordinal.NamedSetDefinitionOwnership].ToString());
                    string creationVersion = row[ordinal.NamedSetDefinitionCreationVersion].ToString();
                    string lastUpdateVersion = row[ordinal.NamedSetDefinitionLastUpdateVersion].ToString();
                    string currentSyncSource = row[ordinal.NamedSetDefinitionCurrentSyncSource].ToString();

                    NamedSetDefinition namedSetDefinition = new NamedSetDefinition();
                    if (namedSetDefinition != null)
                    {
                        namedSetDefinition.ElementGuid = new Guid(uuid);
                        namedSetDefinition.Name = name;
                        namedSetDefinition.InvariantFriendlyName = invarintFriendlyName;
                        namedSetDefinition.Query = query;
                        namedSetDefinition.EvaluationPolicy = evaluationPolicy;
                        SetVersionInfo(row, ordinal.PermissionCreationVersion, ordinal.PermissionLastUpdateVersion, ordinal.PermissionCurrentSyncSource, namedSetDefinition);

                        model.NamedSetDefinitions.Add(namedSetDefinition);
                    }
                }
            }
        }

        /// <summary>
        /// Skips rows with an empty name, then attaches each permission to one owner picked from
        /// the first non-DBNull id column in this order: entity, property, relation, action, entity
        /// view. With no id set, it goes to model.Permissions. Example: a row with both an entity
        /// id and a property id goes only to the entity.
        /// </summary>
        private void DeserializePermissions(Model model, SlimDataTable permissionsTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(permissionsTable);
            foreach (object[] row in permissionsTable.Rows)
            {
                string name = row[ordinal.PermissionNameOrdinal].ToString();
                if (name.Length > 0)
                {
                    string uuid = row[ordinal.PermissionUuidOrdinal].ToString();
                    string invarintFriendlyName = row[ordinal.PermissionInvariantFriendlyNameOrdinal].ToString();
                    string typeName = row[ordinal.PermissionTypeNameOrdinal].ToString();
                    string condition = row[ordinal.PermissionConditionOrdinal].ToString();
                    // Unlike most other tables read here, permission ownership goes through
                    // ParseOwnership, so one-letter codes are accepted.
                    Ownership ownership = ParseOwnership(row[ordinal.PermissionOwnershipOrdinal].ToString());

                    object relationEntityId = row[ordinal.PermissionRelationEntityOrdinal];
                    object relationPropertyId = row[ordinal.PermissionRelationPropertyOrdinal];
                    object relationRelationId = row[ordinal.PermissionRelationRelationOrdinal];
                    object relationActionId = row[ordinal.PermissionRelationActionOrdinal];
                    object relationEntityViewId = row[ordinal.PermissionRelationEntityViewOrdinal];

                    string permissionCreationVersion = row[ordinal.PermissionCreationVersion].ToString();
                    string permissionLastUpdateVersion = row[ordinal.PermissionLastUpdateVersion].ToString();
                    string permissionCurrentSyncSource = row[ordinal.PermissionCurrentSyncSource].ToString();

                    // The access type must be an exact, case-sensitive PermissionType name or
                    // numeric text.
                    PermissionType accessType = (PermissionType)Enum.Parse(typeof(PermissionType), row[ordinal.PermissionAccessType].ToString());
                    string message = row[ordinal.PermissionMessage].ToString();
                    bool isDisabled = Convert.ToBoolean(row[ordinal.PermissionIsDisabled].ToString());

                    var newPermission = new Permission();
                    if (newPermission != null)
                    {
                        newPermission.ElementGuid = new Guid(uuid);
                        newPermission.Name = name;
                        newPermission.InvariantFriendlyName = invarintFriendlyName;
                        newPermission.Condition = condition;
                        newPermission.Ownership = ownership;
                        newPermission.AccessType = accessType;
                        newPermission.Message = message;
                        newPermission.IsDisabled = isDisabled;

                        SetVersionInfo(row, ordinal.PermissionCreationVersion, ordinal.PermissionLastUpdateVersion, ordinal.PermissionCurrentSyncSource, newPermission);
                        // Shared by all branches; each lambda reads it when the query runs, which
                        // is right after the TryParse that set it.
                        Guid tmpGuid;
                        if (!Convert.IsDBNull(relationEntityId))
                        {
                            // An id whose text does not parse as a Guid only logs a warning, and
                            // the permission is then added nowhere. An id that does parse must
                            // match an existing element, because FirstOrDefault returns null
                            // otherwise.
                            if (Guid.TryParse(relationEntityId.ToString(), out tmpGuid))
                                model.Entities.Where(e => e.ElementGuid == tmpGuid).FirstOrDefault().Permissions.Add(newPermission);
                            else
                                Logger.Write(LogLevel.Warning, "Cannot find model entity with guid: {0}. Permission cannot be added to model entity.",
                                    relationEntityId.ToString());
                        }
                        else if (!Convert.IsDBNull(relationPropertyId))
                        {
                            // Properties are searched across all entities, so a property Guid
                            // needs to be unique only model-wide.
                            if (Guid.TryParse(relationPropertyId.ToString(), out tmpGuid))
                                model.Entities.SelectMany(e => e.Properties).
                                Where(p => p.ElementGuid == tmpGuid).FirstOrDefault().
                                Permissions.Add(newPermission);
                            else
                                Logger.Write(LogLevel.Warning, "Cannot find model property with guid: {0}. Permission cannot be added to model property.",
                                    relationPropertyId.ToString());
                        }
                        else if (!Convert.IsDBNull(relationRelationId))
                        {
                            // Only plain relations are searched here; logical relations are not
                            // part of an entity's Relations list.
                            if (Guid.TryParse(relationRelationId.ToString(), out tmpGuid))
                                model.Entities.SelectMany(e => e.Relations).
                                Where(p => p.ElementGuid == tmpGuid).FirstOrDefault().
                                Permissions.Add(newPermission);
                            else
                                Logger.Write(LogLevel.Warning, "Cannot find model property with guid: {0}. Permission cannot be added to model relation.",
                                    relationRelationId.ToString());
                        }
                        else if (!Convert.IsDBNull(relationActionId))
                        {
                            if (Guid.TryParse(relationActionId.ToString(), out tmpGuid))
                                model.Actions.Where(a => a.ElementGuid == tmpGuid).
                                FirstOrDefault().Permissions.Add(newPermission);
                            else
                                Logger.Write(LogLevel.Warning, "Cannot find model action with guid: {0}. Permission cannot be added to model action.",
                                    relationActionId.ToString());
                        }
                        else if (!Convert.IsDBNull(relationEntityViewId))
                        {
                            if (Guid.TryParse(relationEntityViewId.ToString(), out tmpGuid))
                                model.EntityViews.Where(a => a.ElementGuid == tmpGuid).
                                FirstOrDefault().Permissions.Add(newPermission);
                            else
                                Logger.Write(LogLevel.Warning, "Cannot find model action with guid: {0}. Permission cannot be added to model entity view.",
                                    relationEntityViewId.ToString());
                        }
                        else
                        {
                            // A permission without any owner id applies to the model as a whole.
                            model.Permissions.Add(newPermission);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one Trigger per row and adds it to the entity named in the row; that entity must
        /// exist. The binding blob is read first with ReadObject, and if that throws, with
        /// DeserializeLegacyAssemblyBinding on the same text. If that second attempt also throws,
        /// the exception ends the load.
        /// </summary>
        private void DeserializeTrigger(Model model, SlimDataTable triggerTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(triggerTable);
            foreach (object[] row in triggerTable.Rows)
            {
                Guid triggerUuid = new Guid(row[ordinal.TriggerUuidOrdinal].ToString());
                string triggerName = row[ordinal.TriggerNameOrdinal].ToString();
                string triggerInvariantFriendlyName = row[ordinal.TriggerInvariantFriendlyNameOrdinal].ToString();
                Ownership ownership = ParseOwnership(row[ordinal.TriggerOwnershipOrdinal].ToString());
                string triggerEntityName = row[ordinal.TriggerEntityNameOrdinal].ToString();
                TriggerType triggerType = (TriggerType)Enum.Parse(typeof(TriggerType), row[ordinal.TriggerTypeOrdinal].ToString());
                TriggerExecutionTime executionTime = (TriggerExecutionTime)Enum.Parse(typeof(TriggerExecutionTime), row[ordinal.TriggerExecutionTimeOrdinal].ToString());
                TriggerExecutionMode executionMode = (TriggerExecutionMode)Enum.Parse(typeof(TriggerExecutionMode), row[ordinal.TriggerExecutionModeOrdinal].ToString());
                bool isDisabled = Convert.ToBoolean(row[ordinal.TriggerIsDisabledOrdinal]);
                bool useTransaction = Convert.ToBoolean(row[ordinal.TriggerUseTransactionOrdinal]);
                byte[] binding = row[ordinal.TriggerBindingOrdinal] as byte[];
                string xmlBinding = String.Empty;

                // A missing blob gives an empty string; ReadObject is then not called, so the
                // binding is null without an error.
                xmlBinding = binding == null ? String.Empty : System.Text.Encoding.UTF8.GetString(binding);

                ModelActionBinding assemblyBinding;
                // Any exception from ReadObject, not only a format mismatch, sends the text to the
                // second parser; the error is logged before that second attempt.
                try
                {
                    List<ModelActionBinding> bindings = binding == null ? null : this.ReadObject<List<ModelActionBinding>>(xmlBinding);
                    // As with actions, only the first binding in the list is used.
                    assemblyBinding = bindings != null && bindings.Count > 0 ? bindings.First() : null;
                }
                catch
                {
                    Logger.Write(LogLevel.Error, "An error occurred during trigger deserialization. Trying to deserialize legacy format");
                    assemblyBinding = DeserializeLegacyAssemblyBinding(xmlBinding);
                }

                var newTrigger = new Trigger()
                {
                    ElementGuid = triggerUuid,
                    Name = triggerName,
                    InvariantFriendlyName = triggerInvariantFriendlyName,
                    Ownership = ownership,
                    TriggerType = triggerType,
                    ExecutionTime = executionTime,
                    ExecutionMode = executionMode,
                    IsDisabled = isDisabled,
                    UseTransaction = useTransaction,
                    Binding = assemblyBinding
                };

                SetVersionInfo(row, ordinal.TriggerCreationVersionOrdinal, ordinal.TriggerLastUpdateVersionOrdinal, ordinal.TriggerCurrentSyncSourceOrdinal, newTrigger);
                // The trigger is added right away to its entity's Triggers; the indexer throws for
                // an unknown entity name.
                model.Entities[triggerEntityName].Triggers.Add(newTrigger);
            }
        }

        /// <summary>
        /// Adds cultures in two passes. Fallback Guids are collected first because a fallback
        /// culture may appear later in the table than the culture that refers to it. Once all
        /// cultures are in the model, each fallback is resolved by Guid; one that matches no
        /// culture is skipped without a message.
        /// </summary>
        private void DeserializeCultures(Model model, SlimDataTable culturesTable)
        {
            DeserializeDataTableOrdinals ordinal = new DeserializeDataTableOrdinals(culturesTable);
            Dictionary<Culture, Guid> fallbackCultures = new Dictionary<Culture, Guid>();
            foreach (object[] row in culturesTable.Rows)
            {
                Guid uuid = new Guid(row[ordinal.CultureUuidOrdinal].ToString());
                string name = row[ordinal.CultureNameOrdinal].ToString();
                string invarintFriendlyName = row[ordinal.CultureInvariantFriendlyNameOrdinal].ToString();
                Ownership ownership = (Ownership)Enum.Parse(typeof(Ownership), row[ordinal.CultureOwnershipOrdinal].ToString());
                // The default flag is read as "True" or "False" text; SetDefaultCulture is called
                // for each flagged row, in table order.
                bool isDefaultCulture = Convert.ToBoolean(row[ordinal.CultureIsDefaultCulture].ToString());
                Culture culture = new Culture() { ElementGuid = uuid, Name = name, InvariantFriendlyName = invarintFriendlyName, Ownership = ownership };
                if (!Convert.IsDBNull(row[ordinal.CultureFallbackCultureOrdinal]))
                {
                    // Keyed by the Culture instance just created, so every culture gets its own
                    // entry.
                    fallbackCultures.Add(culture, new Guid(row[ordinal.CultureFallbackCultureOrdinal].ToString()));
                }
                SetVersionInfo(row, ordinal.CultureCreationVersionOrdinal, ordinal.CultureLastUpdateVersionOrdinal, ordinal.CultureCurrentSyncSourceOrdinal, culture);
                model.Cultures.Add(culture);
                if (isDefaultCulture)
                {
                    model.SetDefaultCulture(culture);
                }
            }
            foreach (KeyValuePair<Culture, Guid> entry in fallbackCultures)
            {
                var fallback = model.Cultures.FirstOrDefault(c => c.ElementGuid == entry.Value);
                if (fallback != null)
                {
                    entry.Key.SetFallbackCulture(fallback);
                }
            }
        }

        /// <summary>
        /// Deserializes a DataContract XML string into T. The text is encoded as UTF-16 bytes and
        /// read by an XmlTextReader with Normalization off, so attribute values are not normalized
        /// and character range checks are relaxed, and with no XmlResolver, so external resources
        /// are not fetched. The serializer takes no known types, allows up to Int32.MaxValue
        /// objects in the graph, ignores extension data and does not keep object references.
        /// </summary>
        private T ReadObject<T>(string input) where T : class
        {
            using (MemoryStream memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(input)))
            {
                using (XmlTextReader reader = new XmlTextReader(memoryStream))
                {
                    reader.Normalization = false;
                    reader.XmlResolver = null;
                    return new DataContractSerializer(typeof(T), null, Int32.MaxValue, true, false, null).ReadObject(reader) as T;
                }
            }
        }

        #endregion

        #region Nested type: ModelTables

        /// <summary>
        /// Holds one table per model element kind. A subclass fills it in LoadModelData, and
        /// DeserializeModelFromTables passes each table to its matching step.
        /// </summary>
        internal class ModelTables
        {
            public ModelTables()
            {
            }

            internal SlimDataTable EntitiesTable { get; set; }
            /// <summary>
            /// Read by column name in ReadAdditionalProperties, so it needs the columns that
            /// DeserializePropertyXML appends, such as MaxStorageSize and isLocalized.
            /// </summary>
            internal SlimDataTable PropertiesTable { get; set; }
            internal SlimDataTable ActionTable { get; set; }
            internal SlimDataTable EntityViewTable { get; set; }
            internal SlimDataTable RelationsTable { get; set; }
            /// <summary>
            /// Read only when RelationsTable contains at least one logical relation row; its rows
            /// must then match logical relations already created by entity Guid and relation Guid.
            /// </summary>
            internal SlimDataTable LogicalRelationsTable { get; set; }
            internal SlimDataTable ValidationRulesTable { get; set; }
            internal SlimDataTable InterfacesTable { get; set; }
            internal SlimDataTable NamedSetDefinitionsTable { get; set; }
            /// <summary>
            /// Each permission row names at most one owner that is actually used, picked from the
            /// entity, property, relation, action and entity view id columns.
            /// </summary>
            internal SlimDataTable PermissionsTable { get; set; }
            internal SlimDataTable TriggerTable { get; set; }
            internal SlimDataTable CulturesTable { get; set; }
        }

        #endregion
    }
}
