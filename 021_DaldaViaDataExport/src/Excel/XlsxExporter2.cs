/*
 * Turns a sequence of entity objects into an xlsx workbook with ClosedXML, starting either from a
 * caller's template or from a sheet built out of grid column definitions. ExportToFile reads the
 * template bytes and hands them to Export. Export loads or builds the workbook, calls FillWorkBook
 * and returns the saved bytes, which ExportToFile then writes to disk. The methods share no
 * fields; they are linked through a one-row named range "TemplateRow", whose cells hold
 * "[=expression]" markers or literal text and whose styles become the styles of the data rows.
 * BuildDefaultTemplate creates that range and can place a collapsed filter summary beside it,
 * FillWorkBook consumes and deletes it, and CheckTemplate validates the markers in a template file
 * without exporting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Export.Properties;

namespace DaldaVia.Data.Export.Excel
{
    /// <summary>
    /// Has only static methods and no fields, so separate exports share no state held by this
    /// class.
    /// </summary>
    public class XlsxExporter2
    {

        /// <summary>
        /// Exports the given entity objects to a Xlsx file.
        /// </summary>
        /// <param name="templatePath">path to the template</param>
        /// <param name="filePath">path to file to export</param>
        /// <param name="entityObjects">Entity Objects</param>
        /// <param name="columns">columns of datagrid</param>
        /// <param name="progressCallback">The progress callback, called with the number of the exported row</param>
        /// <param name="cancelToken">Cancellation Token to stop export</param>
        public static void ExportToFile(string templatePath, string filePath, IEnumerable<EntityObject> entityObjects, IEnumerable<BoundCell> columns, Action<int> progressCallback, CancellationToken cancelToken)
        {
            // Uses no filter summary and "ExportData" as the worksheet name when a template is
            // built from the columns.
            ExportToFile(templatePath, filePath, entityObjects, columns, false, null, null, null, "ExportData", progressCallback, cancelToken);
        }

        /// <summary>
        /// Exports the given entity objects to a Xlsx file.
        /// </summary>
        /// <param name="templatePath">path to the template</param>
        /// <param name="filePath">path to file to export</param>
        /// <param name="entityObjects">Entity Objects</param>
        /// <param name="columns">columns of datagrid</param>
        /// <param name="exportFilterParams">if filter params should be shown</param>
        /// <param name="filterForm">filter form of datagrid</param>
        /// <param name="filterObject">filter entity object of datagrid</param>
        /// <param name="advancedFilters">advancd filter parameters of datagrid</param>
        /// <param name="listName">Name of list</param>
        /// <param name="progressCallback">The progress callback, called with the number of the exported row</param>
        /// <param name="cancelToken">Cancellation Token to stop export</param>
        public static void ExportToFile(string templatePath, string filePath, IEnumerable<EntityObject> entityObjects, IEnumerable<BoundCell> columns, bool exportFilterParams, Form filterForm, EntityObject filterObject, IEnumerable<ExportParameter> advancedFilters, string listName, Action<int> progressCallback, CancellationToken cancelToken)
        {

            // Checked before anything touches the disk, so a missing path fails without deleting
            // or reading any file.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ExcelExporterException(Resources.XlsxExporter_FilePathMustNotBeNull);
            }
            // The old output is deleted before exporting, so a failed or cancelled export leaves
            // no file at filePath rather than a stale one.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            byte[] templatedata = null;
            // A null templatePath leaves templatedata null, which makes Export build a default
            // template from the columns.
            if (templatePath != null)
            {
                if (!string.IsNullOrEmpty(templatePath) && !File.Exists(templatePath))
                {
                    throw new ExcelExporterException(string.Format(Resources.XlsxExporter_TemplateDoesNotExist, templatePath));
                }
                try
                {
                    templatedata = File.ReadAllBytes(templatePath);
                }
                catch (UnauthorizedAccessException exception)
                {
                    throw new ExcelExporterException(Resources.XlsxExporter_WriteAccessWasDenied, exception);
                }
                catch (IOException exception)
                {
                    throw new ExcelExporterException(Resources.XlsxExporter_ErrorWhileLoadingTemplateFile, exception);
                }
            }
            var filedata = Export(templatedata, entityObjects, columns, exportFilterParams, filterForm, filterObject, advancedFilters, listName, progressCallback, cancelToken);
            // Cancellation can arrive while Export runs; the workbook bytes are then dropped and
            // nothing is written, so a partly filled sheet never reaches disk.
            if (cancelToken.IsCancellationRequested || filedata == null)
            {
                return;
            }
            File.WriteAllBytes(filePath, filedata);
        }

        public static byte[] Export(byte[] templateData, IEnumerable<EntityObject> entityObjects, IEnumerable<BoundCell> columns, Action<int> progressCallback, CancellationToken cancelToken)
        {
            // Same defaults as the short ExportToFile overload: no filter summary and a sheet
            // named "ExportData".
            return Export(templateData, entityObjects, columns, false, null, null, null, "ExportData", progressCallback, cancelToken);
        }

        /// <summary>
        /// Exports the given entity objects to a Xlsx stream.
        /// </summary>
        /// <param name="templateData">content of the template</param>
        /// <param name="entityObjects">Entity Objects</param>
        /// <param name="columns">columns of datagrid</param>
        /// <param name="showFilterParams">if filter params should be shown</param>
        /// <param name="filterForm">filter form of datagrid</param>
        /// <param name="filterObject">filter entity object of datagrid</param>
        /// <param name="advancedFilters">advancd filter parameters of datagrid</param>
        /// <param name="progressCallback">The progress callback, called with the number of the exported row</param>
        /// <param name="cancelToken">Cancellation Token to stop export</param>
        /// <param name="listName">name of list to export</param>
        /// <returns>content of the xlsx file</returns>
        public static byte[] Export(byte[] templateData, IEnumerable<EntityObject> entityObjects, IEnumerable<BoundCell> columns, bool showFilterParams, Form filterForm, EntityObject filterObject, IEnumerable<ExportParameter> advancedFilters, string listName, Action<int> progressCallback, CancellationToken cancelToken)
        {
            XLWorkbook workbook = null;
            bool defaulttemplate = true;

            // An empty array is treated the same as no template at all.
            if (templateData != null && templateData.Length > 0)
            {
                workbook = new XLWorkbook(new MemoryStream(templateData));

                // check if the template is a default template or a custom template
                IXLNamedRange namedRows = workbook.NamedRange("TemplateRow");

                // A template without a non-empty TemplateRow range is handled like a blank
                // workbook. A default template is built into its first worksheet: passing that
                // sheet's name as listName makes BuildDefaultTemplate reuse the sheet instead of
                // adding a new one.
                if (namedRows == null || !namedRows.Ranges.Any())
                {
                    BuildDefaultTemplate(workbook, columns, showFilterParams, filterForm, filterObject, advancedFilters, workbook.Worksheets.FirstOrDefault().Name);
                    defaulttemplate = true;
                }
                else
                {
                    // A custom template keeps its own layout and column widths; only its rows are
                    // filled.
                    defaulttemplate = false;
                }
            }
            else
            {
                workbook = new XLWorkbook();
                defaulttemplate = true;
                BuildDefaultTemplate(workbook, columns,showFilterParams,filterForm,filterObject,advancedFilters, listName);
            }
            // FillWorkBook relies on the TemplateRow range that either branch above has provided.
            FillWorkBook(workbook, entityObjects, columns, progressCallback, cancelToken);

            // only adjust the columns of the default template
            if (defaulttemplate)
            {
                foreach (var w in workbook.Worksheets)
                {
                    try
                    {
                        // Columns with contents or merged ranges are sized from rows 1 through 200
                        // only, so rows further down do not influence the widths.
                        var columnsUsed = w.ColumnsUsed(XLCellsUsedOptions.AllContents | XLCellsUsedOptions.MergedRanges);
                        columnsUsed.AdjustToContents(1, 200);
                        // Row 2 is the first data row of a default template, with the header in
                        // row 1, so its type decides whether a column holds dates. Such columns
                        // get 7% extra width on top of the measured width; for example, 10 becomes
                        // 10.7.
                        foreach (var c in columnsUsed.Where(c => c.Cell(2).DataType == XLDataType.DateTime))
                        {
                            c.Width = c.Width * 1.07;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A sizing failure is logged and that worksheet keeps its current widths;
                        // the export itself still returns its bytes.
                        Common.Logger.Write(Common.LogLevel.Error, ex, "XlsxExporter2.Export.AdjustToContents");
                    }
                }
            }
            using (MemoryStream ms = new MemoryStream())
            {
                // The workbook is saved to memory so that callers receive bytes and decide where
                // they go.
                workbook.SaveAs(ms);
                ms.Flush();
                byte[] data = ms.ToArray();
                return data;
            }
        }

        /// <summary>
        /// Fills the workbook with the given <paramref name="entityObjects"/> and <paramref name="columns"/>.
        /// </summary>
        /// <param name="wb">The workbook which should have a TemplateRow</param>
        /// <param name="entityObjects">The list that should be imported into the workbbok</param>
        /// <param name="columns">The columns used in the export</param>
        /// <param name="progressCallback">The progress callback, called with the number of the exported row</param>
        /// <param name="cancelToken">A token that indicated process cancellation</param>
        public static void FillWorkBook(XLWorkbook wb, IEnumerable<EntityObject> entityObjects, IEnumerable<BoundCell> columns, Action<int> progressCallback, CancellationToken cancelToken)
        {
            // Only the first range of TemplateRow is used, and its worksheet receives all the data
            // rows.
            var templaterow = wb.NamedRange("TemplateRow").Ranges.First();
            var ws = templaterow.Worksheet;
            // A template range spanning several rows is rejected before anything in the workbook
            // is changed.
            if (templaterow.RowCount() != 1)
            {
                throw new ExcelExporterException(Resources.XlsxExporter_TemplateRowMustBeExacltyOneRow);
            }
            var i = 1;
            int rowNum = templaterow.FirstCell().Address.RowNumber;
            // Marker text and styles are read from each template cell before the row is cleared.
            // Cells whose value is not a string give a null field and stay empty in every data
            // row.
            var rowFields = templaterow.Cells().Select(c => c.Value as string).ToArray();
            var rowStyles = templaterow.Cells().Select(c => c.Style).ToArray();

            // Contents, types, formats, comments and validation are removed so the markers do not
            // remain in the first data row; each written cell gets its style back from rowStyles.
            templaterow.Cells().Clear(XLClearOptions.Contents | XLClearOptions.DataType | XLClearOptions.NormalFormats | XLClearOptions.ConditionalFormats | XLClearOptions.Comments | XLClearOptions.DataValidation);

            // For n entities, n - 1 rows are inserted above the template row, pushing it down.
            // Rows from rowNum (read before inserting) to rowNum + n - 1 then hold the data, and
            // the template row becomes the last of them: a template in row 2 with 3 entities fills
            // rows 2, 3 and 4. With one entity the template row itself is filled; with none it
            // remains as an empty row. The sequence is counted here and enumerated again below, so
            // it must yield the same items each time.
            if (entityObjects.Count() > 1)
            {
                templaterow.InsertRowsAbove(entityObjects.Count() - 1, false);
            }

            foreach (var entity in entityObjects)
            {
                // Columns are counted from the template row's first cell. A null field (an empty
                // template cell) still advances colNum, so later values stay in their columns.
                int colNum = templaterow.FirstCell().Address.ColumnNumber;
                for (var j = 0; j < rowFields.Length; j++)
                {
                    var field = rowFields[j];
                    if (field != null)
                    {
                        object value = null;
                        // A SecurityException from evaluation is swallowed, leaving value null and
                        // the cell blank for a field the user may not read. Any other exception
                        // stops the whole export, with the field text in the message.
                        try
                        {
                            // "[=expr]" markers are evaluated against the entity: for "[=Name]",
                            // of length 7, Substring(2, 4) gives "Name". Any other text is written
                            // literally, including "[Content]" from a default column whose content
                            // has no leading "=".
                            if (field.StartsWith("[=") && field.EndsWith("]"))
                            {
                                value = entity.Evaluate<object>(field.Substring(2, field.Length - 3));
                            }
                            else
                            {
                                value = field;
                            }
                            // A related entity is shown through its entity type's default display
                            // property rather than as the object itself.
                            if (value is EntityObject)
                            {
                                value = (value as EntityObject).GetMember((value as EntityObject).Entity.DefaultDisplayPropertyName);
                            }
                        }
                        catch (DaldaVia.Data.DataModel.SecurityException)
                        { }
                        catch (Exception)
                        {
                            throw new ExcelExporterException(string.Format(Resources.XlsxExporter_CouldNotEvaluateField, field));
                        }
                        // Null values and byte arrays are not written, so the cell keeps only its
                        // cleared state.
                        if (value != null && !(value is byte[]))
                        {
                            var c = ws.Cell(rowNum, colNum);
                            // Strings are given the text data type explicitly, so the cell stays
                            // text whatever the string looks like.
                            if (value is string)
                            {
                                c.SetValue((string)value);
                                c.SetDataType(XLDataType.Text);
                                c.Style = rowStyles[j];
                            }
                            else if (value is decimal || value is decimal?)
                            {
                                c.Style = rowStyles[j];
                                c.Value = value;
                                c.SetDataType(XLDataType.Number);
                            }
                            else if (value is DateTime || value is DateTime?)
                            {
                                c.Style = rowStyles[j];
                                c.Value = value;
                                c.SetDataType(XLDataType.DateTime);
                            }
                            else if (value is bool || value is bool?)
                            {
                                c.Style = rowStyles[j];
                                c.Value = value;
                                c.SetDataType(XLDataType.Boolean);
                            }
                            else
                            {
                                c.Style = rowStyles[j];
                                c.Value = value;
                            }
                        }
                    }
                    // colNum advances for every template cell, whether or not a value was written.
                    colNum++;
                    // Cancellation ends only the columns of the current row; ExportToFile checks
                    // the token again afterwards and then writes nothing.
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                }
                // Progress is reported as a 1-based count of finished rows, so the first entity
                // reports 1.
                if (progressCallback != null)
                {
                    progressCallback.Invoke(i);
                }
                rowNum++;
                i++;
            }
            // The named range is removed so the saved workbook has no TemplateRow; FillWorkBook
            // therefore cannot be run twice on the same workbook.
            wb.NamedRange("TemplateRow").Delete();
        }

        /// <summary>
        /// Builds a default template based on the given <paramref name="columns"/>.
        /// </summary>
        /// <param name="wb">the workbook object</param>
        /// <param name="columns">The columns used as a basis</param>
        public static void BuildDefaultTemplate(XLWorkbook wb, IEnumerable<BoundCell> columns)
        {
            // Same defaults as the Export overloads without filter parameters: no filter summary
            // and a sheet named "ExportData".
            BuildDefaultTemplate(wb, columns, false, null, null, null, "ExportData");
        }

        public static string SanitizeWorksheetName(string sourceName)
        {
            // Each of these characters, which Excel does not allow in sheet names, is removed; for
            // example, "A:B/C" becomes "ABC".
            string[] forbiddenchars = { ":", @"\", "/", "?", "*", "[", "]" };

            foreach(string chr in forbiddenchars)
            {
                sourceName = sourceName.Replace(chr, string.Empty);
            }

            // Excel limits sheet names to 31 characters, so longer names keep only their first 31.
            if (sourceName.Length > 31)
            {
                sourceName = sourceName.Substring(0, 31);
            }

            return sourceName;
        }


        /// <summary>
        /// Builds a default template based on the given <paramref name="columns"/>.
        /// </summary>
        /// <param name="wb">the workbook object</param>
        /// <param name="columns">The columns used as a basis</param>
        /// <param name="showFilterParams">defines if filter params should be shown in the first worksheet</param>
        /// <param name="filterForm">xml form of grid</param>
        /// <param name="filterObject">entityobject of filter params</param>
        /// <param name="advancedFilters">advancd filter parameters of datagrid</param>
        /// <param name="listName">Name of excel worksheet</param>
        public static void BuildDefaultTemplate(XLWorkbook wb, IEnumerable<BoundCell> columns, bool showFilterParams, Form filterForm, EntityObject filterObject, IEnumerable<ExportParameter> advancedFilters, string listName)
        {

            string wsname = XlsxExporter2.SanitizeWorksheetName(listName);
            if (wsname.Length > 31)
            {
                wsname = wsname.Substring(0, 31);
            }
            // An existing sheet with this name is reused, which is how Export fills the first
            // sheet of a template without a TemplateRow; otherwise a new sheet is added.
            var ws = wb.Worksheets.FirstOrDefault(x => x.Name == wsname);
            if (ws == null)
            {
                ws = wb.Worksheets.Add(wsname);
            }
            // The header goes in row 1 and the template in row 2, which is why Export reads
            // Cell(2) when widening date columns.
            int headernumber = 1;
            int templatenumber = 2;
            int column = 1;
            // The filter summary needs all three inputs. It occupies columns 1 to 3, so the grid
            // then starts in column 4 (D). In both calls from Export, the first worksheet is the
            // sheet ws, since it is either the only sheet or the template sheet chosen by name.
            if (showFilterParams && filterForm != null && filterObject != null)
            {
                BuildFilterForm(wb.Worksheets.First(), filterForm, filterObject, advancedFilters);
                column = 4;
            }
            IXLRow headerRow = ws.Row(headernumber);
            IXLRow templateRow = ws.Row(templatenumber);
            int firstColumn = column;

            foreach (BoundCell c in columns)
            {
                // Columns without a header still get a template cell, so header and data columns
                // stay aligned.
                if (!string.IsNullOrEmpty(c.Header))
                {
                    headerRow.Cell(column).Value = c.Header;
                    headerRow.Cell(column).Style.Font.Bold = true;
                }
                // Content is wrapped in brackets, so content such as "=Name" becomes the marker
                // "[=Name]" that FillWorkBook evaluates.
                templateRow.Cell(column).Value = "[" + c.Content + "]";
                SetCellStyle(c, templateRow.Cell(column));
                column++;
            }

            // The range spans only the grid columns: three columns give A2:C2, or D2:F2 after a
            // filter summary.
            ws.Range(ws.Cell(templatenumber, firstColumn), ws.Cell(templatenumber, column - 1)).AddToNamed("TemplateRow");
        }

        /// <summary>
        /// Sets the cell style based on <paramref name="boundCell"/>.
        /// </summary>
        public static void SetCellStyle(BoundCell boundCell, IXLCell cell)
        {
            // Types are compared exactly, so a subclass of DateCell, DateTimeCell or NumericCell
            // matches none of these branches; any other cell type gets no number format.
            if (boundCell.GetType() == typeof(DateCell))
            {
                var dateCell = boundCell as DateCell;
                if (!string.IsNullOrEmpty(dateCell.DateTimeFormatPattern))
                {
                    int id;
                    // The pattern is expanded for the current thread's culture; when no format
                    // string comes back, the built-in format id from the out parameter is used
                    // instead.
                    var xlFormat = ExcelFormatExpander.GetExpandedDateTimeFormat(dateCell.DateTimeFormatPattern, System.Threading.Thread.CurrentThread.CurrentCulture, out id);
                    if (xlFormat != null)
                        cell.Style.DateFormat.Format = xlFormat;
                    else
                        cell.Style.DateFormat.NumberFormatId = id;
                }
                else
                {
                    // 14 is Excel's built-in short date format.
                    cell.Style.NumberFormat.NumberFormatId = 14; //Date
                }
            }
            else if (boundCell.GetType() == typeof(DateTimeCell))
            {
                var dateTimeCell = boundCell as DateTimeCell;

                if (!string.IsNullOrEmpty(dateTimeCell.DateTimeFormatPattern))
                {
                    int id;
                    var xlFormat = ExcelFormatExpander.GetExpandedDateTimeFormat(dateTimeCell.DateTimeFormatPattern, System.Threading.Thread.CurrentThread.CurrentCulture, out id);
                    if (xlFormat != null)
                        cell.Style.DateFormat.Format = xlFormat;
                    else
                        cell.Style.DateFormat.NumberFormatId = id;
                }
                else
                {
                    // ShowTime is read through its string form; a value that does not parse as a
                    // bool counts as false, giving a date without time.
                    bool showTime = false;
                    if (dateTimeCell.ShowTime != null)
                        bool.TryParse(dateTimeCell.ShowTime.ToString(), out showTime);

                    cell.Style.DateFormat.NumberFormatId = showTime ? 22 : 14; // "m/d/yy h:mm" : "m/d/yy";
                }
            }
            else if (boundCell.GetType() == typeof(NumericCell))
            {
                var numericCell = boundCell as NumericCell;
                if (!string.IsNullOrEmpty(numericCell.NumberFormatPattern))
                {
                    int id;
                    var xlFormat = ExcelFormatExpander.GetExpandedNumberFormat(numericCell.NumberFormatPattern, System.Threading.Thread.CurrentThread.CurrentCulture, out id);
                    if (xlFormat != null)
                        cell.Style.NumberFormat.Format = xlFormat;
                    else
                        cell.Style.NumberFormat.NumberFormatId = id;
                }
                else
                {
                    cell.Style.NumberFormat.NumberFormatId = 2; //"0.00"
                }
            }
        }

        /// <summary>
        /// Writes the filter summary into columns A and B from row 1 downward and returns the row
        /// two below the last entry. With entries in rows 2 and 3, row ends at 4 and 5 is returned.
        /// </summary>
        public static int BuildFilterForm(IXLWorksheet ws, Form filterForm, EntityObject filterObject, IEnumerable<ExportParameter> advancedFilters)
        {
            // Row 1 is a shaded header: "Filter" in A1 next to an empty, bold, shaded B1.
            var cell = ws.Cell(1, 1);
            cell.Value = "Filter";
            cell.Style.Font.Bold = true;
            cell.Style.Fill.BackgroundColor = XLColor.LightGray;
            ws.Cell(1, 2).Style.Font.Bold = true;
            ws.Cell(1, 2).Style.Fill.BackgroundColor = XLColor.LightGray;
            // Holds the names of parameters already listed, so an advanced filter that repeats a
            // form field appears only once.
            var uniqueFilterParams = new HashSet<string>();

            int row = 2;

            if (filterForm != null)
            {
                foreach (var tab in filterForm.Tabs)
                {
                    foreach (var sec in tab.Sections)
                    {
                        foreach (var sc in sec.SectionColumns)
                        {
                            foreach (var field in sc.Fields)
                            {
                                // Only bound fields whose content is an expression starting with
                                // "=" are listed. The leading "=" is cut before evaluating against
                                // filterObject, and null results are left out.
                                if (field is BoundCell)
                                {
                                    var tmpField = field as BoundCell;
                                    var content = tmpField.Content;
                                    if (content != null && content.StartsWith("="))
                                    {
                                        content = content.Substring(1);
                                        var value = filterObject.Evaluate<object>(content);
                                        if (value != null)
                                        {
                                            content = value.ToString();
                                            var titlecell = ws.Cell(row, 1);
                                            var contentcell = ws.Cell(row, 2);
                                            var title = field.Header;
                                            // A field without a header uses its value text as the
                                            // title.
                                            if (string.IsNullOrEmpty(title)) title = content;
                                            // FilterParameterName is recorded because it is the
                                            // name that advanced filters are compared with below.
                                            uniqueFilterParams.Add(tmpField.FilterParameterName);
                                            titlecell.Value = title;
                                            contentcell.Value = content;
                                            SetCellStyle(tmpField, contentcell);
                                            titlecell.Style.Fill.BackgroundColor = XLColor.LightGray;
                                            contentcell.Style.Fill.BackgroundColor = XLColor.LightGray;
                                            row++;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (advancedFilters != null)
                foreach (var filterParam in advancedFilters)
                {
                    // Advanced filters are added after the form fields, skipping null values and
                    // names already listed; their values are written without a number format.
                    if (filterParam.Value != null && !uniqueFilterParams.Contains(filterParam.Name))
                    {
                        uniqueFilterParams.Add(filterParam.Name);
                        var titlecell = ws.Cell(row, 1);
                        titlecell.Value = filterParam.Name;
                        var contentcell = ws.Cell(row, 2);

                        contentcell.Value = filterParam.Value;
                        titlecell.Style.Fill.BackgroundColor = XLColor.LightGray;
                        contentcell.Style.Fill.BackgroundColor = XLColor.LightGray;
                        row++;
                    }
                }
            // Columns A to C are grouped and collapsed, so the summary starts hidden and the empty
            // column C lies between it and the grid starting in D.
            ws.Columns(1, 3).Group(true);
            ws.Columns(1, 3).Collapse();
            return row + 1;
        }


        /// <summary>
        /// Validates a template file without exporting; it returns true or throws
        /// ExcelExporterException and never returns false.
        /// </summary>
        public static bool CheckTemplate(string templatePath, ModelEntityBase modelEntity)
        {
            if (!File.Exists(templatePath))
            {
                throw new ExcelExporterException(string.Format(Resources.XlsxExporter_TemplateDoesNotExist, templatePath));
            }

            XLWorkbook workbook = null;
            try
            {
                // Opened directly from the path; only an IOException is wrapped with the "could
                // not open" message.
                workbook = new XLWorkbook(templatePath);
            }
            catch (IOException e)
            {
                throw new ExcelExporterException(Resources.XlsxExporter_CouldNotOpenTemplate, e);
            }
            IXLRange templaterow = null;
            try
            {
                // Any exception while looking up the range is reported as the absence of a region
                // named TemplateRow.
                templaterow = workbook.Range("TemplateRow");
            }
            catch (Exception)
            {
                throw new ExcelExporterException(Resources.XlsxExporter_NoRegionNamedTemplateRow);
            }

            if (templaterow != null)
            {
                // Only the first row of the range is checked.
                foreach (var c in templaterow.Rows().First().Cells())
                {
                    // Each cell is expected to have the form "[...]". The outer characters are cut
                    // without being checked. Cells shorter than two characters hold no expression
                    // and are skipped.
                    string f = (c.GetString());
                    if (f.Length < 2)
                    {
                        continue;
                    }
                    // "[=Total]" gives "=Total", and "Total" is passed to ValidateExpression;
                    // fields without a leading "=" are literal text and need no check.
                    var field = f.Substring(1, f.Length - 2);
                    try
                    {
                        if (field.StartsWith("="))
                        {
                            ExpressionCompiler.ValidateExpression(field.Substring(1));
                        }
                    }
                    catch
                    {
                        // The message carries the field text without its outer characters.
                        throw new ExcelExporterException(string.Format(Resources.XlsxExporter_CouldNotEvaluateField, field));
                    }
                }
            }
            return true;
        }
    }
}
