using System;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Expressions;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Common;
using DaldaVia.Data.Import.Properties;
using System.Threading;
using DaldaVia.Data.QueryLanguage.Syntax;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Generic engine for importing data into a <see cref="DataContext"/>.
    /// </summary>
    public abstract class ImportEngine
    {
        internal static readonly Guid UpdateImportStateUuid = new Guid("25A82225-BBC2-4AC9-9B03-CC2E6FB11B50");

        private DataContext dataContext;
        private string currentWorksheetName;
        private int currentRowNumber;
        private CancellationToken cancellationToken;
        private Dictionary<ImportColumnDefinition, Dictionary<string, EntityObject>> selectCache = new Dictionary<ImportColumnDefinition, Dictionary<string, EntityObject>>();
        private List<ImportMessage> importMessages = new List<ImportMessage>();
        private byte[] originalSource;

        public abstract int CurrentRowCount { get; }

        /// <summary>
        /// Preprocesses the given <paramref name="sourceData"/> and returns a preview for the given <paramref name="sampleSize"/>.
        /// </summary>
        /// <param name="sampleSize">The sample size.</param>
        /// <param name="sourceData">The source data.</param>
        /// <param name="headerRowPosition">The 'Header row position' property definition value for each worksheet.</param>
        /// <returns>The preview.</returns>
        public abstract PreviewWorkbook LoadPreviewData(int sampleSize, byte[] sourceData, Dictionary<string, int> headerRowPosition = null, int defaultHeaderRowNumber = 1);

        /// <summary>
        /// Encodes the given <see cref="PreviewWorkbook"/> for a CTB.
        /// </summary>
        /// <param name="previewWorkbook">The preview workbook.</param>
        /// <returns>The source data to store in the CTB representing the preview workbook.</returns>
        public abstract byte[] SavePreviewData(PreviewWorkbook previewWorkbook);

        /// <summary>
        /// Gets or sets the name of the source file.
        /// </summary>
        /// <value>
        /// The name of the source file.
        /// </value>
        public string SourceFileName { get; set; }

        /// <summary>
        /// Gets or sets the original source of the imported file.
        /// </summary>
        public byte[] OriginalSource
        {
            get
            {
                return originalSource;
            }
            set
            {
                originalSource = value;
            }
        }

        /// <summary>
        /// Gets the data context.
        /// </summary>
        /// <value>
        /// The data context.
        /// </value>
        public DataContext DataContext
        {
            get
            {
                return dataContext;
            }
        }

        /// <summary>
        /// Gets or sets the name of the import definition.
        /// </summary>
        /// <value>
        /// The name of the import definition.
        /// </value>
        public string DefinitionName { get; set; }

        /// <summary>
        /// Gets or sets the pre process expression cache.
        /// </summary>
        /// <value>
        /// The pre process expression cache.
        /// </value>
        private Dictionary<Tuple<string, string, Type>, CompiledEnvironmentExpression<object>> PreProcessExpressionCache { get; set; }

        /// <summary>
        /// Starts a new import engine using the given <paramref name="dataContext"/>.
        /// </summary>
        /// <param name="dataContext"></param>
        public ImportEngine(DataContext dataContext)
        {
            this.dataContext = dataContext;
            PreProcessExpressionCache = new Dictionary<Tuple<string, string, Type>, CompiledEnvironmentExpression<object>>();
            // Every message raised through OnMessage increments MessageCount, which drives commit
            // and sheet aborts.
            this.OnMessage += (ImportEngine source, string worksheet, int row, ImportMessage.Kind severity, string message) =>
            {
                MessageCount++;
            };
        }

        /// <summary>
        /// Occurs when importing progress is made.
        /// </summary>
        public event ProgressCallback OnProgress;

        /// <summary>
        /// Occurs when a message is generated.
        /// </summary>
        public event MessageCallback OnMessage;

        /// <summary>
        /// Gets the message count.
        /// </summary>
        /// <value>
        /// The message count.
        /// </value>
        public int MessageCount { get; private set; }

        /// <summary>
        /// Occurs when the import report and metadata are ready.
        /// </summary>
        public event SaveReportCallback OnReportFinished;

        /// <summary>
        /// Occurs when a <see cref="EntityObject"/> is saved using the <see cref="ImportEngine"/>.
        /// </summary>
        public event EntityObjectSaved OnEntityObjectSaved;

        /// <summary>
        /// Represents the callback for the <see cref="ImportEngine.OnProgress"/> event about import progress.
        /// </summary>
        /// <param name="source">The import engine that generated the event.</param>
        /// <param name="worksheet">The name of the worksheet.</param>
        /// <param name="maximum">The maximum number of rows.</param>
        /// <param name="value">The current number of rows processed.</param>
        /// <param name="created">The number of rows in which new entities were created.</param>
        /// <param name="updated">The number of rows in which existing entities were updated.</param>
        public delegate void ProgressCallback(ImportEngine source, string worksheet, int maximum, int value, int created, int updated);

        /// <summary>
        /// Represents the callback for the <see cref="ImportEngine.OnMessage"/> event about any worksheet error.
        /// </summary>
        /// <param name="source">The import engine that generated the event.</param>
        /// <param name="worksheet">The name of the worksheet.</param>
        /// <param name="row">The row.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="message">The message.</param>
        public delegate void MessageCallback(ImportEngine source, string worksheet, int row, ImportMessage.Kind severity, string message);

        /// <summary>
        /// Represents the callback for the <see cref="ImportEngine.OnReportFinished"/> event about the import report and metadata.
        /// </summary>
        /// <param name="source">The import engine that generated the event.</param>
        /// <param name="reportData">The report data.</param>
        /// <param name="reportMimeType">The report MIME type.</param>
        /// <param name="sourceData">The source data.</param>
        /// <param name="sourceMimeType">The source data MIME type.</param>
        public delegate void SaveReportCallback(ImportEngine source, byte[] reportData, string reportMimeType, byte[] sourceData, string sourceMimeType);

        /// <summary>
        /// Represents the callback for the <see cref="ImportEngine.OnEntityObjectSaved"/> event about the import results data.
        /// </summary>
        /// <param name="source">The import engine that generated the event.</param>
        /// <param name="worksheet">The name of the worksheet.</param>
        /// <param name="entityObject">The saved entityObject.</param>
        public delegate void EntityObjectSaved(ImportEngine source, string worksheet, EntityObject entityObject);

        /// <summary>
        /// Formats the import status message.
        /// </summary>
        /// <param name="messageCount">The message count.</param>
        /// <param name="cancelled">if set to <c>true</c> the import was cancelled.</param>
        /// <returns>The formatted status message.</returns>
        public static string FormatStatusMessage(int messageCount, bool cancelled)
        {
            if (cancelled)
            {
                return Resources.ImportEngine_Cancelled;
            }
            else
            {
                return messageCount == 0 ? Resources.ImportEngine_Success : string.Format(Resources.ImportEngine_FailedWithMessages, messageCount);
            }
        }

        /// <summary>
        /// Checks whether the source data can be imported using the currently set properies.
        /// </summary>
        /// <returns>True if the source data can be imported, else false.</returns>
        public abstract bool PrepareImportWorkbook(ImportBookDefinition book);

        /// <summary>
        /// Prepare the next worksheet for processing.
        /// </summary>
        /// <returns></returns>
        public abstract bool PrepareImportSheet(ImportSheetDefinition sheet);

        /// <summary>
        /// Checks whether the current worksheet has more data rows left.
        /// </summary>
        /// <returns>True if the next worksheet has at least one more data row, else false.</returns>
        public abstract bool HasMoreRows();

        /// <summary>
        /// Moves to the next data row of the worksheet.
        /// </summary>
        public abstract void MoveToNextRow();

        /// <summary>
        /// Perform the preprocess expressions and determines the final value for the given <paramref name="sourceValue"/>.
        /// </summary>
        /// <param name="icd">The import column definition.</param>
        /// <param name="sourceValue">The value in source file to be preprocessed.</param>
        /// <returns>The preprocessed value.</returns>
        public object PreprocessValue(DataContext targetContext, ModelEntityBase targetEntity, ImportColumnDefinition icd, object sourceValue)
        {
            if (!string.IsNullOrEmpty(icd.PreprocessFormula))
            {
                var sourceValueType = sourceValue == null ? typeof(object) : sourceValue.GetType();
                // Compiled formulas are cached per entity, formula and source value type, since
                // the compiled form depends on the parameter type.
                var cacheKey = Tuple.Create(targetEntity.Name, icd.PreprocessFormula, sourceValueType);
                var qps = new[] { new QueryParameter("SourceValue", sourceValue) };
                CompiledEnvironmentExpression<object> preprocessExpression;
                if (!PreProcessExpressionCache.TryGetValue(cacheKey, out preprocessExpression))
                {
                    preprocessExpression = ExpressionCompiler.CompileEnvironmentExpression<object>(
                        icd.PreprocessFormula,
                        targetEntity,
                        false,
                        qps,
                        targetContext.Model);
                    PreProcessExpressionCache[cacheKey] = preprocessExpression;
                }
                return preprocessExpression.Function(null, targetContext.Environment, qps);
            }
            else
            {
                return sourceValue;
            }
        }

        /// <summary>
        /// Determines the key value for the given key column and current cell.
        /// </summary>
        /// <param name="dataContext">The data context to use.</param>
        /// <param name="targetEntity">The target entity to determine the key value for.</param>
        /// <param name="numbers">A <see cref="Dictionary{ImportColumnDefinition, int}"/> of 'number' IDCs.</param>
        /// <param name="kc">The key import column.</param>
        /// <param name="properties">The target properties of the imported entity.</param>
        /// <returns>The key value of the current cell.</returns>
        protected string GetKeyValue(DataContext dataContext, ModelEntityBase targetEntity,
            Dictionary<ImportColumnDefinition, int> numbers,
            ImportColumnDefinition kc,
            Dictionary<ImportColumnDefinition, ModelProperty> properties,
            object keyValue)
        {
            var prop = properties[kc];

            object castedKeyValue = null;
            if (!IsCellEmpty(keyValue))
            {
                if (prop.IsText())
                {
                    string strCastedKeyValue;
                    if (!GetCellValueString(keyValue, out strCastedKeyValue))
                    {
                        throw new ArgumentOutOfRangeException("keyValue", $"Value could not be converted to string: '{keyValue}'");
                    }
                    castedKeyValue = strCastedKeyValue;
                }
                else if (prop.IsDateTime())
                {
                    DateTime dtmCastedKeyValue;
                    if (!GetCellValueDateTime(keyValue, out dtmCastedKeyValue))
                    {
                        throw new ArgumentOutOfRangeException("keyValue", $"Value could not be converted to DateTime: '{keyValue}'");
                    }
                    castedKeyValue = dtmCastedKeyValue;
                }
                else if (prop.IsBoolean())
                {
                    bool blnCastedKeyValue;
                    if (!GetCellValueBoolean(keyValue, out blnCastedKeyValue))
                    {
                        throw new ArgumentOutOfRangeException("keyValue", $"Value could not be converted to boolean: '{keyValue}'");
                    }
                    castedKeyValue = blnCastedKeyValue;
                }
                else if (prop.IsGuid())
                {
                    Guid gldCastedKeyValue;
                    if (!GetCellValueGuid(keyValue, out gldCastedKeyValue))
                    {
                        throw new ArgumentOutOfRangeException("keyValue", $"Value could not be converted to Guid: '{keyValue}'");
                    }
                    castedKeyValue = gldCastedKeyValue;
                }
                else if (prop.IsNumeric())
                {
                    decimal dcmCastedKeyValue;
                    if (!GetCellValueDecimal(keyValue, out dcmCastedKeyValue))
                    {
                        throw new ArgumentOutOfRangeException("keyValue", $"Value could not be converted to decimal: '{keyValue}'");
                    }
                    castedKeyValue = dcmCastedKeyValue;
                }
                else
                {
                    throw new NotSupportedException($"Unsupported property type: {prop.GetType().Name}.");
                }

            }
            if (castedKeyValue != null)
            {
                // The preprocess formula runs on the typed key, so the key matches the value that
                // would be stored in the property.
                castedKeyValue = PreprocessValue(dataContext, targetEntity, kc, castedKeyValue);
            }
            // An empty or preprocessed-to-null key is encoded as "@", matching the "@"
            // CreateExpression returns for null database values.
            if (castedKeyValue == null) return "@";
            if (prop.IsText())
            {
                // Doubling "|" and "@" keeps a text key apart from the "|" separator and the "@"
                // null marker, e.g. "a|b" becomes "a||b" and cannot collide with two keys "a" and
                // "b".
                return ((string)castedKeyValue).Replace("|", "||").Replace("@", "@@");
            }
            else if (prop.IsDateTime())
            {
                return FormatDateCanonical.Format((DateTime?)castedKeyValue, true);
            }
            else if (prop.IsBoolean())
            {
                return (bool)castedKeyValue ? "1" : "0";
            }
            else if (prop.IsGuid())
            {
                return castedKeyValue.ToString();
            }
            else if (prop.IsNumeric())
            {
                // Format "G" must produce the same text as FormatNumber with "d" on the database
                // side; CreateExpression only allows scale 0 for this reason.
                return ((decimal)castedKeyValue).ToString("G");
            }
            else
            {
                throw new NotSupportedException();
            }

        }

        /// <summary>
        /// Tries to find a relation target object.
        /// </summary>
        /// <param name="column">The import column definition.</param>
        /// <param name="targetRelation">The relation to search in.</param>
        /// <param name="value">The value to search for.</param>
        /// <param name="resultingEntityObject">The entity acting as target for the relation.</param>
        /// <returns>True if the target entity could be found in the database, else false.</returns>
        protected virtual bool TryFindRelation(ImportColumnDefinition column, Relation targetRelation, string value, bool includeAll, out EntityObject resultingEntityObject)
        {
            Dictionary<string, EntityObject> lookup = null;
            if (!selectCache.TryGetValue(column, out lookup))
            {
                lookup = new Dictionary<string, EntityObject>();
                selectCache.Add(column, lookup);
            }
            if (!lookup.TryGetValue(value, out resultingEntityObject))
            {
                // We use the RelationMatchPath to match the values in the relationtarget to the source.
                string matchPath = !string.IsNullOrEmpty(column.RelationMatchPath) ? column.NonPrefixedRelationMatchPath :
                    !string.IsNullOrEmpty(targetRelation.Target.DefaultDisplayPropertyName) ? targetRelation.Target.DefaultDisplayPropertyName :
                    targetRelation.Target.Properties.Count > 0 ? targetRelation.Target.Properties.First().Name :
                    targetRelation.Target.Relations.Count > 0 ? targetRelation.Target.Relations.First().Name : "ObjectUuid";
                Expression matchPathExpression = TCQLExpression.Property(matchPath);
                ModelProperty targetProperty = null;
                if (targetRelation.Target.Properties.TryGetValue(matchPath, out targetProperty))
                {
                    // Numeric and date values are formatted into text on the database side because
                    // the lookup value is always a string.
                    if (targetProperty.IsNumeric())
                    {
                        matchPathExpression = TCQLExpression.FunctionCall("FormatNumber",
                            matchPathExpression,
                            TCQLExpression.Constant("d"));
                    }
                    else if (targetProperty.IsDateTime())
                    {
                        matchPathExpression = TCQLExpression.FunctionCall("FormatDateCanonical",
                            matchPathExpression,
                            TCQLExpression.Constant(true));
                    }
                }
                var whereExpression = TCQLExpression.MakeBinary(BinaryOperator.IsEqual, matchPathExpression, TCQLExpression.Parameter("Name"));
                var targetQuery = TCQLExpression.Query(
                    TCQLExpression.From(targetRelation.Target.Name), whereExpression, TCQLExpression.SelectAlias());

                var result = DataContext.Select(targetQuery.ToTCQL(), new[] { new QueryParameter("Name", value) },
                    new SelectSettings
                    {
                        IncludeAll = includeAll
                    });

                // Only exactly one hit counts as found; zero or several hits are not cached, so
                // they are queried again for the same value.
                if (result != null && result.Count == 1)
                {
                    resultingEntityObject = result.First();
                    if (resultingEntityObject != null)
                    {
                        lookup.Add(value, resultingEntityObject);
                    }
                }
                else
                {
                    if (!column.Optional)
                    {
                        string localizedEntityName = null;
                        if (dataContext.Localizer == null)
                        {
                            localizedEntityName = targetRelation.Target.InvariantFriendlyName;
                        }
                        else
                        {
                            localizedEntityName = dataContext.Localizer.GetLocalizedFriendlyName(targetRelation.Target, System.Globalization.CultureInfo.CurrentUICulture);
                        }
                        if (result != null && result.Count > 1)
                        {
                            var message = string.Format(Resources.ImportEngine_MoreThanOneFound, targetRelation.Target.Name, column.RelationMatchPath, value, localizedEntityName);
                            AddMessage(ImportMessage.Kind.Warning, message);
                        }
                        else
                        {
                            var message = string.Format(Resources.ImportEngine_NoneFound, targetRelation.Target.Name, column.RelationMatchPath, value, localizedEntityName);
                            AddMessage(ImportMessage.Kind.Warning, message);
                        }

                    }
                }
            }
            // An optional column reports success with a null result, which clears the relation in
            // ImportColumn.
            return resultingEntityObject != null || column.Optional;
        }

        /// <summary>
        /// Attempts to fill in the value in sourceProperty into the given destinationColumnCell.
        /// </summary>
        /// <param name="column">The import column definition.</param>
        /// <param name="targetProperty">The destination property to fill in.</param>
        protected virtual void TrySetProperty(ImportColumnDefinition column, ModelProperty targetProperty, EntityObject target, object cellValue)
        {
            bool ce = IsCellEmpty(cellValue);
            object value = null;
            bool conversionSuccess = false;

            if (!ce)
            {
                ImportColumnType sourceType = column.SourceColumnType;
                if (sourceType == ImportColumnType.Auto)
                {
                    if (targetProperty is TextProperty || targetProperty is BinaryProperty)
                    {
                        sourceType = ImportColumnType.Text;
                    }
                    else if (targetProperty is DateTimeProperty)
                    {
                        sourceType = ImportColumnType.DateTime;
                    }
                    else if (targetProperty is DateProperty)
                    {
                        sourceType = ImportColumnType.Date;
                    }
                    else if (targetProperty is GuidProperty)
                    {
                        sourceType = ImportColumnType.Guid;
                    }
                    else if (targetProperty is NumericProperty)
                    {
                        sourceType = ImportColumnType.Numeric;
                    }
                    else if (targetProperty is BooleanProperty)
                    {
                        sourceType = ImportColumnType.Boolean;
                    }
                }
                if (sourceType == ImportColumnType.Text)
                {
                    string str;
                    if (GetCellValueString(cellValue, out str))
                    {
                        value = str;
                        conversionSuccess = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, $"Could not parse a string in source column {column.SourceColumnName}: '{cellValue}'");
                    }
                }
                else if (sourceType == ImportColumnType.DateTime)
                {
                    DateTime dtm;
                    if (GetCellValueDateTime(cellValue, out dtm))
                    {
                        value = dtm;
                        conversionSuccess = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, $"Could not parse date time in source column {column.SourceColumnName}: '{cellValue}'");
                    }
                }
                else if (sourceType == ImportColumnType.Date)
                {
                    DateTime dtm;
                    if (GetCellValueDateTime(cellValue, out dtm))
                    {
                        value = dtm.Date;
                        conversionSuccess = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, $"Could not parse date in source column {column.SourceColumnName}: '{cellValue}'");
                    }
                }
                else if (sourceType == ImportColumnType.Guid)
                {
                    Guid gld;
                    if (GetCellValueGuid(cellValue, out gld))
                    {
                        value = gld;
                        conversionSuccess = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, $"Could not parse guid in source column {column.SourceColumnName}: '{cellValue}'");
                    }
                }
                else if (sourceType == ImportColumnType.Numeric)
                {
                    decimal dcm;
                    if (GetCellValueDecimal(cellValue, out dcm))
                    {
                        value = dcm;
                        conversionSuccess = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, $"Could not parse decimal in source column {column.SourceColumnName}: '{cellValue}'");
                    }
                }
                else if (sourceType == ImportColumnType.Boolean)
                {
                    bool blnValue;
                    if (GetCellValueBoolean(cellValue, out blnValue))
                    {
                        value = blnValue;
                        conversionSuccess = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, $"Could not parse boolean in source column {column.SourceColumnName}: '{cellValue}'");
                    }
                }
                else
                {
                    this.AddMessage(ImportMessage.Kind.Error, $"Unexpected type {sourceType} of source column {column.SourceColumnName}");
                }
            }
            else
            {
                value = null;
                // An empty cell counts as converted so the preprocess formula still runs and can
                // supply a value.
                conversionSuccess = true;
            }
            if (conversionSuccess)
            {
                var finalValue = PreprocessValue(this.DataContext, target.Entity, column, value);
                var numericProperty = targetProperty as NumericProperty;
                if (numericProperty != null)
                {
                    var dcmNullable = finalValue as decimal?;
                    if (dcmNullable.HasValue)
                    {
                        // Decimals are rounded to the property's precision and scale; values too
                        // large for the precision throw and become a column error.
                        finalValue = System.Data.SqlTypes.SqlDecimal.ConvertToPrecScale((System.Data.SqlTypes.SqlDecimal)dcmNullable.Value, numericProperty.Precision, numericProperty.Scale).Value;
                    }
                }

                if (targetProperty is DateTimeProperty)
                {
                    var dtmNullable = finalValue as DateTime?;
                    if (dtmNullable.HasValue)
                    {
                        // Converting through SqlDateTime rejects dates outside its range and
                        // rounds to its time resolution.
                        finalValue = new System.Data.SqlTypes.SqlDateTime(dtmNullable.Value).Value;
                    }
                }

                if (targetProperty is BinaryProperty)
                {
                    if (finalValue != null && finalValue is string)
                    {
                        // Text for binary properties is stored as UTF-8 bytes.
                        finalValue = System.Text.Encoding.UTF8.GetBytes(finalValue as string);
                    }
                }

                target.SetMember(column.TargetPropertyName, finalValue);
            }
        }

        /// <summary>
        /// Determines whether the given value should be considered empty.
        /// </summary>
        /// <param name="cellValue">The value.</param>
        /// <returns>True if the value should be considered empty, else false.</returns>
        protected virtual bool IsCellEmpty(object cellValue)
        {
            // Any value whose ToString is empty counts as empty.
            return cellValue == null || string.IsNullOrEmpty(cellValue.ToString());
        }

        /// <summary>
        /// Attempts to convert the current cell type into a string representation.
        /// </summary>
        /// <param name="cellValue">The cell.</param>
        /// <param name="s">The resulting string value.</param>
        /// <returns>True if the type of the cell's value could be interpreted as a string, else false.</returns>
        protected virtual bool GetCellValueString(object cellValue, out string s)
        {
            s = cellValue.ToString();
            return true;
        }

        /// <summary>
        /// Attempts to convert the current cell type into a DateTime representation.
        /// </summary>
        /// <param name="cellValue">The cell.</param>
        /// <param name="dt">The resulting DateTime value.</param>
        /// <returns>True if the type of the cell's value could be interpreted as a DateTime, else false.</returns>
        protected virtual bool GetCellValueDateTime(object cellValue, out DateTime dt)
        {
            return System.DateTime.TryParse(cellValue.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out dt);
        }

        /// <summary>
        /// Attempts to convert the current cell type into a Guid representation.
        /// </summary>
        /// <param name="cellValue">The cell.</param>
        /// <param name="g">The resulting Guid value.</param>
        /// <returns>True if the type of the cell's value could be interpreted as a Guid, else false.</returns>
        protected virtual bool GetCellValueGuid(object cellValue, out Guid g)
        {
            return Guid.TryParse(cellValue.ToString(), out g);
        }

        /// <summary>
        /// Attempts to convert the current cell type into a decimal representation.
        /// </summary>
        /// <param name="cellValue">The cell.</param>
        /// <param name="d">The resulting decimal value.</param>
        /// <returns>True if the type of the cell's value could be interpreted as a decimal, else false.</returns>
        protected virtual bool GetCellValueDecimal(object cellValue, out decimal d)
        {
            return decimal.TryParse(cellValue.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out d);
        }

        /// <summary>
        /// Attempts to convert the current cell type into a boolean representation.
        /// </summary>
        /// <param name="cellValue">The cell.</param>
        /// <param name="b">The resulting boolean value.</param>
        /// <returns>True if the type of the cell's value could be interpreted as a boolean, else false.</returns>
        protected virtual bool GetCellValueBoolean(object cellValue, out bool b)
        {
            if (Boolean.TryParse(cellValue.ToString(), out b))
            {
                return true;
            }
            else
            {
                int n;
                if (System.Int32.TryParse(cellValue.ToString(), out n))
                {
                    // Any non-zero integer means true, e.g. "2" gives true.
                    b = n == 0 ? false : true;
                    return true;
                }

                var strValue = cellValue.ToString();
                if (string.IsNullOrWhiteSpace(strValue))
                {
                    b = false;
                    return false;
                }

                // Matching is case-sensitive: "yes" is not accepted.
                if (strValue == "Y" || strValue == "Yes" || strValue == "J" || strValue == "Ja")
                {
                    b = true;
                    return true;
                }
                else if (strValue == "N" || strValue == "No" || strValue == "N" || strValue == "Nein")
                {
                    b = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        /// <param name="isModification">if set to <c>true</c> [is modification].</param>
        public virtual void SetRowMessage(ImportSheetDefinition sheetDefinition, string text, bool isError, bool isModification)
        {
        }

        /// <summary>
        /// Gets the report metadata.
        /// </summary>
        /// <param name="filename">The report filename.</param>
        /// <param name="mimeType">The MIME type.</param>
        public virtual void GetReportMetadata(string definitionName, DateTime exportTimestamp, out string filename, out string mimeType)
        {
            filename = "Report.txt";
            mimeType = "text/plain";
        }

        /// <summary>
        /// Adds the given message.
        /// </summary>
        /// <param name="kind">The kind of the message.</param>
        /// <param name="message">The message.</param>
        protected void AddMessage(ImportMessage.Kind kind, string message)
        {
            this.importMessages.Add(new ImportMessage(this.currentWorksheetName, this.currentRowNumber, kind, message));
            // Listener exceptions are logged and swallowed so a faulty handler cannot abort the
            // import.
            if (OnMessage != null)
            {
                try
                {
                    OnMessage(this, this.currentWorksheetName, this.currentRowNumber, kind, message);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warning, ex, "An exception occurred while notifying OnMessage listeners.");
                }
            }
        }

        /// <summary>
        /// Adds an additional import message due to an exception.
        /// </summary>
        /// <param name="e">The exception to add an import message for.</param>
        protected void AddMessage(Exception e)
        {
            Logger.Write(LogLevel.Error, e);
            this.AddMessage(ImportMessage.Kind.Error, e.Message);
        }

        /// <summary>
        /// Imports a certain column.
        /// </summary>
        /// <param name="column">The import column definition.</param>
        /// <param name="cellValue">The value in source file.</param>
        /// <param name="target">The entity to update with the new colum value.</param>
        protected virtual void ImportColumn(ImportColumnDefinition column, object cellValue, EntityObject target, bool includeAllinRelations)
        {
            ModelEntityBase targetModelEntityBase = target.Entity;
            ModelProperty targetProperty = null;
            Relation targetRelation = null;
            if (targetModelEntityBase.Properties.TryGetValue(column.TargetPropertyName, out targetProperty))
            {
                ModelProperty destProp = targetModelEntityBase.Properties[column.TargetPropertyName];
                TrySetProperty(column, destProp, target, cellValue);
            }
            else if (targetModelEntityBase.Relations.TryGetValue(column.TargetPropertyName, out targetRelation))
            {
                // Was string already, eschew the need to call GetCellValueString for simple strings:
                string directValue = cellValue as string;
                // A string cell, even empty, is passed on, as is any cell when a preprocess
                // formula exists, so the formula can map it.
                if (directValue != null || !IsCellEmpty(cellValue) || !String.IsNullOrEmpty(column.PreprocessFormula))
                {
                    string value;
                    if (directValue == null)
                        GetCellValueString(cellValue, out value);
                    else
                        value = directValue;

                    object finalValue = PreprocessValue(this.DataContext, target.Entity, column, value);
                    // A null or empty result clears the relation; a failed lookup of a required
                    // column leaves it unchanged and adds a warning.
                    if (finalValue != null && !string.IsNullOrEmpty(finalValue.ToString()))
                    {
                        EntityObject resultingEntityObject;
                        if (TryFindRelation(column, targetRelation, finalValue.ToString(), includeAllinRelations, out resultingEntityObject))
                        {
                            SetRelationMember(column, target, resultingEntityObject);
                        }
                    }
                    else
                    {
                        SetRelationMember(column, target, null);
                    }
                }
                else
                {
                    SetRelationMember(column, target, null);
                }
            }
            else
            {
                throw new Exception("target property was not found. Please check if the import definition is correct.");
            }
        }

        /// <summary>
        /// Loads the objects to update.
        /// </summary>
        /// <param name="isd">The import sheet definition.</param>
        /// <param name="dataContext">The data context.</param>
        /// <param name="keyColumns">The key columns.</param>
        /// <param name="keyValues">The key values.</param>
        /// <param name="targetEntity">The target entity.</param>
        /// <returns>A list of <see cref="EntityObject"/>s to be updated.</returns>
        private static List<EntityObject> LoadObjectsToUpdate(ImportSheetDefinition isd, DataContext dataContext, ImportColumnDefinition[] keyColumns, IEnumerable<KeyValuePair<int, string>> keyValues, ModelEntityBase targetEntity)
        {
            // No keys means no query; an empty list is returned.
            if (!keyValues.Any()) return new List<EntityObject>();

            Expression[] keyExpressions = keyColumns.Select(kc =>
            {
                return CreateExpression(kc, targetEntity);
            }).ToArray();

            Expression keyValue = keyExpressions[0];
            for (int i = 1; i < keyExpressions.Length; i++)
            {
                // Parts are joined with "|", e.g. keys "A" and "1" give "A|1", the same layout as
                // the source side.
                keyValue = TCQLExpression.MakeBinary(BinaryOperator.Add, TCQLExpression.MakeBinary(BinaryOperator.Add, keyValue, TCQLExpression.Constant("|")), keyExpressions[i]);
            }

            BinaryExpression keyValueIn = null;
            var queryParams = new List<QueryParameter>();
            if (dataContext.DbClient.SupportsTableValuedParameters)
            {
                queryParams.Add(new QueryParameter("ImportKeys", TableValuedParameterHelper.BuildDataTable(keyValues.Select(v => v.Value).ToArray())));
                keyValueIn = TCQLExpression.MakeBinary(BinaryOperator.In, keyValue, TCQLExpression.Parameter("ImportKeys"));
            }
            else
            {
                List<Parameter> paramList = new List<Parameter>();
                var index = 0;
                foreach(var v in keyValues)
                {
                    var paramName = $"KV{index}";
                    paramList.Add(TCQLExpression.Parameter(paramName));
                    queryParams.Add(new QueryParameter(paramName,v.Value));
                    ++index;
                }
                keyValueIn = TCQLExpression.MakeBinary(BinaryOperator.In, keyValue, TCQLExpression.Set(paramList.ToArray()));
            }


            var targetQuery = TCQLExpression.Query(
                TCQLExpression.From(isd.TargetModelEntityName), keyValueIn, TCQLExpression.SelectAlias());


            var vis = new SyntaxASTToTCQL();
            targetQuery.Accept(vis);
            var selectSettings = new SelectSettings
            {
                WithUpdateLock = true,
                BlobHandling = BlobHandling.IncludeLoad
            };

            var objectsToUpdate = dataContext.Select(vis.Result, queryParams, selectSettings).ToList();
            return objectsToUpdate;
        }

        /// <summary>
        /// Creates the expression.
        /// </summary>
        /// <param name="column">The key column.</param>
        /// <param name="targetEntity">The target entity.</param>
        /// <returns>An <see cref="ExpressionFunctionCall" />.</returns>
        private static Expression CreateExpression(ImportColumnDefinition column, ModelEntityBase targetEntity)
        {
            Expression retVal = null;
            Expression relationProperty = null;
            ModelProperty keyProperty = null;
            if (targetEntity.Properties.Contains(column.TargetPropertyName))
            {
                relationProperty = TCQLExpression.Property(column.TargetPropertyName);
                keyProperty = targetEntity.Properties[column.TargetPropertyName];
            }
            else
            {
                relationProperty = TCQLExpression.Property(column.TargetPropertyName, column.NonPrefixedRelationMatchPath);
                keyProperty = targetEntity.Relations[column.TargetPropertyName].Target.Properties[column.NonPrefixedRelationMatchPath];
            }

            if (keyProperty.IsText())
            {
                retVal = TCQLExpression.FunctionCall("Replace", TCQLExpression.FunctionCall("Replace", relationProperty, TCQLExpression.Constant("|"), TCQLExpression.Constant("||")), TCQLExpression.Constant("@"), TCQLExpression.Constant("@@"));
            }
            else if (keyProperty.IsBoolean())
            {
                retVal = TCQLExpression.FunctionCall("Iif", TCQLExpression.MakeBinary(BinaryOperator.IsEqual, relationProperty, TCQLExpression.Constant(true)), TCQLExpression.Constant("1"), TCQLExpression.Constant("0"));
            }
            else if (keyProperty.IsGuid())
            {
                // Concatenating with an empty string turns the Guid into text for comparison with
                // the source key.
                retVal = TCQLExpression.MakeBinary(BinaryOperator.Add, TCQLExpression.Constant(string.Empty), relationProperty);
            }
            else if (keyProperty.IsDateTime())
            {
                retVal = TCQLExpression.FunctionCall("FormatDateCanonical", relationProperty, TCQLExpression.Constant(true));
            }
            else if (keyProperty.IsNumeric())
            {
                var n = keyProperty as NumericProperty;
                if (n == null || n.Scale != 0)
                {
                    throw new NotSupportedException($"Only NumericProperties with scale 0 (integers) can be used as a key column: {keyProperty.Name}, {keyProperty.GetType().Name}");
                }

                retVal = TCQLExpression.FunctionCall("FormatNumber", relationProperty, TCQLExpression.Constant("d"));
            }
            else
            {
                throw new NotSupportedException($"Unsupported property type in expression creation: {keyProperty.Name}, {keyProperty.GetType().Name}");
            }

            // Null database values map to "@", the same marker GetKeyValue uses for empty source
            // keys.
            retVal = TCQLExpression.FunctionCall("Iif", TCQLExpression.MakeBinary(BinaryOperator.IsEqual, relationProperty, TCQLExpression.Null), TCQLExpression.Constant("@"), retVal);

            return retVal;
        }

        /// <summary>
        /// Partitions the specified array.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sequence">The array to partition.</param>
        /// <param name="size">The size.</param>
        /// <returns>An enumeration of partitions.</returns>
        private static IEnumerable<IEnumerable<T>> Partition<T>(IEnumerable<T> sequence, int size)
        {
            var result = new List<T>(size);
            foreach (var v in sequence)
            {
                result.Add(v);
                if (result.Count == size)
                {
                    // A new list is started after each yield so handed-out partitions are not
                    // modified later.
                    yield return result;
                    result = new List<T>(size);
                }
            }

            if (result.Count > 0)
            {
                yield return result;
            }
        }

        /// <summary>
        /// Gets the key columns.
        /// </summary>
        /// <param name="sheetDefiniton">The sheet definition.</param>
        /// <returns>An array of key columns.</returns>
        private static ImportColumnDefinition[] RetrieveKeyColumns(ImportSheetDefinition sheetDefiniton)
        {
            return sheetDefiniton.Columns.Where(x => x.IsKey).ToArray();
        }

        /// <summary>
        /// Sets the relation member.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="target">The target.</param>
        /// <param name="r">The r.</param>
        private static void SetRelationMember(ImportColumnDefinition column, EntityObject target, EntityObject r)
        {
            // The current target is read from the loaded member or else from the stored
            // identifier, which may be a Guid.
            var originalRelation = target.GetMember(column.TargetPropertyName) ?? target.RelationIdentifiers.GetMember(column.TargetPropertyName, false);
            if (r == null && originalRelation == null)
            {
                return;
            }
            if (r != null && originalRelation != null)
            {
                // Setting the same target again is skipped so an unchanged relation does not mark
                // the object changed.
                if (r.ObjectUuid == (originalRelation is Guid ? (Guid)originalRelation : ((EntityObject)originalRelation).ObjectUuid))
                {
                    return;
                }
            }
            target.SetMember(column.TargetPropertyName, r);
            if (r == null)
            {
                // Clearing also removes the stored identifier so the old target is not kept.
                target.RelationIdentifiers.SetMember(column.TargetPropertyName, null);
            }
        }

        /// <summary>
        /// Fetches the items to update.
        /// </summary>
        /// <param name="isd">The import sheet definition.</param>
        /// <param name="targetEntity">The target entity.</param>
        /// <param name="keyValues">The matching key values.</param>
        /// <returns>
        /// The existing items by their compound key.
        /// </returns>
        private Dictionary<string, EntityObject> FetchItemsToUpdate(ImportSheetDefinition isd, ModelEntityBase targetEntity, out Dictionary<int, string> keyValues, int headerRowPosition)
        {
            var retVal = new Dictionary<string, EntityObject>();
            var keyColumns = RetrieveKeyColumns(isd);
            // No key columns leaves keyValues null, which makes every row be imported as new.
            if (keyColumns.Count() == 0)
            {
                keyValues = null;
                return retVal;
            }

            Expression[] keyExpressions = keyColumns.Select(kc =>
            {
                return CreateExpression(kc, targetEntity);
            }).ToArray();

            Expression keyValue = keyExpressions[0];
            for (int j = 1; j < keyExpressions.Length; j++)
            {
                keyValue = TCQLExpression.MakeBinary(BinaryOperator.Add, TCQLExpression.MakeBinary(BinaryOperator.Add, keyValue, TCQLExpression.Constant("|")), keyExpressions[j]);
            }

            // Create query
            var vis = new SyntaxASTToTCQL();
            keyValue.Accept(vis);
            var keyExpression = vis.Result;

            keyValues = FetchUpdateKeys(keyColumns, targetEntity, headerRowPosition);

            // Duplicate keys in the source abort matching for the whole sheet: one error per
            // duplicate key is added and an empty cache is returned, and ImportSheet then stops
            // because MessageCount is above zero.
            var duplicateGroups = keyValues.Values.GroupBy(k => k).Where(g => g.Count() > 1).ToList();
            if (duplicateGroups.Any())
            {
                foreach (var dg in duplicateGroups)
                {
                    this.AddMessage(ImportMessage.Kind.Error, $"Import key is not unique. The source file contains multiple rows with the key '{dg.Key}'.");
                }
                return retVal;
            }

            var msg = $"{currentWorksheetName} - {Resources.ImportEngine_FetchExistingItems}";
            
            var sliceSize = 200;

            // With table-valued parameters all keys go in one query. Otherwise they are split into
            // slices of 200, each slice becoming its own IN list of KV0..KV199 parameters, so the
            // parameter count per query stays bounded.
            var keyLists = dataContext.DbClient.SupportsTableValuedParameters ? new[] { keyValues } : Partition(keyValues, sliceSize);

            int i = 0;
            foreach (var keyList in keyLists)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var list = keyList;
                var objectsToUpdate = LoadObjectsToUpdate(isd, this.DataContext, keyColumns, list, targetEntity);

                foreach (var o in objectsToUpdate)
                {
                    // The compound key is evaluated on the loaded object with the same expression
                    // used in the query, so it matches the strings produced by FetchUpdateKeys for
                    // the source rows.
                    string compoundKeyValue = o.Evaluate<string>(keyExpression);
                    if (compoundKeyValue != null && !string.Empty.Equals(compoundKeyValue))
                    {
                        // A second database object with the same compound key is reported as an
                        // error and ignored; the first one loaded stays the update target.
                        if (retVal.ContainsKey(compoundKeyValue))
                        {
                            AddMessage(ImportMessage.Kind.Error,
                                $"Import key is not unique. The database contains multiple items with the key '{compoundKeyValue}'.");
                        }
                        else
                        {
                            retVal.Add(compoundKeyValue, o);
                        }
                    }
                }

                ++i;
                // Progress is clamped to the key count, e.g. 450 keys in slices of 200 report 200,
                // 400, then 450 rather than 600.
                ReportProgress(msg, keyValues.Count, Math.Min(sliceSize * i, keyValues.Count), 0, 0);
            }
            return retVal;
        }

        /// <summary>
        /// Gets the target entity object.
        /// </summary>
        /// <param name="sheetDefinition">The sheet definition.</param>
        /// <param name="updateCache">The update cache.</param>
        /// <param name="rowKeyLookup">The row key lookup.</param>
        /// <param name="entity">The entity.</param>
        /// <returns>A new EntityObject or the object that has to be updated.</returns>
        private EntityObject GetTargetEntityObject(ImportSheetDefinition sheetDefinition, Dictionary<string, EntityObject> updateCache, Dictionary<int, string> rowKeyLookup, ModelEntityBase entity)
        {
            // Rows with a key reuse the loaded object for that key; a key with no match gets a new
            // object stored under the key, so a later row with the same key would update it
            // instead of creating another.
            if (rowKeyLookup != null && rowKeyLookup.ContainsKey(currentRowNumber))
            {
                if (!updateCache.ContainsKey(rowKeyLookup[currentRowNumber]))
                {
                    updateCache[rowKeyLookup[currentRowNumber]] = entity.CreateEntityObject<EntityObject>(this.DataContext.Environment);
                }
                return updateCache[rowKeyLookup[currentRowNumber]];
            }
            else
            {
                // Without key columns every row creates a new object.
                return entity.CreateEntityObject<EntityObject>(this.DataContext.Environment);
            }
        }

        /// <summary>
        /// Reports the progress.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="maximum">The maximum.</param>
        /// <param name="current">The current.</param>
        /// <param name="created">The created objects count.</param>
        /// <param name="updated">The updated objects count.</param>
        private void ReportProgress(string worksheet, int maximum, int current, int created, int updated)
        {
            if (this.OnProgress != null)
            {
                try
                {
                    this.OnProgress(this, worksheet, maximum, current, created, updated);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warning, ex, "An exception occurred while notifying OnProgress listeners.");
                }
            }
        }

        /// <summary>
        /// Prepares the source data.
        /// </summary>
        /// <param name="sourceData">The source data.</param>
        /// <param name="definitionName">The name of the definiton.</param>
        /// <returns>The prepared source data.</returns>
        /// <exception cref="ValidationException">Could not execute preprocessing action.</exception>
        private byte[] PrepareSourceData(byte[] sourceData, string definitionName)
        {
            string actionName = $"{definitionName}Preprocess";
            ModelAction action = null;
            if (this.DataContext.Model.Actions.TryGetValue(actionName, out action))
            {
                Logger.Write(LogLevel.Info, "PrepareSourceData: Found matching action {0}", actionName);
                ModelEntity importEntity = new ModelEntity { Name = "ImportPreprocessing" };
                string propName = "ImportData";
                importEntity.Properties.Add(new BinaryProperty { Name = propName, ContentProcessing = ContentProcessing.None });
                var importData = importEntity.NewInstance();
                importData.SetMember(propName, sourceData);
                ActionResult result = this.DataContext.ExecuteAction(action, new EntityObject[0], null, importData);
                if (result.Exception != null)
                {
                    throw new ValidationException("Could not execute preprocessing action.", result.Exception);
                }
                return importData.GetMember(propName) as byte[];
            }
            else
            {
                return sourceData;
            }
        }

        /// <summary>
        /// Perform the post processing expressions.
        /// </summary>
        /// <param name="dataContext">The Datacontext.</param>
        /// <param name="eo">The <see cref="EntityObject"/> to process.</param>
        /// <param name="columnDefinitions">The <see cref="ImportColumnDefinition"/> to post process.</param>
        /// <param name="includeAllinRelations">Indicates to include all in relations.</param>
        public void PerformPostProcessExpressions(DataContext dataContext, EntityObject eo, IEnumerable<ImportColumnDefinition> columnDefinitions, bool includeAllinRelations)
        {
            var postProcColumns = columnDefinitions.Where(x => !string.IsNullOrEmpty(x.PostprocessFormula));
            foreach (ImportColumnDefinition icd in postProcColumns)
            {
                var result = eo.Evaluate<object>(icd.PostprocessFormula, dataContext.Environment);
                // String results on columns with a match path are resolved as relations; other
                // results are set directly.
                if (result is string && !string.IsNullOrWhiteSpace(icd.RelationMatchPath))
                {
                    ImportColumn(icd, result, eo, includeAllinRelations);
                }
                else
                {
                    eo.SetMember(icd.TargetPropertyName, result);
                }
            }
        }

        /// <summary>
        /// Performs the import of <paramref name="sourceData"/>, using the provided <paramref name="definition"/> and the associated <paramref name="dataContext"/>.
        /// </summary>
        /// <param name="definition">The import definition.</param>
        ///<param name="saveOnSuccess">If the import is successful, save data in the provided <paramref name="dataContext"/> if true, else (if false or if unsuccessful) just leave it and don't perform changes.</param>
        /// <param name="sourceData">The source data of the import.</param>
        /// <param name="definitionName">The name of the import definition.</param>
        /// <param name="importTaskId">The unique ID of the import task</param>
        /// <param name="definitionId">The optional ID of the definition object in database</param>
        public void PerformImport(ImportBookDefinition definition, bool saveOnSuccess, byte[] sourceData, string definitionName, Guid importTaskId, Guid? definitionId = null, CancellationToken? cancelToken = null)
        {
            Logger.Write(LogLevel.Info, "PerformImport starting (importTaskId = {0})", importTaskId);
            // The preprocess action may replace the source bytes, and the replaced bytes are what
            // is imported and stored in the log.
            sourceData = PrepareSourceData(sourceData, definitionName);
            this.MessageCount = 0;

            this.OriginalSource = sourceData;

            this.cancellationToken = cancelToken ?? CancellationToken.None;

            DateTime exportTimestamp = DateTime.UtcNow;
            bool isSucceeded = false;
            bool isCancelled = false;

            bool updateImportState = DataContext.DbClient.HasBatchInstalled(UpdateImportStateUuid);

            byte[] reportData = new byte[0];
            string reportFilename = "Report.txt";
            string reportMimeType = "text/plain";
            string sourceFilename = "Source.txt";
            string sourceMimeType = "text/plain";

            // The log object is saved before the transaction begins so the run is recorded even
            // when the import is rolled back.
            EntityObject importLog = this.DataContext.Model.Entities["APP_ImportLog"].CreateEntityObject<EntityObject>(this.DataContext.Environment);
            importLog.SetMember("APP_ImportDateTime", exportTimestamp);
            importLog.SetMember("APP_UserDetail", this.DataContext.Environment.CurrentUser);
            importLog.SetMember("APP_ImportTaskId", importTaskId);

            var isTestImport = !saveOnSuccess;
            importLog.SetMember("APP_Succeeded", false);
            if (updateImportState)
            {
                importLog.SetMember("APP_Completed", false);
            }
            importLog.SetMember("APP_IsTestImport", isTestImport);
            
            // The report and source fields start with an empty array and are overwritten once the
            // run is finished.
            importLog.RelationIdentifiers["APP_Definition"] = definitionId;
            importLog.SetMember("APP_ReportFileName", reportFilename);
            importLog.SetMember("APP_ReportMimeType", reportMimeType);
            importLog.SetMember("APP_ReportFileSize", (decimal)reportData.Length);
            importLog.SetMember("APP_ReportFile", reportData);
            importLog.SetMember("APP_SourceFileName", sourceFilename);
            importLog.SetMember("APP_SourceMimeType", sourceMimeType);
            importLog.SetMember("APP_SourceFileSize", (decimal)reportData.Length);
            importLog.SetMember("APP_Source", reportData);
            importLog.SetMember("APP_StatusMessage", "...");

            Logger.Write(LogLevel.Debug, "Saving initial ImportLog object (importTaskId = {0})", importTaskId);
            this.DataContext.SaveObject(importLog);

            try
            {
                Logger.Write(LogLevel.Debug, "BeginTransaction for PerformImport, stateIdGuid = {0}", importTaskId);
                this.DataContext.DbClient.BeginTransaction();

                cancellationToken.ThrowIfCancellationRequested();

                this.ReportProgress(Resources.ImportEngine_PreparingSource, 0, 0, 0, 0);

                Logger.Write(LogLevel.Debug, "PrepareImportWorkbook in PerformImport, stateIdGuid = {0}", importTaskId);
                PrepareImportWorkbook(definition);

                cancellationToken.ThrowIfCancellationRequested();

                Logger.Write(LogLevel.Debug, "Dry-run GetReportData to check for corrupted files in PerformImport, stateIdGuid = {0}", importTaskId);
                // Check if write of report file works, as this may not work for corrupted Excel sheets
                try
                {
                    GetReportData();
                }
                catch (Exception ex)
                {
                    this.AddMessage(ImportMessage.Kind.Error, String.Format(Resources.ImportEngine_CouldNotSaveReport, ex.Message));
                }

                cancellationToken.ThrowIfCancellationRequested();

                foreach (var sheet in definition.Sheets)
                {
                    Logger.Write(LogLevel.Debug, "Before ImportSheet for PerformImport of '{1}', stateIdGuid = {0}", importTaskId, sheet.SourceWorksheetName);
                    ImportSheet(sheet);
                    Logger.Write(LogLevel.Debug, "After ImportSheet for PerformImport of '{1}', stateIdGuid = {0}", importTaskId, sheet.SourceWorksheetName);
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException)
            {
                isCancelled = true;
                this.AddMessage(ImportMessage.Kind.Warning, Resources.ImportEngine_Cancelled);
                Logger.Write(LogLevel.Info, "PerformImport cancelled (importTaskId = {0})", importTaskId);
            }
            catch (Exception ex)
            {
                this.AddMessage(ex);
                Logger.Write(LogLevel.Error, ex, "PerformImport failed.");
            }
            finally
            {
                // has the import resulted in errors?
                Logger.Write(LogLevel.Debug, "Done importing, calling commit or rollback (saveOnSuccess = {0}, message count = {1}, stateIdGuid = {2})", saveOnSuccess, this.MessageCount, importTaskId);
                // Commit only happens when saving was requested and no message at all was raised;
                // warnings also force a rollback.
                if (saveOnSuccess && this.MessageCount == 0)
                {
                    // if not, save changes...
                    Logger.Write(LogLevel.Debug, "Calling TryCommitTransaction (stateIdGuid = {0})", importTaskId);
                    isSucceeded = this.DataContext.DbClient.TryCommitTransaction();
                    Logger.Write(LogLevel.Debug, "TryCommitTransaction finished (committed = {0}, stateIdGuid = {1})", isSucceeded, importTaskId);
                }
                else
                {
                    // ...else discard them!
                    Logger.Write(LogLevel.Debug, "Calling TryRollbackTransaction (stateIdGuid = {0})", importTaskId);
                    this.DataContext.DbClient.TryRollbackTransaction();
                    Logger.Write(LogLevel.Debug, "TryRollbackTransaction finished (stateIdGuid = {0})", importTaskId);
                }
            }

            try
            {
                // Report failures after the transaction are only logged; the log is still saved
                // with the empty report.
                reportData = GetReportData();
            }
            catch (Exception x)
            {
                // do nothing, we already have the error for the user.
                // we do log the error though just in case.
                Logger.Write(LogLevel.Error, x);
            }

            GetReportMetadata(definitionName, exportTimestamp, out reportFilename, out reportMimeType);
            GetSourceMetadata(out sourceFilename, out sourceMimeType);

            if (OnReportFinished != null)
            {
                try
                {
                    OnReportFinished(this, reportData, reportMimeType, sourceData, sourceMimeType);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex, "Error during ImportEngine.OnReportFinished.");
                }
            }

            importLog.SetMember("APP_ReportFileName", reportFilename);
            importLog.SetMember("APP_ReportMimeType", reportMimeType);
            importLog.SetMember("APP_ReportFileSize", (decimal)reportData.Length);
            importLog.SetMember("APP_ReportFile", reportData);
            importLog.SetMember("APP_SourceFileName", sourceFilename);
            importLog.SetMember("APP_SourceMimeType", sourceMimeType);
            importLog.SetMember("APP_SourceFileSize", (decimal)OriginalSource.Length);
            importLog.SetMember("APP_Source", OriginalSource);
            // The status text depends on the final MessageCount, so any message added by
            // cancellation is included.
            importLog.SetMember("APP_StatusMessage", FormatStatusMessage(this.MessageCount, cancelled: isCancelled));
            if (updateImportState)
            {
                importLog.SetMember("APP_Completed", true);
            }
            // A test import counts as succeeded when it raised no messages even though it was
            // rolled back.
            importLog.SetMember("APP_Succeeded", isSucceeded || isTestImport && this.MessageCount == 0);

            Logger.Write(LogLevel.Debug, "Saving final ImportLog object (importTaskId = {0})", importTaskId);
            this.DataContext.SaveObject(importLog);

            Logger.Write(LogLevel.Info, "PerformImport completed (importTaskId = {0})", importTaskId);
        }

        /// <summary>
        /// Imports the current worksheet.
        /// </summary>
        public void ImportSheet(ImportSheetDefinition sheetDefinition)
        {
            try
            {
                this.currentWorksheetName = sheetDefinition.SourceWorksheetName;
                ModelEntityBase entity;
                if (!this.DataContext.Model.Entities.TryGetValue(sheetDefinition.TargetModelEntityName, out entity))
                {
                    string message = String.Format(Resources.ImportEngine_CouldNotFindEntityOfType, sheetDefinition.TargetModelEntityName);
                    this.AddMessage(ImportMessage.Kind.Error, message);
                    return;
                }
                else
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!PrepareImportSheet(sheetDefinition))
                    {
                        return;
                    }

                    Dictionary<int, string> keyValues;

                    cancellationToken.ThrowIfCancellationRequested();
                    this.ReportProgress($"{currentWorksheetName} - {Resources.ImportEngine_FetchExistingItems}", 0, 0, 0, 0);

                    keyValues = null;
                    var updateCache = FetchItemsToUpdate(sheetDefinition, entity, out keyValues, sheetDefinition.HeaderRowNumber);

                    cancellationToken.ThrowIfCancellationRequested();

                    // Any message so far, including ones from earlier sheets, stops this sheet
                    // before rows are read.
                    if (MessageCount > 0)
                    {
                        return;
                    }

                    // If any property or relation has both a default value expression and an
                    // evaluated default expression, relation lookups load targets with IncludeAll.
                    bool includeAllinRelations = false;
                    foreach (var prop in entity.Properties)
                    {
                        if (!string.IsNullOrEmpty(prop.DefaultValueExpression) && !string.IsNullOrEmpty(prop.EvaluateDefaultValueExpression))
                        {
                            includeAllinRelations = true;
                            break;
                        }
                    }
                    if (!includeAllinRelations)
                    {
                        foreach (var rel in entity.Relations)
                        {
                            if (!string.IsNullOrEmpty(rel.DefaultValueExpression) && !string.IsNullOrEmpty(rel.EvaluateDefaultValueExpression))
                            {
                                includeAllinRelations = true;
                                break;
                            }
                        }
                    }
                    ReportProgress(this.currentWorksheetName, CurrentRowCount, currentRowNumber, 0, 0);

                    // Data rows start right below the header row, e.g. header row 1 gives first
                    // data row 2; the counter must advance in step with MoveToNextRow.
                    currentRowNumber = sheetDefinition.HeaderRowNumber + 1;
                    int created = 0;
                    int updated = 0;


                    while (this.HasMoreRows())
                    {
                        // When key columns exist, rows absent from keyValues are marked as skipped
                        // and not imported.
                        if (keyValues == null || keyValues.ContainsKey(currentRowNumber))
                        {
                            bool created1 = false, updated1 = false;
                            try
                            {
                                // Messages are cleared per row so the save decision and the row
                                // status only reflect this row; MessageCount still accumulates
                                // across the run and decides commit.
                                this.importMessages.Clear();

                                var targetObject = GetTargetEntityObject(sheetDefinition, updateCache, keyValues, entity);
                                created1 = targetObject.IsNew;

                                this.ImportRow(sheetDefinition.Columns.ToArray(), targetObject, includeAllinRelations);

                                PerformPostProcessExpressions(dataContext, targetObject, sheetDefinition.Columns, includeAllinRelations);

                                updated1 = targetObject.IsChanged;

                                List<string> validationErrors = new List<string>();
                                List<ValidationRule> violatedRules = new List<ValidationRule>();
                                targetObject.Validate(out validationErrors, out violatedRules, this.DataContext.Localizer);

                                if (validationErrors.Count > 0)
                                {
                                    foreach (string messageText in validationErrors)
                                    {
                                        this.AddMessage(ImportMessage.Kind.Error, messageText);
                                    }
                                }

                                // A row is saved only when it raised no messages, passed
                                // validation and actually created or changed something.
                                if (importMessages.Count == 0 && validationErrors.Count == 0 && (updated1 || created1))
                                {
                                    this.DataContext.SaveObject(targetObject);
                                    created += created1 ? 1 : 0;
                                    // Every saved row that was not new counts as updated.
                                    updated += created1 ? 0 : 1;

                                    if (OnEntityObjectSaved != null)
                                    {
                                        OnEntityObjectSaved(this, this.currentWorksheetName, targetObject);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                this.AddMessage(ex);
                            }

                            // A thrown exception still lets the row status be written, listing all
                            // messages of the row separated by newlines.
                            bool rowError = !importMessages.IsEmpty();
                            var msg = created1 ? "Created." : updated1 ? "Updated." : "Not Modified.";
                            var statusMessage = rowError
                                ? string.Join("\n", importMessages.Select(rm => rm.Message))
                                : msg;
                            this.SetRowMessage(sheetDefinition, statusMessage, rowError, (updated1 || created1));
                        }
                        else
                        {
                            this.SetRowMessage(sheetDefinition, "Skipped.", isError: false, isModification: false);
                        }
                        ReportProgress(this.currentWorksheetName, CurrentRowCount, currentRowNumber, created, updated);
                        MoveToNextRow();
                        ++currentRowNumber;
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }
            }
            finally
            {
                // The environment is refreshed after each sheet, even on failure or early return,
                // when a current user is set.
                if (this.DataContext.Environment.CurrentUser != null)
                {
                    this.DataContext.RefreshEnvironment();
                }
            }
        }

        /// <summary>
        /// Imports the given row.
        /// </summary>
        /// <param name="columns">The import column defintions to import.</param>
        /// <param name="target">The target object.</param>
        public void ImportRow(ImportColumnDefinition[] columns, EntityObject target, bool includeAllinRelations)
        {
            foreach (ImportColumnDefinition icd in columns)
            {
                try
                {
                    object cellValue = GetCellValue(icd);
                    ImportColumn(icd, cellValue, target, includeAllinRelations);

                }
                catch (Exception e)
                {
                    string message = string.Format(Resources.ImportEngine_ImportColumnError, icd.SourceColumnName, icd.TargetPropertyName, e.Message);
                    this.AddMessage(ImportMessage.Kind.Error, message);
                }
            }
        }

        public abstract object GetCellValue(ImportColumnDefinition column);

        public abstract object GetCellKeyValue(ImportColumnDefinition column);

        /// <summary>
        /// Fetches the keys from source data, using the provided key column.
        /// </summary>
        /// <param name="keyColumns">The key columns.</param>
        /// <returns>The resulting key values. Each the return value entry has the row index as key and a composite key created using the provided <paramref name="keyColumns"/> as value.</returns>
        protected abstract Dictionary<int, string> FetchUpdateKeys(ImportColumnDefinition[] keyColumns, ModelEntityBase targetEntity, int defaultHeaderRowNumber);

        /// <summary>
        /// Fetches the source metadata.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="mimeType">The MIME type.</param>
        public abstract void GetSourceMetadata(out string filename, out string mimeType);

        /// <summary>
        /// Fetches the report data.
        /// </summary>
        /// <returns>The report data.</returns>
        public abstract byte[] GetReportData();
    }
}
