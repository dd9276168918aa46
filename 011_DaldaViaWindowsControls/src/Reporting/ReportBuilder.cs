/*
 * Turns an entity list layout plus entity objects into a rendered report file. GetReportDefinition
 * reads the list's bound cells and groups and builds a DataTable schema and a ReportTemplate. It
 * returns both in a ReportDefinitionMappingData, whose parallel name arrays FillDataTable then
 * uses to write one row per entity object. The GetReport overloads either generate the definition
 * text from the template or take a supplied definition and rewrite its parameter defaults and
 * language. The private render step then substitutes [[...]] placeholders, enforces signing of
 * embedded report code, and renders through a ReportHelper, in a separate AppDomain when the
 * process has no activation context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Reporting.WebForms;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Scripting;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DaldaVia.Windows.Controls.Properties;
using Group = DaldaVia.Data.DataModel.View.Group;

namespace DaldaVia.Windows.Controls.Reporting
{
    /// <summary>
    /// All instance methods compile expressions against DataContext.Model, evaluate them in
    /// DataContext.Environment, and query through DataContext, so the context passed to the
    /// constructor decides what the report can see.
    /// </summary>
    public class ReportBuilder
    {
        /// <summary>
        /// Matches content that ends in a single-segment property reference: "=Current.Name"
        /// matches, while "=Current.Address.City" does not, because a dot is not a word character.
        /// Matching cells are read directly with the entity indexer; any other content is compiled
        /// as an expression.
        /// </summary>
        private const string RegularPropertyExpressionPattern = @"(=Current\.(\w)+)\z";

        /// <summary>
        /// Carries state from GetReportDefinition to FillDataTable. CellNames is parallel by index
        /// to BoundCells, and GroupNames to List.Groups. ReportGroups holds two entries per list
        /// group: a visible value entry and a hidden "_Format" entry.
        /// </summary>
        public class ReportDefinitionMappingData
        {
            public ReportTemplate Template { get; set; }
            internal List List { get; set; }
            internal DataTable Data { get; set; }
            internal string[] GroupNames { get; set; }
            internal string[] CellNames { get; set; }
            internal List<BoundCell> BoundCells { get; set; }
            internal ModelEntityBase ResultEntity { get; set; }
            internal List<ReportGroup> ReportGroups { get; set; }
        }
        public ReportBuilder(IDataContext dataContext)
        {
            DataContext = dataContext;
            new ReportHelper();
        }

        public IDataContext DataContext { get; private set; }


        /// <summary>
        /// Returns the MIME type for the chosen output format; a format not listed here yields an
        /// empty string.
        /// </summary>
        public static string GetContentType(ReportFormat format)
        {
            string contentType = string.Empty;

            switch (format)
            {
                case ReportFormat.Pdf:
                    contentType = "application/pdf";
                    break;
                case ReportFormat.Word:
                    contentType = "application/msword";
                    break;
                case ReportFormat.WordOpenXML:
                    contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;
                case ReportFormat.Excel:
                    contentType = "application/vnd.ms-excel";
                    break;
                case ReportFormat.ExcelOpenXML:
                    contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    break;
            }

            return contentType;
        }

        /// <summary>
        /// Gives the render format name that is passed to ReportHelper.RenderReport; any unlisted
        /// format gives an empty string.
        /// </summary>
        public static string GetRenderFormat(ReportFormat format)
        {
            string renderFormat = string.Empty;

            switch (format)
            {
                case ReportFormat.Pdf:
                    renderFormat = "PDF";
                    break;
                case ReportFormat.Word:
                    renderFormat = "Word";
                    break;
                case ReportFormat.WordOpenXML:
                    renderFormat = "WordOpenXML";
                    break;
                case ReportFormat.Excel:
                    renderFormat = "Excel";
                    break;
                case ReportFormat.ExcelOpenXML:
                    renderFormat = "ExcelOpenXML";
                    break;
            }

            return renderFormat;
        }

        /// <summary>
        /// Gives the file extension, with its leading dot, that matches GetContentType for the same
        /// format; an unlisted format gives an empty string.
        /// </summary>
        public static string GetFileExtension(ReportFormat format)
        {
            string extension = string.Empty;

            switch (format)
            {
                case ReportFormat.Pdf:
                    extension = ".pdf";
                    break;
                case ReportFormat.Word:
                    extension = ".doc";
                    break;
                case ReportFormat.WordOpenXML:
                    extension = ".docx";
                    break;
                case ReportFormat.Excel:
                    extension = ".xls";
                    break;
                case ReportFormat.ExcelOpenXML:
                    extension = ".xlsx";
                    break;
            }

            return extension;
        }

        /// <summary>
        /// Converts the cell's aggregate setting into the function name stored on a ReportColumn.
        /// Average becomes "Avg". Null, None and any unlisted value give null, meaning no
        /// aggregate.
        /// </summary>
        public static string GetAggregateFunction(DefaultAggregateFunction? aggregateFunction)
        {
            if (aggregateFunction == null)
            {
                return null;
            }

            switch (aggregateFunction.Value)
            {
                case DefaultAggregateFunction.None:
                    return null;
                case DefaultAggregateFunction.Sum:
                    return "Sum";
                case DefaultAggregateFunction.Average:
                    return "Avg";
                case DefaultAggregateFunction.Min:
                    return "Min";
                case DefaultAggregateFunction.Max:
                    return "Max";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the layout, fills it with the supplied objects, and returns the generated
        /// definition text, handing the filled table back through data. Column widths are
        /// calculated only after FillDataTable has added rows to the DataTable that was given to
        /// the template's constructor.
        /// </summary>
        public string GetReportDefinition(ReportFormat format, IEnumerable<EntityObject> entityObjects, ModelEntityBase resultEntity, List list, Form filterForm, EntityObject filterObject, ReportConfiguration configuration, string fullTextSearchValue, string advancedFilterValue, out DataTable data)
        {
            var mapping = GetReportDefinition(format, resultEntity, list, filterForm, filterObject, configuration, fullTextSearchValue, advancedFilterValue);
            FillDataTable(mapping, entityObjects);
            data = mapping.Data;

            mapping.Template.CalculateColumnWidths();

            return mapping.Template.TransformText();
        }

        /// <summary>
        /// Derives the report layout from the list for the given result entity. Every kept bound
        /// cell yields three columns: the value, a string "_Format" column and a bool "_Hidden"
        /// column. Every list group yields a value column and a "_Format" column. An optional
        /// "Sort0" column is added as well. A null result entity produces a single placeholder
        /// column and nothing else.
        /// </summary>
        public ReportDefinitionMappingData GetReportDefinition(ReportFormat format, ModelEntityBase resultEntity, List list, Form filterForm, EntityObject filterObject, ReportConfiguration configuration, string fullTextSearchValue, string advancedFilterValue)
        {
            // Data is created here, so the null checks on mapping.Data below always add the
            // columns in this method.
            var mapping = new ReportDefinitionMappingData() { Data = new DataTable(), ResultEntity = resultEntity, List = list, ReportGroups = new List<ReportGroup>() };
            var cells = new List<ReportColumn>();
            var filterValues = new List<FilterValue>();
            // Stays null unless the list has a sort expression, which tells the template not to
            // sort.
            SortDirection? sort = null;
            int counter = 0;

            // Only BoundCell columns can become report columns; other column kinds are ignored.
            mapping.BoundCells = list.Columns.Where(c => c is BoundCell).Cast<BoundCell>().ToList();

            var cellsToRemove = new List<BoundCell>();

            // A cell is kept only if its content starts with "=". It must also be either a simple
            // property reference or an expression whose compiled form reports at least one member
            // access.
            foreach (BoundCell c in mapping.BoundCells)
            {
                if (string.IsNullOrEmpty(c.Content) || !c.Content.StartsWith("="))
                {
                    cellsToRemove.Add(c);
                    continue;
                }

                if (!Regex.IsMatch(c.Content, RegularPropertyExpressionPattern) &&
                    ExpressionCompiler.CompileEnvironmentExpression<object>(c.Content.Substring(1), resultEntity, false, null, DataContext.Model).MemberAccesses.Count() == 0)
                {
                    cellsToRemove.Add(c);
                    continue;
                }
            }

            // Removal happens in a second pass, because removing items from BoundCells while
            // enumerating it in a foreach would throw.
            foreach (BoundCell cell in cellsToRemove)
            {
                mapping.BoundCells.Remove(cell);
            }

            if (resultEntity == null)
            {
                // In this branch CellNames and GroupNames stay null, and no groups, filter values
                // or sort are produced.
                string cellName = "NoColumnsAvailable";

                var noResultsCell = new ReportColumn() { Name = cellName, Header = "No results available", DataType = typeof(string), ShowInResult = true };
                noResultsCell.Width = 6;
                cells.Add(noResultsCell);
                cells.Add(new ReportColumn() { Name = cellName + "_Format", Header = cellName + "_Format", DataType = typeof(string), ShowInResult = false });
                cells.Add(new ReportColumn() { Name = cellName + "_Hidden", Header = cellName + "_Hidden", DataType = typeof(bool), ShowInResult = false });

                if (mapping.Data != null)
                {
                    mapping.Data.Columns.Add(cellName, typeof(string));
                    mapping.Data.Columns.Add(cellName + "_Format", typeof(string));
                    mapping.Data.Columns.Add(cellName + "_Hidden", typeof(bool));
                }
            }
            else
            {
                // Both arrays are filled by index through counter, so their order follows
                // BoundCells and list.Groups.
                mapping.CellNames = new string[mapping.BoundCells.Count];
                mapping.GroupNames = new string[list.Groups.Count];

                foreach (BoundCell cell in mapping.BoundCells)
                {
                    var cellTemplateBuilder = CellTemplateBuilder.Create(cell, resultEntity, DataContext, true, true, string.Empty);
                    // By default the name comes from the cell's position among the kept cells; the
                    // third kept cell becomes "Col2".
                    string cellName = "Col" + counter.ToString();

                    // set a speaking name for the cell name if this is a regular property
                    if (Regex.IsMatch(cell.Content, RegularPropertyExpressionPattern))
                    {
                        // A plain property cell is named after its property. Duplicates get a
                        // growing suffix: a second "=Current.Name" cell becomes "Name1", and a
                        // third becomes "Name2".
                        cellName = cell.Content.Replace("=Current.", string.Empty);
                        int cellNameCounter = 0;

                        while (mapping.CellNames.Contains(cellName))
                        {
                            cellNameCounter++;
                            cellName = cell.Content.Replace("=Current.", string.Empty) + cellNameCounter.ToString();
                        }
                    }

                    mapping.CellNames[counter] = cellName;

                    // A null header becomes empty. A header starting with "=" is compiled without
                    // the result entity and evaluated once, with a null object argument, in the
                    // environment.
                    var header = cell.Header;

                    if (header == null)
                    {
                        header = string.Empty;
                    }
                    // Header is expression
                    else if (header.StartsWith("="))
                    {
                        header = ExpressionCompiler.CompileEnvironmentExpression<string>(cell.Header.Substring(1), DataContext.Model).Function(null, DataContext.Environment, null);
                    }

                    // Column visibility is decided once per report, not per row. An "=" value is
                    // evaluated with a null object. Any other text goes through bool.TryParse,
                    // which sets isVisible to false when it fails, so text such as "yes" hides the
                    // column.
                    bool isColumnVisible = true;

                    if (cell.IsColumnVisible != null)
                    {
                        bool isVisible = true;

                        if (cell.IsColumnVisible.ToString().StartsWith("="))
                        {
                            isVisible = ExpressionCompiler.CompileEnvironmentExpression<bool>(cell.IsColumnVisible.ToString().Substring(1), resultEntity, false, null, DataContext.Model).Function(null, DataContext.Environment, null);
                        }
                        else
                        {
                            bool.TryParse(cell.IsColumnVisible.ToString(), out isVisible);
                        }

                        if (!isVisible)
                        {
                            isColumnVisible = false;
                        }
                    }

                    // ShowInResult carries the column visibility computed above. The "_Format" and
                    // "_Hidden" companion columns are never shown, because they only feed the
                    // template.
                    var reportCell = new ReportColumn() { Name = cellName, Header = header, DataType = cellTemplateBuilder.Cell.DataType, ShowInResult = isColumnVisible, AggregateFunction = GetAggregateFunction(cell.AggregateFunction) };

                    cells.Add(reportCell);
                    cells.Add(new ReportColumn() { Name = cellName + "_Format", Header = cellName + "_Format", DataType = typeof(string), ShowInResult = false });
                    cells.Add(new ReportColumn() { Name = cellName + "_Hidden", Header = cellName + "_Hidden", DataType = typeof(bool), ShowInResult = false });

                    if (mapping.Data != null)
                    {
                        // important to say that this is string because we cannot get the toString with our data
                        if (cellTemplateBuilder.Cell.DataType == typeof(Relation))
                        {
                            mapping.Data.Columns.Add(cellName, typeof(string));
                        }
                        else
                        {
                            mapping.Data.Columns.Add(cellName, cellTemplateBuilder.Cell.DataType);
                        }

                        mapping.Data.Columns.Add(cellName + "_Format", typeof(string));
                        mapping.Data.Columns.Add(cellName + "_Hidden", typeof(bool));
                    }

                    counter++;
                }

                // counter is reused from here on as the group index and the group Level.
                counter = 0;

                if (resultEntity != null)
                {
                    foreach (var group in list.Groups)
                    {
                        // A group on "Customer.Name" becomes "Group_Customer_Name". On a clash the
                        // name is rebuilt from the member path without the prefix: a second group
                        // on the same path tries "Customer.Name1", which is stored as
                        // "Customer_Name1".
                        string groupName = "Group_" + group.MemberPath;
                        int groupNameCounter = 0;

                        // here we have a conflict with the path
                        while (mapping.GroupNames.Contains(groupName.Replace(".", "_")))
                        {
                            groupNameCounter++;
                            groupName = group.MemberPath.Replace("=Current.", string.Empty) + groupNameCounter.ToString();
                        }

                        groupName = groupName.Replace(".", "_");
                        mapping.GroupNames[counter] = groupName;

                        // The column type is string unless the member path is a direct property of
                        // the result entity. In that case a Nullable<T> type is unwrapped to T,
                        // because DataTable columns do not accept nullable types.
                        var dataType = typeof(string);

                        if (resultEntity.Properties.Contains(group.MemberPath))
                        {
                            dataType = resultEntity.Properties[group.MemberPath].DataType;

                            if (dataType.IsNullableType())
                            {
                                dataType = Nullable.GetUnderlyingType(dataType);
                            }
                        }

                        // Only non-string groups get a header. It is taken from the bound cell
                        // that plainly references the same property, with the same null and "="
                        // handling as column headers; otherwise the header stays empty.
                        string groupHeader = string.Empty;

                        if (dataType != typeof(string))
                        {
                            var cell = mapping.BoundCells.FirstOrDefault(c => Regex.IsMatch(c.Content, RegularPropertyExpressionPattern) &&
                                                                              c.Content.Replace("=Current.", string.Empty) == group.MemberPath);

                            if (cell != null)
                            {
                                groupHeader = cell.Header;

                                if (groupHeader == null)
                                {
                                    groupHeader = string.Empty;
                                }
                                // Header is expression
                                else if (groupHeader.StartsWith("="))
                                {
                                    groupHeader = ExpressionCompiler.CompileEnvironmentExpression<string>(cell.Header.Substring(1), DataContext.Model).Function(null, DataContext.Environment, null);
                                }
                            }
                        }

                        // Both entries share the group's Level. FillDataTable finds the value
                        // entry by filtering on ShowInResult and indexing by group position, so
                        // these two entries must keep this pairing and order.
                        mapping.ReportGroups.Add(new ReportGroup() { Name = groupName, DataType = dataType, SortDirection = group.SortDirection, ShowInResult = true, Level = counter, Header = groupHeader });
                        mapping.ReportGroups.Add(new ReportGroup() { Name = groupName + "_Format", DataType = typeof(string), ShowInResult = false, Level = counter });

                        if (mapping.Data != null)
                        {
                            mapping.Data.Columns.Add(groupName, dataType);
                            mapping.Data.Columns.Add(groupName + "_Format", typeof(string));
                        }

                        counter++;
                    }
                }

                // Filter values are built only when a result entity exists; the null-entity branch
                // passes an empty list to the template.
                filterValues = BuildFilterValues(resultEntity, filterForm, filterObject, DataContext, fullTextSearchValue, advancedFilterValue);

                // add hidden sort column
                if (!string.IsNullOrEmpty(list.SortExpression))
                {
                    sort = list.SortDirection == SortDirection.Descending ? SortDirection.Descending : SortDirection.Ascending;

                    var sortType = typeof(object);

                    mapping.Data.Columns.Add("Sort0", sortType);
                }
            }

            // The template receives the same DataTable instance that FillDataTable later fills.
            mapping.Template = new ReportTemplate(cells, mapping.ReportGroups, filterValues, sort, configuration, format, mapping.Data);

            return mapping;
        }

        /// <summary>
        /// Adds one row per entity object to mapping.Data, writing into the columns that
        /// GetReportDefinition created by name. It must therefore receive a mapping built for the
        /// same list and result entity. An empty sequence adds no rows.
        /// </summary>
        public void FillDataTable(ReportDefinitionMappingData mapping, IEnumerable<EntityObject> entityObjects)
        {
            int counter = 0;

            foreach (EntityObject entityObject in entityObjects)
            {
                string propertyName;
                var row = mapping.Data.NewRow();
                object value;

                // add hidden sort column
                if (!string.IsNullOrEmpty(mapping.List.SortExpression))
                {
                    if (Regex.IsMatch(mapping.List.SortExpression, RegularPropertyExpressionPattern))
                    {
                        propertyName = mapping.List.SortExpression.Replace("=Current.", string.Empty);
                        value = entityObject[propertyName];
                    }
                    else
                    {
                        value = ExpressionCompiler.CompileEnvironmentExpression<object>(mapping.List.SortExpression.Substring(1), mapping.ResultEntity, false, null, DataContext.Model).Function(entityObject, DataContext.Environment, null);
                    }

                    SetResultValue("Sort0", row, value);
                }

                counter = 0;

                // GroupNames[i] belongs to list.Groups[i], so both lists are walked in the same
                // order.
                foreach (Group group in mapping.List.Groups)
                {
                    SetResultValue(mapping.GroupNames[counter], row, entityObject.GetMember(group.MemberPath));
                    counter++;
                }

                counter = 0;

                foreach (BoundCell cell in mapping.BoundCells)
                {
                    // The builder is created again for each cell on each row, only to obtain the
                    // cell's format.
                    var cellTemplateBuilder = CellTemplateBuilder.Create(cell, mapping.ResultEntity, DataContext, true, true, string.Empty);
                    propertyName = null;

                    if (Regex.IsMatch(cell.Content, RegularPropertyExpressionPattern))
                    {
                        propertyName = cell.Content.Replace("=Current.", string.Empty);
                        value = entityObject[propertyName];
                    }
                    else
                    {
                        value = ExpressionCompiler.CompileEnvironmentExpression<object>(cell.Content.Substring(1), mapping.ResultEntity, false, null, DataContext.Model).Function(entityObject, DataContext.Environment, null);
                    }

                    SetResultValue(mapping.CellNames[counter], row, value);

                    // The value is cleared so that a cell without a format writes DBNull into its
                    // "_Format" column.
                    value = null;
                    var format = cellTemplateBuilder.GetFormat();

                    if (format != null)
                    {
                        // A format starting with "=" is evaluated per entity object, so it can
                        // vary by row; any other format text is used as it is.
                        if (format.StartsWith("="))
                        {
                            value = ExpressionCompiler.CompileEnvironmentExpression<string>(format.Substring(1), mapping.ResultEntity, false, null, DataContext.Model).Function(entityObject, DataContext.Environment, null);
                        }
                        else
                        {
                            value = format;
                        }
                    }

                    SetResultValue(mapping.CellNames[counter] + "_Format", row, value);

                    // When a plain property cell is also a group path, its format is copied into
                    // that group's "_Format" column. With groups [A, B] and a cell "=Current.B",
                    // the index is 1, so the second visible group entry gets the value.
                    if (propertyName != null)
                    {
                        var groupResult = mapping.List.Groups.FirstOrDefault(g => g.MemberPath == propertyName);

                        if (groupResult != null)
                        {
                            SetResultValue(mapping.ReportGroups.Where(g => g.ShowInResult).ToList()[mapping.List.Groups.IndexOf(groupResult)].Name + "_Format", row, value);
                        }
                    }

                    // Row visibility is per entity object: the value, or the result of its
                    // expression, must equal "Visible" exactly, and anything else hides the cell.
                    // A null IsVisible keeps the cell visible. The "_Hidden" column stores the
                    // negation.
                    bool isVisible = true;

                    if (cell.IsVisible != null)
                    {
                        var state = cell.IsVisible.ToString();

                        if (state.StartsWith("="))
                        {
                            isVisible = ExpressionCompiler.CompileEnvironmentExpression<string>(state.Substring(1), mapping.ResultEntity, false, null, DataContext.Model).Function(entityObject, DataContext.Environment, null) == "Visible";
                        }
                        else
                        {
                            isVisible = state == "Visible";
                        }
                    }

                    SetResultValue(mapping.CellNames[counter] + "_Hidden", row, !isVisible);
                    counter++;
                }

                mapping.Data.Rows.Add(row);
            }
        }

        /// <summary>
        /// Determines the result entity and then builds the layout. With a ScriptSource, the
        /// script's "getItems" function supplies the objects, and an empty result leaves the entity
        /// null, which gives the placeholder layout. Otherwise the query is run, and if it returns
        /// nothing the query is parsed to obtain the result entity. The objects fetched here only
        /// serve to find the schema.
        /// </summary>
        public ReportDefinitionMappingData GetReportDefinition(ReportFormat format, string query, IEnumerable<QueryParameter> queryParameters, List list, Form filterForm, EntityObject filterObject, ReportConfiguration configuration, string fullTextSearchValue, string advancedFilterValue)
        {
            IEnumerable<EntityObject> entityObjects;
            ModelEntity resultEntity = null;


            // Use the ScriptSource to compute the result schema
            if (!string.IsNullOrEmpty(list.ScriptSource))
            {
                var context = DataContext as DaldaVia.Data.DataContext;
                if (context == null)
                {
                    // Script sources need the concrete DataContext type; any other IDataContext
                    // implementation is rejected.
                    throw new Exception("DataContext is not a WPF / full DataContext. Reports with ScriptSource are currently not supported.");
                }
                entityObjects = context.GetFunctionScriptResultWithoutAdminPermissions<IEnumerable<EntityObject>>(ExecutionInfo.FromString(list.ScriptSource), "getItems", queryParameters);
                if (entityObjects.Count() > 0)
                {
                    // The "as" cast yields null when the first object's entity is not a
                    // ModelEntity.
                    resultEntity = entityObjects.First().Entity as ModelEntity;
                }
            }
            // Use the given Query to compute the result schema
            else
            {
                // RunSync blocks the calling thread until the asynchronous select completes.
                entityObjects = TaskExtensions.RunSync(() => DataContext.SelectAsync(query, queryParameters));

                if (entityObjects.Any())
                {
                    resultEntity = entityObjects.First().Entity as ModelEntity;
                }
                else
                {
                    // we have no items - compile the first select of our query to get the result type
                    var statement = new QueryLanguageStatement(query);
                    statement.Parse();
                    var syntaxTree = statement.StatementSyntaxTree;

                    // Each distinct parameter name in the query is registered once with a null
                    // value, so that the result entity can be resolved without real parameter
                    // values.
                    foreach (string paramName in syntaxTree.FindElements<AstParameter>().Select(p => p.Text).Distinct())
                    {
                        syntaxTree.FromClause.AddParameter(new QueryParameter(paramName, null));
                    }

                    resultEntity = syntaxTree.GetResultModelEntity(DataContext.Model, DataContext.Environment);
                }
            }

            return GetReportDefinition(format, resultEntity, list, filterForm, filterObject, configuration, fullTextSearchValue, advancedFilterValue);
        }


        /// <summary>
        /// Passing a null definition makes the called overload generate the definition from the
        /// list layout.
        /// </summary>
        public byte[] GetReport(ReportFormat format, string query, IEnumerable<QueryParameter> queryParameters, List list, Form filterForm, EntityObject filterObject, ReportConfiguration configuration, string fullTextSearchValue = null, string advancedFilterValue = null)
        {
            return this.GetReport(null, format, query, queryParameters, list, filterForm, filterObject, configuration, fullTextSearchValue, advancedFilterValue);
        }

        /// <summary>
        /// Builds the layout, fetches the objects again the same way as the definition step, fills
        /// the table, and renders it. An empty reportDefinition is replaced by the generated
        /// template text. A supplied one keeps its layout and only has its parameter defaults and
        /// language rewritten from the filter form.
        /// </summary>
        public byte[] GetReport(string reportDefinition, ReportFormat format, string query, IEnumerable<QueryParameter> queryParameters, List list, Form filterForm, EntityObject filterObject, ReportConfiguration configuration, string fullTextSearchValue, string advancedFilterValue)
        {
            var mapping = GetReportDefinition(format, query, queryParameters, list, filterForm, filterObject, configuration, fullTextSearchValue, advancedFilterValue);
            IEnumerable<EntityObject> entityObjects;

            // Annotation: entityObjects cannot be computed before, because this might be confused with the DataTable of the result!!
            if (!string.IsNullOrEmpty(list.ScriptSource))
            {
                var context = DataContext as DaldaVia.Data.DataContext;
                if (context == null)
                {
                    throw new Exception("DataContext is not a WPF / full DataContext. Reports with ScriptSource are currently not supported.");
                }
                var scriptSource = new ExecutionInfo() { Script = list.ScriptSource };
                entityObjects = context.GetFunctionScriptResultWithoutAdminPermissions<IEnumerable<EntityObject>>(scriptSource, "getItems", queryParameters);
                if (entityObjects.Count() > 0)
                {
                    var entity = entityObjects.First().Entity;
                }
            }
            else
            {
                entityObjects = TaskExtensions.RunSync(() => DataContext.SelectAsync(query, queryParameters));

                if (entityObjects.Any())
                {
                    var entity = entityObjects.First().Entity;
                }
                else
                {
                    // we have no items - compile the first select of our query to get the result type
                    var statement = new QueryLanguageStatement(query);
                    statement.Parse();
                    var syntaxTree = statement.StatementSyntaxTree;

                    foreach (string paramName in syntaxTree.FindElements<AstParameter>().Select(p => p.Text).Distinct())
                    {
                        syntaxTree.FromClause.AddParameter(new QueryParameter(paramName, null));
                    }

                    var entityInfo = syntaxTree.GetResultModelEntity(DataContext.Model, DataContext.Environment);
                }
            }

            FillDataTable(mapping, entityObjects);

            if (string.IsNullOrEmpty(reportDefinition))
            {
                mapping.Template.CalculateColumnWidths();

                reportDefinition = mapping.Template.TransformText();
            }
            else
            {
                reportDefinition = ReplaceParametersInReportDefinition(reportDefinition, filterForm, filterObject, fullTextSearchValue, advancedFilterValue);
            }

            return GetReport(format, mapping.Data, reportDefinition, DataContext);
        }

        /// <summary>
        /// Works like the query overload, but the caller supplies both the objects and their result
        /// entity, so no data is fetched here.
        /// </summary>
        public byte[] GetReport(string reportDefinition, ReportFormat format, string query, IEnumerable<QueryParameter> queryParameters, List list, Form filterForm, EntityObject filterObject, ReportConfiguration configuration, IEnumerable<EntityObject> entityObjects, ModelEntityBase resultModelEntity, string fullTextSearchValue, string advancedFilterValue)
        {
            var mapping = GetReportDefinition(format, resultModelEntity, list, filterForm, filterObject, configuration, fullTextSearchValue, advancedFilterValue);

            FillDataTable(mapping, entityObjects);

            if (string.IsNullOrEmpty(reportDefinition))
            {
                mapping.Template.CalculateColumnWidths();

                reportDefinition = mapping.Template.TransformText();
            }
            else
            {
                reportDefinition = ReplaceParametersInReportDefinition(reportDefinition, filterForm, filterObject, fullTextSearchValue, advancedFilterValue);
            }

            return GetReport(format, mapping.Data, reportDefinition, DataContext);
        }

        /// <summary>
        /// Wraps a single item sequence under the key "ReportDataSet", which is also the name the
        /// single-table render path gives an unnamed table.
        /// </summary>
        public byte[] GetReport(string reportDefinition, ReportFormat format, IEnumerable<EntityObject> items, IEnumerable<QueryParameter> queryParameters, ReportConfiguration configuration = null)
        {
            var dictionary = new Dictionary<string, IEnumerable<EntityObject>>();
            dictionary.Add("ReportDataSet", items);

            return GetReport(reportDefinition, format, dictionary, queryParameters, configuration);
        }

        /// <summary>
        /// Each dictionary entry becomes a DataTable named after its key. Query parameters with a
        /// non-null value become filter values, and these set the default values of report
        /// parameters with a matching Name. Parameters whose value is null are skipped, so matching
        /// report parameters get an empty default.
        /// </summary>
        public byte[] GetReport(string reportDefinition, ReportFormat format, IDictionary<string, IEnumerable<EntityObject>> items, IEnumerable<QueryParameter> queryParameters, ReportConfiguration configuration = null)
        {
            if (items == null || items.Count() == 0)
            {
                throw new ArgumentException("Items must not be null or empty.", "items");
            }

            var data = new DataSet();

            foreach (KeyValuePair<string, IEnumerable<EntityObject>> item in items)
            {
                data.Tables.Add(BuildDataTable(item.Key, item.Value));
            }

            var filterValues = new List<FilterValue>();

            foreach (var queryParameter in queryParameters)
            {
                if (queryParameter.Value != null)
                {
                    filterValues.Add(new FilterValue() { Name = queryParameter.Name, Header = queryParameter.Name, Value = queryParameter.Value, DataType = queryParameter.Value.GetType() });
                }
            }

            reportDefinition = ReplaceParametersInReportDefinition(reportDefinition, filterValues);

            return GetReport(format, data, reportDefinition, DataContext);
        }

        /// <summary>
        /// An unnamed table is named "ReportDataSet" before it is wrapped in a new DataSet.
        /// </summary>
        private static byte[] GetReport(ReportFormat format, DataTable data, string reportDefinition, IDataContext dataContext)
        {
            var ds = new DataSet();

            if (string.IsNullOrEmpty(data.TableName))
            {
                data.TableName = "ReportDataSet";
            }

            ds.Tables.Add(data);

            return GetReport(format, ds, reportDefinition, dataContext);
        }

        /// <summary>
        /// Renders a finished definition. It first substitutes [[...]] placeholders, then checks
        /// embedded code, then renders through ReportHelper. Errors from the reporting library's
        /// local processing are rethrown with the innermost message, and every other exception
        /// passes through unchanged.
        /// </summary>
        private static byte[] GetReport(ReportFormat format, DataSet data, string reportDefinition, IDataContext dataContext)
        {
            try
            {
                // A placeholder must fit on one line, and the lazy match stops at the first "]]".
                // Its text, with an optional leading "=", is compiled as a string expression and
                // evaluated with a null object. Every occurrence of the exact placeholder text is
                // then replaced by the result.
                foreach (Match match in Regex.Matches(reportDefinition, @"\[\[[^\r\n]+?\]\]"))
                {
                    try
                    {
                        string expression = match.Value.Replace("[[", string.Empty).Replace("]]", string.Empty);

                        if (expression.StartsWith("="))
                        {
                            expression = expression.Substring(1);
                        }

                        var result = ExpressionCompiler.CompileEnvironmentExpression<string>(expression, dataContext.Model, false, null, dataContext.Model).Function(null, dataContext.Environment, null);
                        reportDefinition = reportDefinition.Replace(match.Value, result);
                    }
                    catch (Exception ex)
                    {
                        // Any evaluation failure is rethrown with the placeholder text in the
                        // message and the original exception kept as the inner exception.
                        throw new Exception(string.Format("Expression '{0}' could not be evaluated.", match.Value), ex);
                    }
                }

                DataContext context = dataContext as DataContext;

                // Unless the context is a full DataContext that allows unsigned scripts, a
                // Report/Code element must carry a valid signature for one of the context's
                // certificates. For any other IDataContext, any Code element is rejected. The "rs"
                // prefix is bound to the document's own default namespace, so the XPath works
                // whatever namespace the definition declares.
                if (context == null || !context.AllowUnsignedScripts)
                {
                    var document = XDocument.Parse(reportDefinition);

                    var namespaceManager = new XmlNamespaceManager(new NameTable());
                    namespaceManager.AddNamespace("rs", document.Root.GetDefaultNamespace().NamespaceName);

                    var codeElement = document.XPathSelectElement("rs:Report/rs:Code", namespaceManager);

                    if (codeElement != null && (context == null || !codeElement.Value.IsValidSignedVBScriptMultipleCerts(context.Certificates)))
                    {
                        throw new SecurityException("The report contains code, which is not signed. Only signed code can be executed in Silverlight. Please contact us at support@report-vendor.example to sign your report.");
                    }
                }

                ReportHelper helper = null;
                AppDomain reportServicesDomain = null;

                // Without an activation context, rendering runs in a new AppDomain. Its base
                // directory is the application base, or that base's "bin" folder when running
                // inside an HTTP request. The legacy security policy switch is enabled there.
                if (AppDomain.CurrentDomain.ActivationContext == null)
                {
                    // Create a domain setup that specifies the fully pathed source file directory name.
                    var reportServiceDomainSetup = new AppDomainSetup();

                    if (HttpContext.Current == null)
                    {
                        reportServiceDomainSetup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
                    }
                    else
                    {
                        reportServiceDomainSetup.ApplicationBase = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
                    }

                    reportServiceDomainSetup.SetCompatibilitySwitches(new[] { "NetFx40_LegacySecurityPolicy" });

                    // Create a domain.  
                    reportServicesDomain = AppDomain.CreateDomain("Reporting Services Domain", null, reportServiceDomainSetup);

                    helper = reportServicesDomain.CreateInstanceAndUnwrap("DaldaVia.Windows.Controls.Reporting", "DaldaVia.Windows.Controls.Reporting.ReportHelper") as ReportHelper;
                }
                else
                {
                    helper = new ReportHelper();
                }

                byte[] report;

                try
                {
                    // An unlisted format reaches the helper as an empty render format name.
                    report = helper.RenderReport(GetRenderFormat(format), reportDefinition, data);
                }
                finally
                {
                    // The domain is unloaded after rendering, whether or not it succeeded.
                    if (reportServicesDomain != null)
                    {
                        // The domain is unloaded whether rendering succeeds or throws.
                        AppDomain.Unload(reportServicesDomain);
                    }
                }

                return report;
            }
            catch (LocalProcessingException ex)
            {
                // The innermost exception's message becomes the new message, and the whole
                // original chain stays attached as the inner exception. Without an inner
                // exception, the full ToString() text is used as the message.
                if (ex.InnerException != null)
                {
                    Exception current = ex;

                    while (current.InnerException != null)
                    {
                        current = current.InnerException;
                    }

                    throw new Exception(current.Message, ex);
                }

                throw new Exception(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Null becomes DBNull, and entity objects are stored as their ToString() text to match
        /// string relation columns. Any other value is assigned as it is, so it must suit the
        /// column's type.
        /// </summary>
        private static void SetResultValue(string name, DataRow row, object value)
        {
            if (value == null)
            {
                row[name] = DBNull.Value;
                return;
            }

            if (value is EntityObject)
            {
                row[name] = value.ToString();
                return;
            }

            row[name] = value;
        }

        /// <summary>
        /// The schema comes from the first item's entity: one column per property, with nullable
        /// types unwrapped, and one string column per relation, all named by NonPrefixedName.
        /// Values are read by full member name but written by NonPrefixedName, so every item must
        /// share the first item's columns. An empty sequence gives a named table with no columns.
        /// </summary>
        private DataTable BuildDataTable(string name, IEnumerable<EntityObject> items)
        {
            DataTable table = new DataTable(name);
            var templateEntity = items.FirstOrDefault();

            if (templateEntity != null)
            {
                var modelEntity = templateEntity.Entity;

                foreach (var property in modelEntity.Properties)
                {
                    var dataType = property.DataType;
                    if (dataType.IsNullableType())
                    {
                        dataType = Nullable.GetUnderlyingType(property.DataType);
                    }
                    table.Columns.Add(property.NonPrefixedName, dataType);
                }

                foreach (var relation in modelEntity.Relations)
                {
                    table.Columns.Add(relation.NonPrefixedName, typeof(string));
                }

                foreach (EntityObject entityObject in items)
                {
                    var row = table.NewRow();

                    foreach (var property in entityObject.Entity.Properties)
                    {
                        SetResultValue(property.NonPrefixedName, row, entityObject.GetMember(property.Name));
                    }

                    foreach (var relation in entityObject.Entity.Relations)
                    {
                        SetResultValue(relation.NonPrefixedName, row, entityObject.GetMember(relation.Name));
                    }

                    table.Rows.Add(row);
                }
            }

            return table;
        }

        /// <summary>
        /// Collects the values shown in the report header. For each bound cell on the filter form
        /// that plainly references a property, it adds that cell's value from filterObject.
        /// filterObject must be non-null whenever a filter form with such cells is passed. Two
        /// entries, for full-text search and advanced filters, are always appended at the end, with
        /// "-" when empty.
        /// </summary>
        private List<FilterValue> BuildFilterValues(ModelEntityBase modelEntity, Form filterForm, EntityObject filterObject, IDataContext dataContext, string fullTextSearchValue, string advancedFilterValue)
        {
            var filterValues = new List<FilterValue>();

            if (filterForm != null)
            {
                foreach (BoundCell cell in filterForm.Tabs.SelectMany(t => t.Sections).SelectMany(s => s.SectionColumns).SelectMany(c => c.Fields).Where(c => c is BoundCell).Cast<BoundCell>())
                {
                    if (!string.IsNullOrEmpty(cell.Content) && Regex.IsMatch(cell.Content, RegularPropertyExpressionPattern))
                    {
                        object value = null;
                        string propertyName = cell.Content.Replace("=Current.", string.Empty);
                        var dataType = typeof(object);
                        string format = null;
                        CellTemplateBuilder builder = null;
                        // A builder that cannot be created is ignored; the value is then written
                        // without a format.
                        try
                        {
                            builder = CellTemplateBuilder.Create(cell, filterObject.Entity, dataContext, false, false, string.Empty);
                        }
                        catch { }
                        var header = cell.Header ?? string.Empty;

                        if (filterObject.Entity.Properties.Contains(propertyName))
                        {
                            value = filterObject.GetMember(propertyName);
                            dataType = filterObject.Entity.Properties[propertyName].DataType;
                            if (builder != null)
                            {
                                format = builder.GetFormat();
                            }
                        }
                        else if (filterObject.Entity.Relations.Contains(propertyName))
                        {
                            value = filterObject.GetMember(propertyName);
                            dataType = filterObject.Entity.Relations[propertyName].DataType;
                        }

                        // A member found in neither properties nor relations keeps type object and
                        // a null value, which is later shown as "-".
                        if (dataType.IsNullableType())
                        {
                            dataType = Nullable.GetUnderlyingType(dataType);
                        }

                        // Null and empty values show as "-". DateTime and decimal values become
                        // text using the cell's format, or the default ToString() format when
                        // there is none.
                        if (value == null || value as string == string.Empty)
                        {
                            value = "-";
                        }
                        else if (dataType == typeof(DateTime))
                        {
                            value = ((DateTime)value).ToString(format);
                        }
                        else if (dataType == typeof(decimal))
                        {
                            value = ((decimal)value).ToString(format);
                        }

                        // Header as expression
                        if (header.StartsWith("="))
                        {
                            // With no model entity, which is the case for every call from
                            // ReplaceParametersInReportDefinition, an expression header becomes
                            // empty.
                            if (modelEntity == null)
                            {
                                header = string.Empty;
                            }
                            else
                            {
                                header = ExpressionCompiler.CompileEnvironmentExpression<string>(header.Substring(1), modelEntity, false, null, DataContext.Model).Function(null, DataContext.Environment, null);
                            }
                        }

                        // remove trailing :
                        if (header.EndsWith(":") && header.Length > 1)
                        {
                            header = header.Substring(0, header.Length - 1);
                        }

                        // Every occurrence of "USR_" is removed from the name, so "USR_Region"
                        // becomes "Region"; report parameters are matched against these shortened
                        // names.
                        filterValues.Add(new FilterValue() { Name = propertyName.Replace("USR_", string.Empty), Header = header, Value = value, DataType = dataType });
                    }
                }
            }

            filterValues.Add(new FilterValue() { DataType = (typeof(string)), Header = Resources.FilterForm_FullTextSearch, Name = "FullTextSearchValue", Value = string.IsNullOrEmpty(fullTextSearchValue) ? "-" : fullTextSearchValue });
            filterValues.Add(new FilterValue() { DataType = (typeof(string)), Header = Resources.FilterForm_AdvancedFilters, Name = "AdvancedFilterValue", Value = string.IsNullOrEmpty(advancedFilterValue) ? "-" : advancedFilterValue });

            return filterValues;
        }

        /// <summary>
        /// A null model entity is passed because only the names and values matter for parameter
        /// replacement.
        /// </summary>
        private string ReplaceParametersInReportDefinition(string reportDefinition, Form filterForm, EntityObject filterObject, string fullTextSearchValue, string advancedFilterValue)
        {
            var filterValues = BuildFilterValues(null, filterForm, filterObject, DataContext, fullTextSearchValue, advancedFilterValue);

            return ReplaceParametersInReportDefinition(reportDefinition, filterValues);
        }

        /// <summary>
        /// Sets each report parameter's first default value to the text of the filter value with
        /// the same Name, or to empty when there is none. Parameters without a
        /// DefaultValue/Values/Value element stay untouched. The Language element gets the current
        /// user's culture name when that culture is set. XDocument.ToString() omits the XML
        /// declaration.
        /// </summary>
        private string ReplaceParametersInReportDefinition(string reportDefinition, IEnumerable<FilterValue> filterValues)
        {
            var document = XDocument.Parse(RemoveUtf8ByteOrderMark(reportDefinition));

            var namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("rs", document.Root.GetDefaultNamespace().NamespaceName);

            // Every parameter with a default value element must have a Name attribute, because
            // name.Value is read without a null check.
            foreach (XElement parameter in document.XPathSelectElements("rs:Report/rs:ReportParameters", namespaceManager).Elements())
            {
                var name = parameter.Attribute("Name");
                var defaultValueElement = parameter.XPathSelectElement("rs:DefaultValue/rs:Values/rs:Value", namespaceManager);

                if (defaultValueElement != null)
                {
                    var filterValue = filterValues.FirstOrDefault(f => f.Name == name.Value);

                    if (filterValue != null)
                    {
                        defaultValueElement.Value = filterValue.Value.ToString();
                    }
                    else
                    {
                        defaultValueElement.Value = string.Empty;
                    }
                }
            }

            var languageElement = document.XPathSelectElement("rs:Report/rs:Language", namespaceManager);

            if (languageElement != null && DataContext.Environment.CurrentUser != null)
            {
                var currentCulture = DataContext.Environment.CurrentUser.GetMember("APP_CultureInfo") as EntityObject;

                if (currentCulture != null)
                {
                    languageElement.Value = (string)currentCulture.GetMember("APP_CultureInfoName");
                }
            }

            return document.ToString();
        }

        private string RemoveUtf8ByteOrderMark(string xml)
        {
            // The decoded UTF-8 preamble is the single byte-order-mark character. Only one leading
            // instance is removed, and an empty string is returned unchanged.
            var utf8Preamble = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

            if (xml.Length > 0 && xml.Substring(0, 1).Equals(utf8Preamble))
            {
                xml = xml.Remove(0, utf8Preamble.Length);
            }

            return xml;
        }
    }
}
