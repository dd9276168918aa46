/*
 * Reads Excel workbooks through ClosedXML for import, preview and the import report.
 * PrepareImportWorkbook loads OriginalSource into SourceWorkbook. PrepareImportSheet picks the
 * worksheet by name, maps source column names to worksheet columns through the header row, and
 * finds the first row past the data; the row loop then steps currentRowIndex up to that bound.
 * GetCellValue hands back cells, which the protected GetCellValue overrides convert. SetRowMessage
 * writes status text into the same workbook, so GetReportData returns the annotated source after
 * an import and the stored template before one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Newtonsoft.Json;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Import.Properties;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Import.Excel
{
  /// <summary>
  /// Supports import of Excel spreadsheets.
  /// </summary>
  public class ExcelImportEngine : ImportEngine
  {
    #region Construction
    public ExcelImportEngine(DataContext dataContext) : base(dataContext)
    {
    }
    #endregion

    public XLWorkbook SourceWorkbook { get; private set; }

    public override int CurrentRowCount
    {
      // Counts the data rows. With header row 1 and rows 2 to 6 filled, the start is 2 and the
      // bound is 7, which gives 5.
      get { return currentRowMaxIndex-currentStartRowIndex; }
    }

    public override PreviewWorkbook LoadPreviewData(int sampleSize, byte[] sourceData, Dictionary<string, int> headerRowNumbers = null, int defaultHeaderRowNumber = 1)
    {
      XLWorkbook wb;
      MemoryStream sourceStream = null;
      // Null or empty source bytes give a workbook with no worksheets, and so an empty preview.
      if (sourceData!=null && sourceData.Length>0)
        wb = new XLWorkbook(sourceStream = new MemoryStream(sourceData));
      else
        wb = new XLWorkbook();
      var pWorksheets = new List<PreviewWorksheet>();
      // Empty worksheets get no preview entry.
      foreach (var ws in wb.Worksheets.Where(s => !s.IsEmpty()))
      {
        var pColumns = new List<PreviewColumn>();
        int headerRow;
        // A header row given for this worksheet's name wins, otherwise the default applies.
        if (headerRowNumbers != null && headerRowNumbers.TryGetValue(ws.Name, out headerRow))
        {
        }
        else { headerRow = defaultHeaderRowNumber; }
        foreach(var c in ws.ColumnsUsed())
        {
          // Takes the cells from the header row down to the column's last used cell. The first is
          // the header and the rest are candidate samples.
          var cells = c.Cells(headerRow, c.LastCell().WorksheetRow().RowNumber());
          var sampleValues = cells.Skip(1).Take(sampleSize).Select(c1 =>
          {
            // A cell whose value cannot be read is logged and kept as null, so the samples stay in
            // row order.
            try
            {
              return c1.Value.ToString();
            }
            catch (Exception ex)
            {
              Logger.Write(LogLevel.Warning, ex, () => string.Format("Skipping preview value in worksheet '{0}', cell '{1}'.", ws.Name, c1.Address.ToString()));
              return null;
            }
          }).ToArray();
          var name = cells.First().Value.ToString();
          pColumns.Add(new PreviewColumn(name, sampleValues));
        }
        pWorksheets.Add(new PreviewWorksheet(ws.Name, pColumns));
      }
      // The workbook and stream are disposed by hand here, not by using blocks.
      wb.Dispose();
      if (sourceStream != null) sourceStream.Dispose();
      return new PreviewWorkbook(pWorksheets);
    }

    public override byte[] SavePreviewData(PreviewWorkbook previewWorkbook)
    {
      var targetWorkbook = new XLWorkbook();
      var result = new MemoryStream();
      foreach (var previewWS in previewWorkbook.Worksheets)
      {
        var targetWS = targetWorkbook.Worksheets.Add(previewWS.Name);
        var colIndex = 1;
        foreach (var previewColumn in previewWS.Columns)
        {
          var targetColumn = targetWS.Column(colIndex);

          // Column name (header)
          targetColumn.Cell(1).SetValue(previewColumn.Name);
          targetColumn.Cell(1).Style.Font.Bold = true;

          // Rows (values)
          for (int i = 0; i < previewColumn.SampleValues.Count(); i++)
          {
            // Samples start at row 2 below the header. Each cell gets a data type from TypeHint:
            // Number for decimal, Boolean for bool, DateTime for DateTime, and Text for anything
            // else.
            targetColumn.Cell(i + 2).SetValue(previewColumn.SampleValues.ElementAt(i));
            var type = XLDataType.Text;
            if (previewColumn.TypeHint == typeof(decimal) || previewColumn.TypeHint == typeof(decimal?))
              type = XLDataType.Number;
            else if (previewColumn.TypeHint == typeof(bool) || previewColumn.TypeHint == typeof(bool?))
              type = XLDataType.Boolean;
            else if (previewColumn.TypeHint == typeof(DateTime) || previewColumn.TypeHint == typeof(DateTime?))
              type = XLDataType.DateTime;
            targetColumn.Cell(i + 2).SetDataType(type);
          }
          colIndex++;
        }
      }

      // Perform autofit for all sheets
      foreach (var targetWS in targetWorkbook.Worksheets)
      {
        // Fits column widths to the contents of rows 1 to 200.
        targetWS.ColumnsUsed().AdjustToContents(1, 200);
      }

      // Save file and return bytes
      targetWorkbook.SaveAs(result);
      return result.ToArray();
    }

    public override void GetSourceMetadata(out string filename, out string mimeType)
    {
      filename = SourceFileName ?? "Source.xlsx";
      mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
    }

    public override byte[] GetReportData()
    {
      // SourceWorkbook is null until PrepareImportWorkbook runs. In that case the template file
      // stored with the definition named DefinitionName is returned, or an empty array if there is
      // no row or no bytes.
      if (SourceWorkbook == null)
      {
        var definition = DataContext.SelectSingle(@"From I In APP_ImportDefinition Where I.APP_ImportDefinitionName = @ImportDefinitionName Select New With { I.APP_TemplateFile }",
          new[] { new QueryParameter("@ImportDefinitionName", DefinitionName) });
        if (definition!=null)
        {
          var templateData = definition.GetMember("TemplateFile") as byte[];
          if (templateData != null) return templateData;
        }
        return new byte[0];
      }
      else
      {
        var result = new MemoryStream();
        // After an import this workbook holds the status texts and colors written by
        // SetRowMessage.
        SourceWorkbook.SaveAs(result);
        return result.ToArray();
      }
    }

    public override void GetReportMetadata(string definitionName, DateTime exportTimestamp, out string filename, out string mimeType)
    {
      filename = string.Format("{0}-Import-Report-{1}.xlsx", definitionName, exportTimestamp.ToString("yyyy-MM-dd-HH-mm-ss"));
      mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
    }

    public override bool PrepareImportWorkbook(ImportBookDefinition book)
    {
      if (OriginalSource != null && OriginalSource.Length > 0)
      {
        var sourceStream = new MemoryStream(OriginalSource);
        SourceWorkbook = new XLWorkbook(sourceStream);
      }
      else
      {
        SourceWorkbook = new XLWorkbook();
      }
      
      return true;
    }

    public override bool PrepareImportSheet(ImportSheetDefinition sheetDefinition)
    {
      // Matches the worksheet name with case-sensitive equality and takes the first match.
      currentWorksheet = SourceWorkbook.Worksheets.Where(ws => ws.Name == sheetDefinition.SourceWorksheetName).FirstOrDefault();
      if (currentWorksheet == null)
      {
        string msg = string.Format(Resources.ImportEngine_CouldNotFindWorksheetWithName, sheetDefinition.SourceWorksheetName);
        AddMessage(ImportMessage.Kind.Error, msg);
        return false;
      }

      // Data starts on the row right below the header.
      currentStartRowIndex = sheetDefinition.HeaderRowNumber + 1;
      currentRowIndex = currentStartRowIndex;
      currentRow = currentWorksheet.Row(currentRowIndex);

      currentSourceColumns = new Dictionary<string, IXLColumn>();
      var headerRow = currentWorksheet.Row(sheetDefinition.HeaderRowNumber);
      var fail = false;
      foreach (var coldef in sheetDefinition.Columns)
      {
        // Takes the first header cell whose value equals the source name. A name listed twice in
        // the definition is mapped once.
        var sourceColumn = headerRow.Cells().Where(c => c.Value.Equals(coldef.SourceColumnName)).FirstOrDefault();
        if (sourceColumn != null)
        {
          if (!currentSourceColumns.ContainsKey(coldef.SourceColumnName))
            currentSourceColumns.Add(coldef.SourceColumnName, sourceColumn.WorksheetColumn());
        }
        else
        {
          var msg = string.Format(Resources.ImportEngine_CouldNotFindSourceColumn, coldef.SourceColumnName);
          AddMessage(ImportMessage.Kind.Error, msg);
          fail = true;
        }
      }
      // The status column is optional, and its absence is not an error. It is added to the map, so
      // it also takes part in the end-of-data scan below.
      var statusColumn = headerRow.Cells().Where(c => c.Value.Equals(sheetDefinition.StatusColumnName)).FirstOrDefault();
      if (statusColumn != null && !currentSourceColumns.ContainsKey(sheetDefinition.StatusColumnName))
      {
        currentSourceColumns.Add(sheetDefinition.StatusColumnName, statusColumn.WorksheetColumn());
      }

      // Returns only after every missing column has been reported.
      if (fail) return false;

      // determine max cell index
      var maxCellIndex = currentStartRowIndex;
      // Walks down until a row where every mapped column is empty. If rows 2 to 4 hold values and
      // row 5 is blank, the bound is 5, and any data after a fully blank row is not imported.
      while (currentSourceColumns.Values.Any(c => !c.Cell(maxCellIndex).IsEmpty()))
      {
        maxCellIndex++;
      }
      currentRowMaxIndex = maxCellIndex;

      return true;
    }

    public override bool HasMoreRows()
    {
      return currentRowIndex < currentRowMaxIndex;
    }

    public override void MoveToNextRow()
    {
      currentRowIndex++;
      // currentRow must track currentRowIndex, because GetCellValue and SetRowMessage read from
      // it.
      currentRow = currentWorksheet.Row(currentRowIndex);
    }

    public override void SetRowMessage(ImportSheetDefinition sheetDefinition, string text, bool isError, bool isModification)
    {
      IXLColumn statusColumn = null;
      // Row messages are dropped when the sheet has no status column.
      if (!currentSourceColumns.TryGetValue(sheetDefinition.StatusColumnName, out statusColumn)) 
        return;

      var statusCell = currentRow.Cell(statusColumn.ColumnNumber());
      statusCell.Value = text;
      // Errors are shown in red even when they are also modifications. Modifications are dark
      // green and other messages dim gray.
      statusCell.Style.Font.FontColor = (isError ? XLColor.Red : (isModification ? XLColor.DarkGreen : XLColor.DimGray));
    }

    public override object GetCellValue(ImportColumnDefinition column)
    {
      var sourceColumn = currentSourceColumns[column.SourceColumnName];
      // Returns the IXLCell itself, not its value. The conversion overrides below cast it back.
      return currentRow.Cell(sourceColumn.ColumnNumber());
    }

    public override object GetCellKeyValue(ImportColumnDefinition column)
    {
      // Update keys use the cell's raw value.
      return ((IXLCell)GetCellValue(column)).Value;
    }

    protected override bool IsCellEmpty(object cellValue)
    {
      return ((IXLCell)cellValue).IsEmpty();
    }

    protected override bool GetCellValueString(object cellValue, out string s)
    {
      return ((IXLCell)cellValue).TryGetValue<string>(out s);
    }

    protected override bool GetCellValueDateTime(object cellValue, out DateTime dt)
    {
      return ((IXLCell)cellValue).TryGetValue<DateTime>(out dt);
    }

    protected override bool GetCellValueGuid(object cellValue, out Guid g)
    {
      string s = null;
      // Only a cell readable as text can give a Guid. Otherwise the result is Guid.Empty and
      // false.
      if (((IXLCell)cellValue).TryGetValue<string>(out s))
      {
        return Guid.TryParse(s, out g);
      }
      else
      {
        g = Guid.Empty;
        return false;
      }
    }

    /// <summary>
    /// Text cells are recognized only for the listed words, with exact case. Other text and other
    /// data types fall through to TryGetValue, which gives false when the cell cannot be read as a boolean.
    /// </summary>
    protected override bool GetCellValueDecimal(object cellValue, out decimal d)
    {
      return ((IXLCell)cellValue).TryGetValue<decimal>(out d);
    }

    protected override bool GetCellValueBoolean(object cellValue, out bool b)
    {
      var cell = (IXLCell)cellValue;
      if (cell.DataType == XLDataType.Boolean)
      {
        b = cell.GetBoolean();
        return true;
      }
      else if (cell.DataType == XLDataType.Text)
      {
        var s = cell.GetString();
        // Blank text fails here without trying TryGetValue.
        if (string.IsNullOrWhiteSpace(s))
        {
          b = false;
          return false;
        }
        else if (s == "Y" || s == "Yes" || s == "J" || s == "Ja")
        {
          b = true;
          return true;
        }
        else if (s == "N" || s == "No" || s == "N" || s == "Nein")
        {
          b = false;
          return true;
        }
      }
      // Reached for non-text, non-boolean cells and for unlisted text.
      return cell.TryGetValue<bool>(out b);
    }

    /// <summary>
    /// Per-sheet state set by PrepareImportSheet and moved along by MoveToNextRow.
    /// </summary>
    private IXLWorksheet currentWorksheet;
    private int currentRowIndex;
    private IXLRow currentRow;
    private int currentStartRowIndex;
    private int currentRowMaxIndex;
    private Dictionary<string, IXLColumn> currentSourceColumns;

    protected override Dictionary<int, string> FetchUpdateKeys(ImportColumnDefinition[] keyColumns, ModelEntityBase targetEntity, int defaultHeaderRowNumber = 1)
    {
      var result = new Dictionary<int, string>();

      // Lookup cell number for key column
      var cellNumbers = keyColumns.ToDictionary(k => k, k => currentSourceColumns[k.SourceColumnName].ColumnNumber());

      // Lookup property for key column
      var properties = keyColumns.ToDictionary(k => k, k =>
        targetEntity.Properties.Contains(k.TargetPropertyName) ? targetEntity.Properties[k.TargetPropertyName] :
          targetEntity.Relations[k.TargetPropertyName].Target.Properties[k.NonPrefixedRelationMatchPath]);

      // Walks worksheet rows from defaultHeaderRowNumber + 1 up to, but not including, the end
      // bound, and uses the row number as the key.
      for (int rix = defaultHeaderRowNumber + 1; rix < currentRowMaxIndex; rix++)
      {
        var row = currentWorksheet.Row(rix);
        var values = keyColumns.Select(kc => GetKeyValue(DataContext, targetEntity, cellNumbers, kc, properties, row.Cell(cellNumbers[kc]))).ToArray();
        // Skips rows whose every key value is "@". Values "A1" and "42" are stored as "A1|42".
        if (values.Count(v => v == "@") < values.Length)
        {
          result.Add(rix, string.Join("|", values));
        }
      }

      return result;
    }
  }
}
