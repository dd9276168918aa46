/*
 * Reads semicolon-separated text from OriginalSource for import, preview and update-key lookup,
 * and writes preview samples back out as CSV. PrepareImportWorkbook skips the lines above the
 * header row and opens a CsvReader that stays open on the instance. PrepareImportSheet then maps
 * header names to field indexes, checks the sheet's columns and loads the first record. After
 * that, HasMoreRows, GetCellValue and MoveToNextRow walk the records one at a time through that
 * shared reader. Row messages collect in a text buffer that GetReportData returns as UTF-8, while
 * LoadPreviewData and FetchUpdateKeys open their own readers over the bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LumenWorks.Framework.IO.Csv;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Import.Properties;

namespace DaldaVia.Data.Import.CSV
{
  /// <summary>
  /// Supports import of semicolon-separated CSV files.
  /// </summary>
  public class CSVImportEngine : ImportEngine
  {
    /// <summary>
    /// Source worksheet name for previews
    /// </summary>
    public static readonly string WorksheetName = "default";

    /// <summary>
    /// These three are opened by PrepareImportWorkbook and left open, because every later row call
    /// reads through the same CsvReader.
    /// </summary>
    private MemoryStream memoryStream;
    private StreamReader streamReader;
    private CsvReader reader;
    private int currentRowCount;
    /// <summary>
    /// Holds the result of the last ReadNextRecord call, so HasMoreRows can answer without reading
    /// ahead again.
    /// </summary>
    private bool hasMoreRows = true;
    /// <summary>
    /// Maps header text to field index, and is filled once by PrepareImportSheet.
    /// </summary>
    private Dictionary<string, int> columnIndices = new Dictionary<string, int>();

    /// <summary>
    /// Collects one line per SetRowMessage call and becomes the downloadable report.
    /// </summary>
    private StringBuilder reportData = new StringBuilder();

    #region Construction
    public CSVImportEngine(DataContext dataContext) : base(dataContext)
    {
    }
    #endregion

    public override int CurrentRowCount
    {
      get { return currentRowCount; }
    }

    public override bool PrepareImportWorkbook(ImportBookDefinition book)
    {
      // Only the first sheet's header row is used, since a CSV source has just one sheet.
      var headerRow = book.Sheets[0].HeaderRowNumber;
      memoryStream = new MemoryStream(this.OriginalSource);
      streamReader = new StreamReader(memoryStream);
      // Skips headerRow - 1 lines. With header row 3, two lines are read and dropped, so the
      // CsvReader sees the header as its first line.
      for (int i = 1; i < headerRow; i++)
      {
        // Skip first rows
        streamReader.ReadLine();
      }
      // The true argument makes the first remaining line the field headers.
      reader = new CsvReader(streamReader, true, ';');
      // Counts every '\n' byte minus the header row and the lines above it. Eleven line breaks with
      // header row 1 give 10.
      currentRowCount = OriginalSource.Count(x => x == '\n') - headerRow; // minus the header row and skipped lines
      return true;
    }

    public override bool PrepareImportSheet(ImportSheetDefinition sheet)
    {
      foreach (var header in reader.GetFieldHeaders())
      {
        // A header name that appears twice makes Dictionary.Add throw.
        columnIndices.Add(header, reader.GetFieldIndex(header));
      }
      var fail = false;
      foreach (var coldef in sheet.Columns)
      {
        if (!columnIndices.ContainsKey(coldef.SourceColumnName))
        {
          var msg = string.Format(Resources.ImportEngine_CouldNotFindSourceColumn, coldef.SourceColumnName);
          // As in the spreadsheet engine, every missing column is reported before the sheet fails.
          AddMessage(ImportMessage.Kind.Error, msg);
          fail = true;
        }
      }

      // Loads the first record here, so GetCellValue works before any MoveToNextRow. With no data
      // rows, HasMoreRows is false at once.
      hasMoreRows = reader.ReadNextRecord();
      return !fail;
    }

    public override bool HasMoreRows()
    {
      return hasMoreRows;
    }

    public override void MoveToNextRow()
    {
      hasMoreRows = reader.ReadNextRecord();
    }

    public override object GetCellValue(ImportColumnDefinition column)
    {
      // Returns the field as text from the current record. A name missing from the headers throws
      // KeyNotFoundException.
      return reader[columnIndices[column.SourceColumnName]];
    }

    public override void GetReportMetadata(string definitionName, DateTime exportTimestamp, out string filename, out string mimeType)
    {
      filename = string.Format("{0}-Import-Report-{1}.txt", definitionName, exportTimestamp.ToString("yyyy-MM-dd-HH-mm-ss"));
      mimeType = "text/plain";
    }

    public override byte[] GetReportData()
    {
      return Encoding.UTF8.GetBytes(reportData.ToString());
    }

    public override PreviewWorkbook LoadPreviewData(int sampleSize, byte[] sourceData, Dictionary<string, int> headerRowNumbers = null, int defaultHeaderRowNumber = 1)
    {
      var metaColumns = new Dictionary<string, List<string>>();
      var headerRow = defaultHeaderRowNumber;
      int sheetHeaderRow;
      // A header row stored under the "default" worksheet name overrides defaultHeaderRowNumber.
      if (headerRowNumbers != null && headerRowNumbers.TryGetValue(WorksheetName, out sheetHeaderRow))
      {
        headerRow = sheetHeaderRow;
      }
      using (var memoryStream = new MemoryStream(sourceData))
      {
        using (var streamReader = new StreamReader(memoryStream))
        {
          for (int i = 1; i < headerRow; i++)
          {
            // Skip first rows
            streamReader.ReadLine();
          }
          var reader = new CsvReader(streamReader, true, ';');
          var columnIndices = new Dictionary<string, int>();
          foreach (var header in reader.GetFieldHeaders())
          {
            columnIndices.Add(header, reader.GetFieldIndex(header));
            metaColumns.Add(header, new List<string>());
          }

          int sampleRow = 0;
          // ReadNextRecord runs before the count check, so the loop stops once sampleSize rows are
          // collected. A sampleSize of 0 gives columns with no samples.
          while (reader.ReadNextRecord() && sampleRow < sampleSize)
          {
            foreach (var header in reader.GetFieldHeaders())
            {
              List<string> col;
              if (metaColumns.TryGetValue(header, out col))
              {
                col.Add(reader[reader.GetFieldIndex(header)]);
              }
            }
            sampleRow++;
          }
        }
      }
      return new PreviewWorkbook(new PreviewWorksheet[]{
        new PreviewWorksheet(WorksheetName, metaColumns.Select(d => new PreviewColumn(d.Key, d.Value)).ToArray())
      });
    }

    public override byte[] SavePreviewData(PreviewWorkbook previewWorkbook)
    {
      StringBuilder csv = new StringBuilder();
      //Assumption = One Sheet!
      PreviewWorksheet oneWorkbook = previewWorkbook.Worksheets.ElementAt(0);
      int maxCount = 0; //maxCount is important for missing fields in sampleValues (e.g. sampleValues could be empty in first column)
      var lines = new List<List<string>>();
      foreach (PreviewColumn column in oneWorkbook.Columns)
      {
        var newList = new List<string>();
        lines.Add(newList);
        int temporaryCount = 1 + column.SampleValues.Count(); //HeaderName + Count(SampleValues) 
        newList.Add(column.Name);
        newList.AddRange(column.SampleValues);
        maxCount = Math.Max(temporaryCount, maxCount);
      }
      // Transposes the columns into lines. Column A with samples a1 and a2 plus column B with none
      // gives maxCount 3 and the lines "A;B", "a1;" and "a2;".
      for (int j = 0; j < maxCount; j++)
      {
        var lineArray = new List<string>();
        for (int i = 0; i < lines.Count; i++)
        {
          // A column shorter than maxCount is padded with an empty field, so every line has the
          // same number of separators.
          lineArray.Add(j < lines[i].Count ? QuoteField(lines[i][j]) : string.Empty);
        }
        csv.Append(string.Join(";", lineArray));
        csv.Append("\n");
      }
      return Encoding.UTF8.GetBytes(csv.ToString());
    }

    private static string QuoteField(string value)
    {
      // Only values holding a semicolon, quote, CR or LF are wrapped. Inner quotes are doubled, so
      // He said "hi" becomes "He said ""hi""". Null is returned as is, and string.Join writes it
      // as empty.
      if (value == null || value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0)
      {
        return value;
      }
      return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    public override void GetSourceMetadata(out string filename, out string mimeType)
    {
      filename = SourceFileName ?? "Source.txt";
      mimeType = "text/csv";
    }

    public override object GetCellKeyValue(ImportColumnDefinition column)
    {
      return this.GetCellValue(column);
    }

    public override void SetRowMessage(ImportSheetDefinition sheetDefinition, string text, bool isError, bool isModification)
    {
      // CurrentRecordIndex counts from zero, so the first data record is reported as 1. isError
      // and isModification do not change the text line.
      this.reportData.AppendFormat("{0}: {1} {2}\n", sheetDefinition.SourceWorksheetName, reader.CurrentRecordIndex + 1, text);
    }

    protected override Dictionary<int, string> FetchUpdateKeys(ImportColumnDefinition[] keyColumns, ModelEntityBase targetEntity, int defaultHeaderRowNumber = 1)
    {
      var result = new Dictionary<int, string>();
      using (var memoryStream = new MemoryStream(this.OriginalSource))
      {
        using (var streamReader = new StreamReader(memoryStream))
        {
          // Skips lines according to defaultHeaderRowNumber, not the sheet definition's
          // HeaderRowNumber.
          for (int i = 1; i < defaultHeaderRowNumber; i++)
          {
            // Skip first rows
            streamReader.ReadLine();
          }
          using (var reader = new CsvReader(streamReader, true, ';'))
          {
            // Lookup column numbers
            var cellNumbers = keyColumns.ToDictionary(k => k, k => reader.GetFieldIndex(k.SourceColumnName));
            // Uses the entity's own property when it has one named TargetPropertyName. Otherwise
            // it takes the relation of that name and uses the property at
            // NonPrefixedRelationMatchPath on its target.
            var properties = keyColumns.ToDictionary(k => k, k =>
              targetEntity.Properties.Contains(k.TargetPropertyName) ? targetEntity.Properties[k.TargetPropertyName] :
                targetEntity.Relations[k.TargetPropertyName].Target.Properties[k.NonPrefixedRelationMatchPath]);

            while (reader.ReadNextRecord())
            {
              var values = keyColumns.Select(kc => GetKeyValue(DataContext, targetEntity, cellNumbers, kc, properties, reader[cellNumbers[kc]])).ToArray();
              // Rows whose every key value is "@" are left out. The others are stored with their
              // values joined by "|".
              if (values.Count(v => v == "@") < values.Length)
              {
                // The key is the source line number. With header row 1, the first record has index
                // 0 and is stored as 0 + 1 + 1 = 2.
                result.Add((int)reader.CurrentRecordIndex + defaultHeaderRowNumber + 1, string.Join("|", values));
              }
            }
          }
        }
      }

      return result;
    }
  }
}
