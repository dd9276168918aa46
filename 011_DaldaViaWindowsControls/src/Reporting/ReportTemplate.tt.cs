/*
 * Builds a Report Viewer RDLC report definition as one XML string from lists of columns, groups
 * and filter values, a configuration, a target format and optional sample rows. Initialize stores
 * these inputs and immediately runs CalculateColumnWidths, which measures header words and up to
 * 500 data values with a shared GDI+ Graphics under a lock, picks portrait or landscape, and
 * stretches columns to the printable width. TransformText must run after Initialize, because it
 * reads the column widths, Landscape and AvailablePageWidth. It appends XML fragments to the
 * inherited GenerationEnvironment in document order: fields, title, filter row, header row, group
 * rows, detail row, total row, row hierarchy, page footer, page size, hidden parameters and
 * language. Clear empties that buffer so one instance can render again.
 */
namespace DaldaVia.Windows.Controls.Reporting
{
    using System.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using DaldaVia.Data.DataModel.View;

    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
    public class ReportTemplate : ReportTemplateBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
        public virtual string TransformText()
        {
            // The XML declaration is written first because the returned string is the whole RDLC
            // document, and nothing may come before the declaration in an XML file.
            this.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            
            #line 11 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"

    // the height of a normal line
    decimal textHeight = GetTextHeightInCm("Ag", (Format == ReportFormat.Excel || Format == ReportFormat.ExcelOpenXML) ? 0 : 4);
    // textHeight, measured just above with the bold font at Configuration.FontSize, sets the
    // height of every grid row; titleHeight measures the same sample with the regular font six
    // points larger, matching the title run. Excel outputs add no padding and other formats add 4:
    // a measured height of 18 units gives 18 × 2.54 / 96 ≈ 0.476 cm for Excel and (18 + 4 × 4 / 3)
    // × 2.54 / 96 ≈ 0.617 cm otherwise.
    decimal titleHeight = GetTextHeightInCm("Ag", (Format == ReportFormat.Excel || Format == ReportFormat.ExcelOpenXML) ? 0 : 4, Configuration.FontSize + 6);

            
            #line default
            #line hidden
            // The data source has no provider, connection or query, so the definition lists only
            // field names; the rows come from outside the definition and are matched to the data
            // set by its name, ReportDataSet.
            this.Write("<Report xmlns:rd=\"http://schemas.microsoft.com/SQLServer/reporting/reportdesigner\" xmlns:cl=\"http://schemas.microsoft.com/sqlserver/reporting/2010/01/componentdefinition\" xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition\">\r\n  <AutoRefresh" +
                    ">0</AutoRefresh>\r\n  <DataSources>\r\n    <DataSource Name=\"ReportDataSource\">\r\n      <Connec" +
                    "tionProperties>\r\n        <DataProvider />\r\n        <ConnectString />\r\n      </Con" +
                    "nectionProperties>\r\n    </DataSource>\r\n  </DataSources>\r\n  <DataSets>\r\n    <DataSet Name=\"" +
                    "ReportDataSet\">\r\n      <Query>\r\n        <DataSourceName>ReportDataSource</DataSourceNa" +
                    "me>\r\n        <CommandText />\r\n      </Query>\r\n      <Fields>\r\n");
            
            #line 21 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Every column gets a field, including ones with ShowInResult false. The field name and its
 // DataField are both column.Name, so the supplied rows need a data column with exactly that name.
 foreach (ReportColumn column in Columns) { 
            
            #line default
            #line hidden
            this.Write("        <Field Name=\"");
            
            #line 22 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n          <DataField>");
            
            #line 23 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("</DataField>\r\n        </Field>\r\n");
            
            #line 25 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            
            #line 26 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Group fields follow the column fields and are declared for every group, visible or not, because
 // the group rows and the row hierarchy both read Fields!<group name>.Value.
 foreach (ReportGroup group in Groups) { 
            
            #line default
            #line hidden
            this.Write("        <Field Name=\"");
            
            #line 27 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n          <DataField>");
            
            #line 28 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("</DataField>\r\n        </Field>\r\n");
            
            #line 30 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            
            #line 31 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Sort0 is declared only when a sort direction is set, which is the same test that later writes
 // the Tablix SortExpressions reading Fields!Sort0. Both checks must stay identical, or the sort
 // expression would refer to a field that was never declared.
 if(SortDirection != null){
            
            #line default
            #line hidden
            this.Write("\t\t<Field Name=\"Sort0\">\r\n          <DataField>Sort0</DataField>\r\n        </Field>\r\n");
            
            #line 34 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            // The title is a free textbox placed above the grid. Its width is AvailablePageWidth,
            // which is why CalculateColumnWidths has to run first; without it the constructor's
            // value of 0 would be written.
            this.Write("      </Fields>\r\n    </DataSet>\r\n  </DataSets>\r\n  <ReportSections>\r\n    <ReportSection>" +
                    "\r\n      <Body>\r\n        <ReportItems>\r\n\t\t  <!-- Title -->\r\n\t\t  <Textbox Name=\"T" +
                    "itle\">\r\n            <CanGrow>true</CanGrow>\r\n            <KeepTogether>true</KeepTog" +
                    "ether>\r\n            <Paragraphs>\r\n              <Paragraph>\r\n                <Tex" +
                    "tRuns>\r\n                  <TextRun>\r\n                    <Value>");
            
            #line 47 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Encode escapes &, < and > so the title text can't break the surrounding XML element. A null
// title throws at Encode's first Replace.
Write(this.ToStringHelper.ToStringWithCulture(Encode(Configuration.Title)));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n                    <Style>\r\n                      <FontSize>");
            
            #line 49 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The title font is six points above the configured size. titleHeight was measured with the same
// FontSize + 6, so the text and its box stay in step when the font size changes.
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize + 6));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t  <FontFamily>");
            
            #line 50 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t  <FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t  <Color>#333333</Color" +
                    ">\r\n                    </Style>\r\n                  </TextRun>\r\n                </" +
                    "TextRuns>\r\n                <Style>\r\n                  <TextAlign>Center</TextAlign>" +
                    "\r\n\t\t\t\t  <PaddingLeft>5pt</PaddingLeft>\r\n\t\t\t\t  <PaddingRight>5pt</PaddingRight>\r\n" +
                    "                  <PaddingTop>2pt</PaddingTop>\r\n                  <PaddingBot" +
                    "tom>2pt</PaddingBottom>\r\n                </Style>\r\n              </Paragraph>\r\n" +
                    "            </Paragraphs>\r\n            <Height>");
            
            #line 61 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(titleHeight));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n\t\t\t<Width>");
            
            #line 62 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The title spans the full printable width, and its text is centred within that width by the
// paragraph's TextAlign.
Write(this.ToStringHelper.ToStringWithCulture(AvailablePageWidth));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n            <ZIndex>1</ZIndex>\r\n            <Style>\r\n              <Border" +
                    ">\r\n                <Style>None</Style>\r\n              </Border>\r\n            </Style" +
                    ">\r\n          </Textbox>\r\n\r\n\t\t  <!-- Grid -->\r\n          <Tablix Name=\"Tablix\">\r\n   " +
                    "         <TablixBody>\r\n              <TablixColumns>\r\n");
            
            #line 72 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// One TablixColumn is written per visible column, in list order. Every row below must contain the
// same number of cells in the same order, so each row either loops over the same Columns.Where(c
// => c.ShowInResult) sequence or pads a spanned cell with empty cells.
foreach (ReportColumn column in Columns.Where(c => c.ShowInResult))
{
            
            #line default
            #line hidden
            this.Write("                <TablixColumn>\r\n                  <Width>");
            
            #line 74 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// column.Width is the centimetre value that CalculateColumnWidths computed and possibly rescaled
// to fit the page.
Write(this.ToStringHelper.ToStringWithCulture(column.Width));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n                </TablixColumn>\r\n");
            
            #line 76 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
}
            
            #line default
            #line hidden
            this.Write("              </TablixColumns>\r\n\r\n              <TablixRows>\r\n\t\t\t\t<!-- Filter -->\r\n");
            
            #line 80 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // The filter row is written only when ShowFilter is on and at least one filter passes the
 // predicate. A filter is dropped only when its name is FullTextSearchValue or AdvancedFilterValue
 // and its value is "-". For example, a FullTextSearchValue of "-" alone yields no row, while any
 // other filter, even one with "-", keeps it. The same predicate appears in the loop below and in
 // the row hierarchy, and the copies must stay identical so that rows and hierarchy members match
 // one to one.
 if(FilterValues.Where(f => !(f.Name.Equals("FullTextSearchValue") || f.Name.Equals("AdvancedFilterValue")) || !f.Value.Equals("-")).Count() > 0 && Configuration.ShowFilter) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t<TablixRow>\r\n                  <Height>");
            
            #line 82 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The filter and header rows are 20 percent taller than a data row; for example, a textHeight of
// 0.5 cm becomes 0.6 cm.
Write(this.ToStringHelper.ToStringWithCulture((textHeight) * 1.2m));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n                    <TablixCell>\r\n   " +
                    "                   <CellContents>\r\n                        <Textbox Name=\"Filter\"" +
                    ">\r\n                          <CanGrow>true</CanGrow>\r\n                          <Kee" +
                    "pTogether>true</KeepTogether>\r\n                          <Paragraphs>\r\n            " +
                    "                <Paragraph>\r\n                              <TextRuns>\r\n");
            
            #line 90 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// All filters that pass the predicate become text runs in a single paragraph, so they flow one
// after another inside the one spanning cell.
foreach (FilterValue filterValue in FilterValues.Where(f => !(f.Name.Equals("FullTextSearchValue") || f.Name.Equals("AdvancedFilterValue")) || !f.Value.Equals("-"))) {
            
            #line default
            #line hidden
            
            #line 91 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // AdvancedFilterValue contributes only its value, without the header label and the ": " separator
 // that every other filter gets.
 if(!(filterValue.Name.Equals("AdvancedFilterValue"))) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t<TextRun>\r\n\t\t\t\t\t\t\t\t  <Value>");
            
            #line 93 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Encode(filterValue.Header)));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 95 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 96 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            // At render time the label is drawn in #d6d4d4 when its parameter is Nothing or "-",
            // and in #ffffff otherwise, against the MainColor background set further down. The
            // parameter it reads is the hidden ReportParameter written near the end under the same
            // filter name.
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<Color>=Iif(Parameters!");
            
            #line 97 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            this.Write(".Value = Nothing Or Parameters!");
            
            #line 97 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The parameter name is written twice, once for each side of the Or, and it must match a
// ReportParameter name exactly.
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            this.Write(".Value = \"-\", \"#d6d4d4\", \"#ffffff\")</Color>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t\t\t\t\t   " +
                    " </TextRun>\r\n\r\n\t\t\t\t\t\t\t    <TextRun>\r\n\t\t\t\t\t\t\t     <Value>: </Value>\r\n\t\t" +
                    "\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t    <FontSize>");
            
            #line 104 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 105 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<Color>=Iif(Parameters!");
            
            #line 106 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The ": " separator takes the same conditional color as the label before it, so an empty filter's
// label and separator are greyed together.
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            this.Write(".Value = Nothing Or Parameters!");
            
            #line 106 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            this.Write(".Value = \"-\", \"#d6d4d4\", \"#ffffff\")</Color>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t\t\t" +
                    "\t\t    </TextRun>\r\n");
            
            #line 109 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\r\n\t\t\t\t\t\t\t    <TextRun>\r\n");
            
            #line 112 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Boolean filters are resolved when the template runs, not when the report renders. The value's
 // ToString is embedded as a string literal and compared with "-" and then "True" by nested Iif
 // calls, choosing one of three glyph strings that are shown in the Wingdings font set below.
 if(filterValue.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Iif(\"");
            
            #line 113 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Value.ToString()));
            
            #line default
            #line hidden
            this.Write("\" = \"-\", \"ž\", Iif(\"");
            
            #line 113 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Value.ToString()));
            
            #line default
            #line hidden
            this.Write("\" = \"True\", \"ý\", \"¨\"))</Value>\r\n");
            
            #line 114 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else if(filterValue.Value != null) { 
            
            #line default
            #line hidden
            // Other non-null values are read back at render time from the report parameter with
            // the same name, which holds Encode(Value.ToString()). A null value writes an empty
            // Value element instead.
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Parameters!");
            
            #line 115 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            this.Write(".Value</Value>\r\n");
            
            #line 116 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value></Value>\r\n");
            
            #line 117 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t    <FontSize>");
            
            #line 118 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n");
            
            #line 119 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // The bool branch above writes glyph strings rather than readable text, so this font test must
 // stay in step with the value test.
 if(filterValue.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t    <FontFamily>Wingdings</FontFamily>\r\n");
            
            #line 120 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 121 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n");
            
            #line 122 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            // The value run uses the same conditional color as its label, so a filter with the
            // value Nothing or "-" is greyed as a whole.
            this.Write("\t\t\t\t\t\t\t\t    <Color>=Iif(Parameters!");
            
            #line 123 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            this.Write(".Value = Nothing Or Parameters!");
            
            #line 123 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            // A run of five spaces follows every filter, including the last one, to separate one
            // filter from the next in the shared paragraph.
            this.Write(".Value = \"-\", \"#d6d4d4\", \"#ffffff\")</Color>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t\t\t" +
                    "\t\t    </TextRun>\r\n\r\n\t\t\t\t\t\t\t    <TextRun>\r\n\t\t\t\t\t\t\t      <Value>     </Value>" +
                    "\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t    <FontSize>");
            
            #line 128 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 129 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t\t\t\t\t    </TextRun>\r\n");
            
            #line 131 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
} 
            
            #line default
            #line hidden
            this.Write("\r\n                              </TextRuns>\r\n                              <Style>\r" +
                    "\n                              </Style>\r\n                            </Paragra" +
                    "ph>\r\n                          </Paragraphs>\r\n                          <Style>\r\n   " +
                    "                         <Border>\r\n\t\t\t\t\t\t\t  <Style>None</Style>\r\n\t\t\t\t\t\t    " +
                    "</Border>\r\n\t\t\t\t\t\t    <BackgroundColor>");
            
            #line 141 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The filter cell's background is MainColor, the same color used for the header's bottom rule and
// the total row's top rule.
Write(this.ToStringHelper.ToStringWithCulture(Configuration.MainColor));
            
            #line default
            #line hidden
            this.Write("</BackgroundColor>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n " +
                    "                           <PaddingRight>5pt</PaddingRight>\r\n                     " +
                    "       <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBotto" +
                    "m>2pt</PaddingBottom>\r\n\t\t\t\t\t\t\t<VerticalAlign>Middle</VerticalAlign>\r\n              " +
                    "            </Style>\r\n                        </Textbox>\r\n\t\t\t\t\t\t<ColSpan>");
            
            #line 147 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The single filter cell spans every visible column. For example, with 4 visible columns ColSpan
// is 4, and the loop below adds 3 empty TablixCell elements, because an RDL row still needs one
// cell entry per column even when a cell spans them.
var visibileColumns = Columns.Where(c => c.ShowInResult).Count();
            
            #line default
            #line hidden
            
            #line 147 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(visibileColumns.ToString()));
            
            #line default
            #line hidden
            this.Write("</ColSpan>\r\n                      </CellContents>\r\n                    </TablixCell" +
                    ">\r\n\r\n");
            
            #line 151 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Skip(1) leaves out the column already covered by the spanning cell, so the placeholders number
// one fewer than the visible columns.
foreach (ReportColumn column in Columns.Where(c => c.ShowInResult).Skip(1)) {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t<TablixCell />\r\n");
            
            #line 153 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n");
            
            #line 155 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\r\n\t\t\t    <!-- Header -->\r\n                <TablixRow>\r\n                  <" +
                    "Height>");
            
            #line 159 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The header row uses the same 1.2 × textHeight as the filter row, which leaves room for the bold
// text and its 2 pt bottom rule.
Write(this.ToStringHelper.ToStringWithCulture((textHeight) * 1.2m));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n");
            
            #line 161 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Header textboxes are prefixed with Header so their names don't clash with the Content and Sum
// textboxes of the same column, since textbox names must be unique within a report.
foreach (ReportColumn column in Columns.Where(c => c.ShowInResult)) {
            
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n        " +
                    "                <Textbox Name=\"Header");
            
            #line 163 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>true</CanGrow>\r\n                        " +
                    "  <KeepTogether>true</KeepTogether>\r\n                          <Paragraphs>\r\n     " +
                    "                       <Paragraph>\r\n                              <TextRuns>\r" +
                    "\n                                <TextRun>\r\n                                  <Va" +
                    "lue>");
            
            #line 173 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The visible caption is the encoded column Header, while column.Name is used only in the textbox
// name.
Write(this.ToStringHelper.ToStringWithCulture(Encode(column.Header)));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n                                  <Style>\r\n\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 175 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 176 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Color>#333" +
                    "333</Color>\r\n                                  </Style>\r\n                        " +
                    "        </TextRun>\r\n                              </TextRuns>\r\n                  " +
                    "            <Style>\r\n");
            
            #line 181 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Headers of bool columns are centred and headers of decimal or DateTime columns are
 // right-aligned; headers of other types keep the default alignment.
 if(column.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("                                <TextAlign>Center</TextAlign>\r\n");
            
            #line 182 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else if(column.DataType == typeof(decimal) || column.DataType == typeof(DateTime)) { 
            
            #line default
            #line hidden
            this.Write("                                <TextAlign>Right</TextAlign>\r\n");
            
            #line 183 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                              </Style>\r\n                            </Paragraph>\r" +
                    "\n                          </Paragraphs>\r\n                          <Style>\r\n       " +
                    "                     <BottomBorder>\r\n                              <Color>");
            
            #line 188 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The header's 2 pt bottom rule uses MainColor, tying it visually to the filter row above.
Write(this.ToStringHelper.ToStringWithCulture(Configuration.MainColor));
            
            #line default
            #line hidden
            this.Write("</Color>\r\n                              <Style>Solid</Style>\r\n\t\t\t\t\t\t\t  <Width>2" +
                    "pt</Width>\r\n                            </BottomBorder>\r\n                    " +
                    "        <PaddingLeft>5pt</PaddingLeft>\r\n                            <PaddingRigh" +
                    "t>5pt</PaddingRight>\r\n                            <PaddingTop>2pt</PaddingTop>\r\n     " +
                    "                       <PaddingBottom>2pt</PaddingBottom>\r\n\t\t\t\t\t\t\t<VerticalAlign>Mi" +
                    "ddle</VerticalAlign>\r\n                          </Style>\r\n                        " +
                    "</Textbox>\r\n                      </CellContents>\r\n                    </TablixCell" +
                    ">\r\n");
            
            #line 196 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n\r\n\t\t\t\t<!-- Gro" +
                    "up Headers -->\r\n");
            
            #line 200 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"

    // aggregateSpan is the number of visible columns that the group label covers in each group
    // row, which is the count of visible columns before the first visible column that has an
    // AggregateFunction. For example, with visible columns A, B, C(Sum), D the span is 2. With no
    // aggregated visible column, the label spans every visible column.
    int aggregateSpan = Columns.Where(c => c.ShowInResult).Count();
    ReportColumn aggregateColumn = Columns.Where(c => c.ShowInResult).FirstOrDefault(c => !string.IsNullOrEmpty(c.AggregateFunction));

    if (aggregateColumn != null) {
        // IndexOf runs on a list of the same filtered sequence, so the index counts visible
        // columns only; for example, a hidden column between A and C does not change the span.
        aggregateSpan = Columns.Where(c => c.ShowInResult).ToList().IndexOf( aggregateColumn );

        // When the first aggregated column is also the first visible column, the index is 0. The
        // span is then forced to 1, so that column's cell holds the group label, and the Skip
        // below starts at index 1.
        if (aggregateSpan == 0)
        {
            aggregateSpan = 1;
        }
    }

            
            #line default
            #line hidden
            this.Write("\r\n");
            
            #line 213 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // One header row is written per visible group, outermost first. The row hierarchy opens one
 // nested member per group in this same order, so the nth group row belongs to the nth group.
 foreach (ReportGroup group in Groups.Where(c => c.ShowInResult)) { 
            
            #line default
            #line hidden
            this.Write("                <TablixRow>\r\n                  <Height>");
            
            #line 215 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Group rows use the plain textHeight, without the 1.2 factor applied to the filter and header
// rows.
Write(this.ToStringHelper.ToStringWithCulture(textHeight));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n                    <TablixCell>\r\n  " +
                    "                    <CellContents>\r\n                        <Textbox Name=\"");
            
            #line 218 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The textbox is named exactly group.Name because the Visibility ToggleItem in the row hierarchy
// refers to it by that name; renaming one side breaks the toggle.
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 219 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// CanGrow is false only in Truncate mode, and the value is lowercased because bool.ToString gives
// "True" or "False" while the XML expects lowercase. In Truncate mode long text is clipped to the
// row height instead of growing the row.
Write(this.ToStringHelper.ToStringWithCulture((!(Configuration.WrapMode == WrapMode.Truncate)).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n       " +
                    "                   <Paragraphs>\r\n                            <Paragraph>\r\n   " +
                    "                           <TextRuns>\r\n");
            
            #line 223 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // The "Header: " prefix appears only when the group has a Header; otherwise the cell shows just
 // the value.
 if(!string.IsNullOrEmpty(group.Header)) { 
            
            #line default
            #line hidden
            this.Write("                                <TextRun>\r\n\t\t\t\t\t\t\t\t  <Value>");
            
            #line 225 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Encode(group.Header)));
            
            #line default
            #line hidden
            this.Write(": </Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 227 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 228 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Color>#3" +
                    "33333</Color>\r\n\t\t\t\t\t\t\t\t\t<Format>=Fields!");
            
            #line 230 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Both runs take their format from a <group name>_Format field, so the supplied rows are expected
// to carry that field next to the group value.
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value</Format>\r\n                                  </Style>\r\n             " +
                    "                   </TextRun>\r\n");
            
            #line 233 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                                <TextRun>\r\n");
            
            #line 235 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // At render time, a field that is blank after Trim picks the first glyph string; otherwise the
 // field's truth value picks between the other two. The Wingdings font chosen below must accompany
 // these strings.
 if(group.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Iif(Trim(Fields!");
            
            #line 236 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value) = \"\", \"ž\", Iif(Fields!");
            
            #line 236 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value, \"ý\", \"¨\"))</Value>\r\n");
            
            #line 237 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else { 
            
            #line default
            #line hidden
            this.Write("                                  <Value>=Fields!");
            
            #line 238 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value</Value>\r\n");
            
            #line 239 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Style>\r\n");
            
            #line 241 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 if(group.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>Wingdings</FontFamily>\r\n");
            
            #line 242 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 243 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n");
            
            #line 244 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 245 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Color>#3" +
                    "33333</Color>\r\n\t\t\t\t\t\t\t\t\t<Format>=Fields!");
            
            #line 247 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value</Format>\r\n                                  </Style>\r\n             " +
                    "                   </TextRun>\r\n                              </TextRuns>\r\n" +
                    "\t\t\t\t\t\t\t  <LeftIndent>");
            
            #line 250 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Nested groups are indented 20 pt per level; for example, Level 2 gives 40pt, and Level 0 gives
// no indent.
Write(this.ToStringHelper.ToStringWithCulture((group.Level * 20).ToString()));
            
            #line default
            #line hidden
            this.Write("pt</LeftIndent>\r\n                              <Style>\r\n\t\t\t\t\t\t\t    <TextAlign>L" +
                    "eft</TextAlign>\r\n                              </Style>\r\n                     " +
                    "       </Paragraph>\r\n                          </Paragraphs>\r\n                " +
                    "          <Style>\r\n\t\t\t\t\t\t    <BottomBorder>\r\n                              <Col" +
                    "or>#ffffff</Color>\r\n                              <Style>Solid</Style>\r\n" +
                    "\t\t\t\t\t\t\t  <Width>1pt</Width>\r\n                            </BottomBorder>\r\n" +
                    "\t\t\t\t\t\t\t<BackgroundColor>#d6d4d4</BackgroundColor>\r\n\t\t\t\t\t\t\t<VerticalAlign>");
            
            #line 262 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Text sits vertically in the middle when it can wrap and at the top in Truncate mode, where the
// row keeps its fixed height.
Write(this.ToStringHelper.ToStringWithCulture(Configuration.WrapMode != WrapMode.Truncate ? "Middle" : "Top"));
            
            #line default
            #line hidden
            this.Write("</VerticalAlign>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n    " +
                    "                        <PaddingRight>5pt</PaddingRight>\r\n                        " +
                    "    <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBottom>2pt<" +
                    "/PaddingBottom>\r\n                          </Style>\r\n                        </Te" +
                    "xtbox>\r\n\t\t\t\t\t\t<ColSpan>");
            
            #line 267 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The label cell spans aggregateSpan columns, and the loop below adds aggregateSpan − 1 empty
// placeholder cells; for example, a span of 2 adds one placeholder.
Write(this.ToStringHelper.ToStringWithCulture(aggregateSpan.ToString()));
            
            #line default
            #line hidden
            this.Write("</ColSpan>\r\n                      </CellContents>\r\n                    </TablixCe" +
                    "ll>\r\n\r\n");
            
            #line 271 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
for(int i = 1; i < aggregateSpan; i++) {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t<TablixCell />\r\n");
            
            #line 273 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\r\n");
            
            #line 275 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Cells for the remaining visible columns start right after the span. Each one shows its column's
// aggregate over the group's rows, or stays empty when the column has no AggregateFunction.
foreach (ReportColumn column in Columns.Where(c => c.ShowInResult).Skip(aggregateSpan)) {
            
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n        " +
                    "                <Textbox Name=\"");
            
            #line 277 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("Sum");
            
            #line 277 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The name joins the group name, "Sum" and the column name, which keeps it unique across groups
// and distinct from the total row's Sum<column> textboxes.
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 278 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture((!(Configuration.WrapMode == WrapMode.Truncate)).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n       " +
                    "                   <Paragraphs>\r\n                            <Paragraph>\r\n   " +
                    "                           <TextRuns>\r\n                                <TextRun" +
                    ">\r\n                                  <Value>");
            
            #line 282 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// AggregateFunction is inserted verbatim as a function name. For example, Sum on a column named
// Amount yields =Sum(Fields!Amount.Value); an empty function leaves an empty Value element.
Write(this.ToStringHelper.ToStringWithCulture(string.IsNullOrEmpty(column.AggregateFunction) ? string.Empty : "=" + column.AggregateFunction + "(Fields!" + column.Name + ".Value)"));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 284 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 285 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Color>#3" +
                    "33333</Color>\r\n");
            
            #line 287 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 if(!string.IsNullOrEmpty(column.AggregateFunction)) { 
            
            #line default
            #line hidden
            // First takes the format string from the first row in the group's scope, so every row
            // of a column is assumed to share one format.
            this.Write("\t\t\t\t\t\t\t\t\t<Format>=First(Fields!");
            
            #line 288 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value)</Format>\r\n");
            
            #line 289 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  </Style>\r\n                                </TextRun>\r\n          " +
                    "                    </TextRuns>\r\n                              <Style />\r\n    " +
                    "                        </Paragraph>\r\n                          </Paragraphs>\r" +
                    "\n                          <Style>\r\n\t\t\t\t\t\t    <BottomBorder>\r\n                   " +
                    "           <Color>#ffffff</Color>\r\n                              <Style>Solid</St" +
                    "yle>\r\n\t\t\t\t\t\t\t  <Width>1pt</Width>\r\n                            </BottomBorder>\r\n   " +
                    "                         <BackgroundColor>#d6d4d4</BackgroundColor>\r\n               " +
                    "             <VerticalAlign>Middle</VerticalAlign>\r\n                            <Pad" +
                    "dingLeft>5pt</PaddingLeft>\r\n                            <PaddingRight>5pt</PaddingR" +
                    "ight>\r\n                            <PaddingTop>2pt</PaddingTop>\r\n               " +
                    "             <PaddingBottom>2pt</PaddingBottom>\r\n                          </Styl" +
                    "e>\r\n                        </Textbox>\r\n                      </CellContents>\r\n " +
                    "                   </TablixCell>\r\n");
            
            #line 305 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n");
            
            #line 307 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\r\n\t\t\t\t<!-- Details -->\r\n                <TablixRow>\r\n                  <Height" +
                    ">");
            
            #line 310 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The detail row is the only row repeated once per data record, in the Details group declared in
// the hierarchy.
Write(this.ToStringHelper.ToStringWithCulture(textHeight));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n");
            
            #line 312 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
foreach (ReportColumn column in Columns.Where(c => c.ShowInResult)) {
            
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n        " +
                    "                <Textbox Name=\"Content");
            
            #line 314 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The Content prefix separates these textbox names from the Header and Sum textboxes of the same
// column.
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 315 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture((!(Configuration.WrapMode == WrapMode.Truncate)).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n       " +
                    "                   <Paragraphs>\r\n                            <Paragraph>\r\n   " +
                    "                           <TextRuns>\r\n                                <TextRun" +
                    ">\r\n");
            
            #line 319 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // A true <column>_Hidden field blanks the cell first. Otherwise the same three-way glyph choice
 // as in the group rows applies: blank after Trim, true, or false.
 if(column.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Iif(Fields!");
            
            #line 320 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Hidden.Value, \"\", Iif(Trim(Fields!");
            
            #line 320 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write(".Value) = \"\", \"ž\", Iif(Fields!");
            
            #line 320 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write(".Value, \"ý\", \"¨\")))</Value>\r\n");
            
            #line 321 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else { 
            
            #line default
            #line hidden
            // For other types the <column>_Hidden field decides per row whether the value is
            // shown, so every visible column's data is expected to come with a matching _Hidden
            // field.
            this.Write("                                  <Value>=Iif(Fields!");
            
            #line 322 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Hidden.Value, \"\", Fields!");
            
            #line 322 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write(".Value)</Value>\r\n");
            
            #line 323 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Style>\r\n");
            
            #line 325 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 if(column.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>Wingdings</FontFamily>\r\n");
            
            #line 326 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 327 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n");
            
            #line 328 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 329 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<Color>#000000</Color>\r\n\t\t\t\t\t\t\t\t\t<Format>=Fields!");
            
            #line 331 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The format string is read per row from <column>_Format, so different rows of the same column may
// format differently.
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value</Format>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n                                " +
                    "</TextRun>\r\n                              </TextRuns>\r\n                          " +
                    "    <Style>\r\n");
            
            #line 336 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Only bool cells are centred here; other types are not aligned explicitly, unlike the
 // right-aligned decimal and DateTime headers.
 if(column.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("                                <TextAlign>Center</TextAlign>\r\n");
            
            #line 337 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                              </Style>\r\n                            </Paragraph>" +
                    "\r\n                          </Paragraphs>\r\n                          <Style>\r\n    " +
                    "                        <BottomBorder>\r\n                              <Color>#d6" +
                    "d4d4</Color>\r\n                              <Style>Solid</Style>\r\n" +
                    "\t\t\t\t\t\t\t  <Width>1pt</Width>\r\n                            </BottomBorder>\r\n              " +
                    "              <VerticalAlign>");
            
            #line 345 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// As in the group rows, wrapping text is centred vertically and truncated text sits at the top.
Write(this.ToStringHelper.ToStringWithCulture(Configuration.WrapMode != WrapMode.Truncate ? "Middle" : "Top"));
            
            #line default
            #line hidden
            this.Write("</VerticalAlign>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n     " +
                    "                       <PaddingRight>5pt</PaddingRight>\r\n                           " +
                    " <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBottom>2pt</Pad" +
                    "dingBottom>\r\n                          </Style>\r\n                        </Te" +
                    "xtbox>\r\n                      </CellContents>\r\n                    </TablixCell" +
                    ">\r\n");
            
            #line 351 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n\r\n\t\t\t\t<!-- Foo" +
                    "ter -->\r\n");
            
            #line 355 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // The total row exists when any column, visible or not, has an AggregateFunction. The hierarchy
 // adds its member under the identical condition, keeping rows and members aligned. If only hidden
 // columns aggregate, the row is still written, with every cell empty.
 if(Columns.Count(c => !string.IsNullOrEmpty(c.AggregateFunction)) > 0) { 
            
            #line default
            #line hidden
            this.Write("                <TablixRow>\r\n                  <Height>");
            
            #line 357 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(textHeight));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n");
            
            #line 359 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
foreach (ReportColumn column in Columns.Where(c => c.ShowInResult)) {
            
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n        " +
                    "                <Textbox Name=\"Sum");
            
            #line 361 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The Sum prefix keeps these names distinct from the group rows' <group>Sum<column> textboxes.
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 362 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture((!(Configuration.WrapMode == WrapMode.Truncate)).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n       " +
                    "                   <Paragraphs>\r\n                            <Paragraph>\r\n   " +
                    "                           <TextRuns>\r\n                                <TextRun" +
                    ">\r\n                                  <Value>");
            
            #line 366 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// Outside any group, the same expression aggregates over all rows of the data set, which gives the
// grand total of the column.
Write(this.ToStringHelper.ToStringWithCulture(string.IsNullOrEmpty(column.AggregateFunction) ? string.Empty : "=" + column.AggregateFunction + "(Fields!" + column.Name + ".Value)"));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 368 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 369 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Color>#3" +
                    "33333</Color>\r\n");
            
            #line 371 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 if(!string.IsNullOrEmpty(column.AggregateFunction)) { 
            
            #line default
            #line hidden
            // First supplies the format string from the data set's first row, because the total
            // cell has no single row of its own.
            this.Write("\t\t\t\t\t\t\t\t\t<Format>=First(Fields!");
            
            #line 372 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value)</Format>\r\n");
            
            #line 373 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  </Style>\r\n                                </TextRun>\r\n          " +
                    "                    </TextRuns>\r\n                              <Style />\r\n    " +
                    "                        </Paragraph>\r\n                          </Paragraphs>\r" +
                    "\n                          <Style>\r\n\t\t\t\t\t\t    <TopBorder>\r\n                   " +
                    "           <Color>");
            
            #line 379 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// A 2 pt MainColor top rule separates the totals from the last detail row.
Write(this.ToStringHelper.ToStringWithCulture(Configuration.MainColor));
            
            #line default
            #line hidden
            this.Write("</Color>\r\n                              <Style>Solid</Style>\r\n\t\t\t\t\t\t\t  <Width>2" +
                    "pt</Width>\r\n                            </TopBorder>\r\n                         " +
                    "   <VerticalAlign>");
            
            #line 382 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.WrapMode != WrapMode.Truncate ? "Middle" : "Top"));
            
            #line default
            #line hidden
            this.Write("</VerticalAlign>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n    " +
                    "                        <PaddingRight>5pt</PaddingRight>\r\n                        " +
                    "    <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBottom>2pt<" +
                    "/PaddingBottom>\r\n                          </Style>\r\n                        </" +
                    "Textbox>\r\n                      </CellContents>\r\n                    </TablixC" +
                    "ell>\r\n");
            
            #line 388 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n");
            
            #line 390 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("              </TablixRows>\r\n            </TablixBody>\r\n\r\n            <TablixColumn" +
                    "Hierarchy>\r\n              <TablixMembers>\r\n");
            
            #line 396 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// One column member is written per visible column, which must equal the number of TablixColumn
// elements and the number of cells in each row.
foreach (ReportColumn column in Columns.Where(c => c.ShowInResult)) {
            
            #line default
            #line hidden
            this.Write("                <TablixMember>\r\n\t\t\t\t  <KeepTogether>true</KeepTogether>\r\n\t\t\t\t" +
                    "</TablixMember>\r\n");
            
            #line 399 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
}
            
            #line default
            #line hidden
            this.Write("              </TablixMembers>\r\n            </TablixColumnHierarchy>\r\n\r\n         " +
                    "   <TablixRowHierarchy>\r\n              <TablixMembers>\r\n");
            
            #line 404 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // This is the same predicate and ShowFilter test as the filter row, so a member exists exactly
 // when that row was written.
 if(FilterValues.Where(f => !(f.Name.Equals("FullTextSearchValue") || f.Name.Equals("AdvancedFilterValue")) || !f.Value.Equals("-")).Count() > 0 && Configuration.ShowFilter) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t    <TablixMember>\r\n                  <KeepWithGroup>After</KeepWithGroup>" +
                    "\r\n                  <RepeatOnNewPage>true</RepeatOnNewPage>\r\n                 " +
                    " <KeepTogether>true</KeepTogether>\r\n                </TablixMember>\r\n");
            
            #line 408 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            // The header member uses KeepWithGroup After and RepeatOnNewPage, so the header stays
            // with the data that follows and is repeated on each new page. The member opened after
            // it holds the outermost group, or the Details group directly when no group is
            // visible.
            this.Write("\t\t\t    <TablixMember>\r\n                  <KeepWithGroup>After</KeepWithGroup>" +
                    "\r\n                  <RepeatOnNewPage>true</RepeatOnNewPage>\r\n                 " +
                    " <KeepTogether>true</KeepTogether>\r\n                </TablixMember>\r\n\t\t\t\t<TablixMem" +
                    "ber>\r\n\r\n");
            
            #line 414 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Each visible group opens a member grouped and sorted on its field. Its child list holds a
 // static member for the group's header row and then opens the next nested member, and these
 // elements stay open until the reverse loop below. With groups G1 and G2, the nesting is G1 → (G1
 // row, G2 → (G2 row, Details)).
 foreach (ReportGroup group in Groups.Where(c => c.ShowInResult)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t  <Group Name=\"");
            
            #line 415 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n\t\t\t\t    <GroupExpressions>\r\n\t\t\t\t      <GroupExpression>=Fields!");
            
            #line 417 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value</GroupExpression>\r\n\t\t\t\t\t</GroupExpressions>\r\n\t\t\t\t  </Group>\r\n\t\t\t\t " +
                    " <SortExpressions>\r\n\t\t\t\t\t<SortExpression>\r\n\t\t\t\t\t  <Value>=Fields!");
            
            #line 422 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value</Value>\r\n");
            
            #line 423 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Without a direction, the SortExpression has no Direction element and the report's default
 // direction applies.
 if(group.SortDirection != null) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t  <Direction>");
            
            #line 424 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The enum name is written verbatim as the RDL Direction value.
Write(this.ToStringHelper.ToStringWithCulture(group.SortDirection.ToString()));
            
            #line default
            #line hidden
            this.Write("</Direction>\r\n");
            
            #line 425 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t</SortExpression>\r\n\t\t\t\t  </SortExpressions>\r\n\t\t\t\t  <TablixMembers>\r\n\t" +
                    "\t\t\t\t<TablixMember>\r\n                      <KeepWithGroup>After</KeepWithGrou" +
                    "p>\r\n\t\t\t\t\t  <RepeatOnNewPage>true</RepeatOnNewPage>\r\n\t\t\t\t\t  <KeepTogether>true</Ke" +
                    "epTogether>\r\n                    </TablixMember>\r\n                    <TablixMembe" +
                    "r>\r\n");
            
            #line 433 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            // Details is the innermost group, one instance per data row, and it pairs with the
            // detail row written earlier.
            this.Write("\r\n\t\t\t\t\t<Group Name=\"Details\" />\r\n\r\n");
            
            #line 436 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Members are closed innermost first, which is why the groups are reversed. Each close adds a
 // Visibility whose ToggleItem is that group's header textbox, letting the label toggle the member
 // that holds the group's nested content. Both loops use the same ShowInResult filter, so every
 // opened member is closed exactly once.
 foreach (ReportGroup group in Groups.Where(c => c.ShowInResult).Reverse()) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t  <Visibility>\r\n\t\t\t\t\t    <ToggleItem>");
            
            #line 438 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("</ToggleItem>\r\n\t\t\t\t\t  </Visibility>\r\n\t\t\t\t\t</TablixMember>\r\n\t\t\t\t  </TablixMembe" +
                    "rs>\r\n");
            
            #line 441 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t</TablixMember>\r\n\r\n");
            
            #line 444 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // The total member uses KeepWithGroup Before, which keeps it with the preceding data; its
 // condition must match the total row's condition.
 if(Columns.Count(c => !string.IsNullOrEmpty(c.AggregateFunction)) > 0) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t<TablixMember>\r\n                   <KeepWithGroup>Before</KeepWithGroup>\r\n\t\t\t\t  " +
                    " <KeepTogether>true</KeepTogether>\r\n                </TablixMember>\r\n");
            
            #line 448 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t  </TablixMembers>\r\n            </TablixRowHierarchy>\r\n\r\n            <Dat" +
                    "aSetName>ReportDataSet</DataSetName>\t\r\n\r\n");
            
            #line 454 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // The Tablix-level sort orders rows by Sort0 in the requested direction. The Sort0 field exists
 // only under this same condition.
 if(SortDirection != null) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t<SortExpressions>\r\n\t\t\t  <SortExpression>\r\n\t\t\t\t<Value>=Fields!Sort0.Value</Val" +
                    "ue>\r\n\t\t\t\t<Direction>");
            
            #line 457 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(SortDirection.ToString()));
            
            #line default
            #line hidden
            this.Write("</Direction>\r\n\t\t\t  </SortExpression>\r\n\t\t\t</SortExpressions>\r\n");
            
            #line 459 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\r\n            <Top>");
            
            #line 461 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The grid starts one and a half title heights down, leaving a gap below the title; for example, a
// title height of 0.8 cm puts the grid at 1.2 cm.
Write(this.ToStringHelper.ToStringWithCulture(titleHeight * 1.5m));
            
            #line default
            #line hidden
            this.Write("cm</Top>\r\n            <Height>1cm</Height>\r\n            <Width>1cm</Width>\r\n  " +
                    "          <Style>\r\n              <Border>\r\n                <Style>None</Style" +
                    ">\r\n              </Border>\r\n            </Style>\r\n          </Tablix>\r\n     " +
                    "   </ReportItems>\r\n        <Height>3.5cm</Height>\r\n        <Style />\r\n      </" +
                    "Body>\r\n      <Width>");
            
            #line 470 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The section width equals AvailablePageWidth, so the body plus the left and right margins adds up
// to the page width used when choosing the orientation.
Write(this.ToStringHelper.ToStringWithCulture(AvailablePageWidth));
            
            #line default
            #line hidden
            // The footer appears on the first and last pages too. Its date shows the report's
            // execution time in the "g" format, formatted according to the report Language written
            // at the end.
            this.Write("cm</Width>\r\n      <Page>\r\n\t\t<PageFooter>\r\n\t\t  <Height>1.5cm</Height>\r\n\t\t  <PrintO" +
                    "nFirstPage>true</PrintOnFirstPage>\r\n\t\t  <PrintOnLastPage>true</PrintOnLastPage>" +
                    "\r\n\t\t  <ReportItems>\r\n\t\t    <Textbox Name=\"PrintDate\">\r\n\t\t\t  <KeepTogether>true</Keep" +
                    "Together>\r\n\t\t\t  <Paragraphs>\r\n\t\t\t\t<Paragraph>\r\n\t\t\t\t  <TextRuns>\r\n\t\t\t\t\t<TextRu" +
                    "n>\r\n\t\t\t\t\t  <Value>=Format(Globals!ExecutionTime, \"g\")</Value>\r\n\t\t\t\t\t  <Style>" +
                    "\r\n\t\t\t\t\t\t<FontFamily>");
            
            #line 485 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t<FontSize>");
            
            #line 486 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize - 2));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t  </Style>\r\n\t\t\t\t\t</TextRun>\r\n\t\t\t\t  </TextRuns>\r\n\t\t\t" +
                    "\t  <Style>\r\n\t\t\t\t\t<TextAlign>Left</TextAlign>\r\n\t\t\t\t  </Style>\r\n\t\t\t\t</Paragr" +
                    "aph>\r\n\t\t\t  </Paragraphs>\r\n\t\t\t  <Height>1.5cm</Height>\r\n\t\t\t  <Width>");
            
            #line 493 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The footer splits the printable width in half: the date box fills the left half, and the page
// number box starts at AvailablePageWidth / 2. For example, 19 cm gives two 9.5 cm boxes.
Write(this.ToStringHelper.ToStringWithCulture(AvailablePageWidth / 2));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n\t\t\t  <Style>\r\n\t\t\t\t<Border>\r\n\t\t\t      <Style>None</Style>\r\n\t\t\t" +
                    "    </Border>\r\n\t\t\t\t<VerticalAlign>Top</VerticalAlign>\r\n\t\t\t\t<PaddingLeft>5pt</Padd" +
                    "ingLeft>\r\n                <PaddingRight>5pt</PaddingRight>\r\n\t\t\t  </Style>\r\n\t\t\t</Tex" +
                    "tbox>\r\n\t\t\t<Textbox Name=\"PageNumber\">\r\n\t\t\t  <KeepTogether>true</KeepTogether>\r\n\t\t\t" +
                    "  <Paragraphs>\r\n\t\t\t\t<Paragraph>\r\n\t\t\t\t  <TextRuns>\r\n\t\t\t\t\t<TextRun>\r\n\t\t\t\t\t  <V" +
                    "alue>=Globals!OverallPageNumber &amp; \" / \" &amp; Globals!OverallTotalPages</Value>" +
                    "\r\n\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t<FontFamily>");
            
            #line 508 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t<FontSize>");
            
            #line 509 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize - 2));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t  </Style>\r\n\t\t\t\t\t</TextRun>\r\n\t\t\t\t  </TextRuns>\r\n\t\t\t" +
                    "\t  <Style>\r\n\t\t\t\t\t<TextAlign>Right</TextAlign>\r\n\t\t\t\t  </Style>\r\n\t\t\t\t</Paragr" +
                    "aph>\r\n\t\t\t  </Paragraphs>\r\n\t\t\t  <Left>");
            
            #line 516 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(AvailablePageWidth / 2));
            
            #line default
            #line hidden
            this.Write("cm</Left>\r\n\t\t\t  <Height>1.5cm</Height>\r\n\t\t\t  <Width>");
            
            #line 518 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(AvailablePageWidth / 2));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n\t\t\t  <Style>\r\n\t\t\t\t<Border>\r\n\t\t\t      <Style>None</Style>\r\n\t\t\t" +
                    "    </Border>\r\n\t\t\t\t<VerticalAlign>Top</VerticalAlign>\r\n\t\t\t\t<PaddingLeft>5pt</Padd" +
                    "ingLeft>\r\n                <PaddingRight>5pt</PaddingRight>\r\n\t\t\t  </Style>\r\n\t\t\t</Tex" +
                    "tbox>\r\n\t\t  </ReportItems>\r\n\t\t  <Style>\r\n\t\t\t<Border>\r\n\t\t\t  <Style>None</Style>" +
                    "\r\n\t\t\t</Border>\r\n\t\t  </Style>\r\n\t\t</PageFooter>\r\n");
            
            #line 527 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Landscape swaps the configured sizes, so PageWidth becomes the height and PageHeight the width.
 // This matches AvailablePageWidth, which CalculateColumnWidths derives from PageHeight in
 // landscape.
 if(Landscape) { 
            
            #line default
            #line hidden
            this.Write("        <PageHeight>");
            
            #line 528 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageWidth));
            
            #line default
            #line hidden
            this.Write("cm</PageHeight>\r\n        <PageWidth>");
            
            #line 529 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageHeight));
            
            #line default
            #line hidden
            this.Write("cm</PageWidth>\r\n");
            
            #line 530 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } else { 
            
            #line default
            #line hidden
            this.Write("        <PageHeight>");
            
            #line 531 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageHeight));
            
            #line default
            #line hidden
            this.Write("cm</PageHeight>\r\n        <PageWidth>");
            
            #line 532 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageWidth));
            
            #line default
            #line hidden
            this.Write("cm</PageWidth>\r\n");
            
            #line 533 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("        <LeftMargin>");
            
            #line 534 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The margins are the constructor defaults in centimetres; CalculateColumnWidths subtracts the
// left and right ones when computing AvailablePageWidth.
Write(this.ToStringHelper.ToStringWithCulture(LeftMargin));
            
            #line default
            #line hidden
            this.Write("cm</LeftMargin>\r\n        <RightMargin>");
            
            #line 535 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(RightMargin));
            
            #line default
            #line hidden
            this.Write("cm</RightMargin>\r\n        <TopMargin>");
            
            #line 536 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(TopMargin));
            
            #line default
            #line hidden
            this.Write("cm</TopMargin>\r\n        <BottomMargin>");
            
            #line 537 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(BottomMargin));
            
            #line default
            #line hidden
            this.Write("cm</BottomMargin>\r\n        <ColumnSpacing>0.13cm</ColumnSpacing>\r\n\t\t<Style />\r" +
                    "\n      </Page>\r\n    </ReportSection>\r\n  </ReportSections>\r\n");
            
            #line 542 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 // Every filter becomes a hidden String parameter, including filters left out of the filter row,
 // because the color and value expressions above look parameters up by name. With no filters, no
 // ReportParameters element is written at all.
 if(FilterValues.Count() > 0) { 
            
            #line default
            #line hidden
            this.Write("  <ReportParameters>\r\n");
            
            #line 544 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 foreach (FilterValue filterValue in FilterValues) { 
            
            #line default
            #line hidden
            this.Write("    <ReportParameter Name=\"");
            
            #line 545 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(filterValue.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n      <DataType>String</DataType>\r\n      <DefaultValue>\r\n        <Values>\r" +
                    "\n          <Value>");
            
            #line 548 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The default value is the encoded ToString of the filter value, which the render-time expressions
// compare with "-".
Write(this.ToStringHelper.ToStringWithCulture(Encode(filterValue.Value == null ? string.Empty : filterValue.Value.ToString())));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n        </Values>\r\n      </DefaultValue>\r\n      <Prompt>");
            
            #line 550 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
Write(this.ToStringHelper.ToStringWithCulture(Encode(filterValue.Header)));
            
            #line default
            #line hidden
            this.Write("</Prompt>\r\n      <Hidden>true</Hidden>\r\n    </ReportParameter>\r\n");
            
            #line 552 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("  </ReportParameters>\r\n");
            
            #line 554 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("  <Language>");
            
            #line 555 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"
// The report language is the current thread's UI culture name, so Culture-dependent formatting in
// the report, such as the footer date, follows the calling thread.
Write(this.ToStringHelper.ToStringWithCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name));
            
            #line default
            #line hidden
            this.Write("</Language>\r\n  <ConsumeContainerWhitespace>true</ConsumeContainerWhitespace>\r\n<" +
                    "/Report>");
            // The whole buffer is returned, so a second call without Clear returns both outputs
            // concatenated.
            return this.GenerationEnvironment.ToString();
        }
        
        #line 558 "DaldaVia.Windows.Controls\Reporting\ReportTemplate.tt"

        /// <summary>
        /// One 1×1 bitmap and its Graphics are created once for the type and shared by all
        /// instances, only for measuring text. GraphicLock serialises MeasureString calls, because
        /// a GDI+ Graphics object is not meant to be used from several threads at once.
        /// </summary>
        public static Bitmap Bitmap { get; private set; }
        public static Graphics Graphic { get; private set; }
        public static object GraphicLock { get; private set; }

        static ReportTemplate()
        {
            Bitmap = new Bitmap(1, 1);
            Graphic = Graphics.FromImage(Bitmap);
            GraphicLock = new object();
        }

        /// <summary>
        /// All margins are in centimetres and have private setters, so only the constructor sets
        /// them.
        /// </summary>
        public decimal LeftMargin { get; private set; }
        public decimal RightMargin { get; private set; }
        public decimal TopMargin { get; private set; }
        public decimal BottomMargin { get; private set; }
        public bool Landscape { get; private set; }
        /// <summary>
        /// AvailablePageWidth is the page width minus the left and right margins for the chosen
        /// orientation; it is set only by CalculateColumnWidths.
        /// </summary>
        public decimal AvailablePageWidth { get; private set; }

        /// <summary>
        /// AvailablePageWidth stays 0 and Landscape stays false until Initialize runs
        /// CalculateColumnWidths.
        /// </summary>
        public ReportTemplate()
        {
            LeftMargin = 1; //cm
            RightMargin = 1; //cm
            TopMargin = 1.5m; //cm
            BottomMargin = 0; //cm
            Landscape = false;
            AvailablePageWidth = 0;
        }

        public string Title { get; set; }
        public List<ReportColumn> Columns { get; set; }
        public List<ReportGroup> Groups { get; set; }
        public List<FilterValue> FilterValues { get; set; }
        public SortDirection? SortDirection { get; set; }
        public ReportConfiguration Configuration { get; set; }
        public ReportFormat Format { get; set; }
        public DataTable Data { get; set; }

        /// <summary>
        /// The lists and the table are kept by reference. CalculateColumnWidths writes Width back
        /// into the caller's ReportColumn objects, and repeated calls recompute from scratch, since
        /// each Width is first reassigned from its default and header size.
        /// </summary>
        public void Initialize(List<ReportColumn> columns, List<ReportGroup> groups, List<FilterValue> filterValues, SortDirection? sortDirection, ReportConfiguration configuration, ReportFormat format, DataTable data)
        {
            Columns = columns;
            Groups = groups;
            FilterValues = filterValues;
            SortDirection = sortDirection;
            Configuration = configuration;
            Format = format;

            // Data may be null; it is read only for AutoFit measuring, and the null check there
            // skips sampling.
            Data = data;

            CalculateColumnWidths();
        }

        /// <summary>
        /// Clear empties the output buffer without touching the inputs or the computed widths, so
        /// the same instance can render again after a new Initialize.
        /// </summary>
        public void Clear()
        {
            this.GenerationEnvironment.Clear();
        }

        /// <summary>
        /// Replacing &amp; first keeps the entities added by the next two lines from being escaped
        /// again; for example, "A&lt;B &amp; C" becomes "A&amp;lt;B &amp;amp; C". Quotes are left
        /// unchanged, and a null text throws at the first Replace.
        /// </summary>
        public string Encode(string text)
        {
            text = text.Replace("&", "&amp;");
            text = text.Replace("<", "&lt;");
            text = text.Replace(">", "&gt;");

            return text;
        }

        /// <summary>
        /// Runs in three phases: size each visible column from a type default, its widest header
        /// word and sampled data; choose the orientation from the total width; then split the
        /// columns into page-width groups and stretch each full group to exactly
        /// AvailablePageWidth. Only columns with ShowInResult are sized or scaled.
        /// </summary>
        public void CalculateColumnWidths()
        {
            ReportColumn[] columns = Columns.Where(c => c.ShowInResult).ToArray();

            foreach (ReportColumn column in columns)
            {
                // The base width is 2.5 cm, or 1.5 cm for bool and 2 cm for decimal or DateTime,
                // for a 9 pt font.
                decimal defaultSize = 2.5m;

                if (column.DataType == typeof(bool))
                {
                    defaultSize = 1.5m;
                }
                else if(column.DataType == typeof(decimal) || column.DataType == typeof(DateTime))
                {
                    defaultSize = 2;
                }

                // The base width scales linearly with the font size; for example, 2.5 / 9 × 12 ≈
                // 3.33 cm at 12 pt.
                defaultSize = defaultSize / 9 * Configuration.FontSize;

                // The header is split at spaces and only its widest word is measured, since the
                // header can wrap between words but not inside one. For example, "Order Date"
                // measures "Order" and "Date" separately.
                string[] headerValues = column.Header.Split(' ');
                decimal size = 0;

                foreach (string headerValue in headerValues)
                {
                    size = Math.Max(GetTextWidthInCm(headerValue, 10), size);
                }

                // The column is never narrower than its base width or its widest header word.
                column.Width = Math.Max(defaultSize, size);

                // Sampling happens only in AutoFit mode, when data is present and the column is
                // not bool, because bool columns show single glyphs.
                if (Configuration.WrapMode == WrapMode.AutoFit 
                    && Data != null && column.DataType != typeof(bool))
                {
                    // At most the first 500 rows are measured, which bounds the cost for large
                    // tables.
                    for (int i = 0; i < Data.Rows.Count && i < 500; i++)
                    {
                        var row = Data.Rows[i];
                        var value = row[column.Name];

                        if (value != null && value != DBNull.Value)
                        {
                            string resultValue = string.Empty;
                            // The DataRow indexer throws when the table has no <column>_Format
                            // column, so AutoFit data must provide one for each visible non-bool
                            // column.
                            var formatValue = row[column.Name + "_Format"];

                            if (column.DataType == typeof(decimal) 
                                && formatValue != null && formatValue != DBNull.Value)
                            {
                                // The value is formatted with the row's own format string in the
                                // current culture, so the measured text matches what the cell
                                // displays.
                                resultValue = ((decimal)value).ToString(formatValue.ToString());
                            }
                            else if (column.DataType == typeof(DateTime)
                                && formatValue != null && formatValue != DBNull.Value)
                            {
                                resultValue = ((DateTime)value).ToString(formatValue.ToString());
                            }
                            else
                            {
                                resultValue = value.ToString();
                            }

                            // Each sampled value can only widen the column, never narrow it.
                            column.Width = Math.Max(column.Width, GetTextWidthInCm(resultValue, 10));
                        }
                    }
                }
            }

            switch (Configuration.PageOrientation)
            {
                case PageOrientation.Automatic:
                    // Automatic switches to landscape only when the columns don't fit across the
                    // portrait width. For example, with a PageWidth of 21 and margins of 1 and 1,
                    // a total of 20 cm exceeds 19 and picks landscape.
                    Landscape = columns.Sum(c => c.Width) > (Configuration.PageWidth - LeftMargin - RightMargin);
                    break;
                case PageOrientation.Portrait:
                    Landscape = false;
                    break;
                case PageOrientation.Landscape:
                    Landscape = true;
                    break;
            }

            if (Landscape)
            {
                AvailablePageWidth = Configuration.PageHeight - LeftMargin - RightMargin;
            }
            else
            {
                AvailablePageWidth = Configuration.PageWidth - LeftMargin - RightMargin;
            }

            // Columns are collected left to right until their sum exceeds the printable width. The
            // group before the overflowing column is then stretched to fill the page exactly, and
            // i-- makes the overflowing column start the next group.
            decimal columnsSum = 0;
            List<ReportColumn> pageColumns = new List<ReportColumn>();

            for (int i = 0; i < columns.Count(); i++)
            {
                ReportColumn column = columns[i];
                columnsSum += column.Width;
                pageColumns.Add(column);

                // For example, with 19 cm available and widths 8, 7 and 6, the sum reaches 21 at
                // the third column. That column is removed, and 8 and 7 are scaled by 19/15 to
                // about 10.13 and 8.87.
                if (columnsSum > AvailablePageWidth)
                {
                    // A single column wider than the page is shrunk to the page width. After i--,
                    // it is re-added with a sum equal to, not above, the available width, so the
                    // loop moves on.
                    if (pageColumns.Count == 1)
                    {
                        pageColumns.First().Width = AvailablePageWidth;
                    }
                    else if (pageColumns.Count > 1)
                    {
                        pageColumns.Remove(pageColumns.Last());
                        var columnSum = pageColumns.Sum(c => c.Width);
                        pageColumns.ForEach(c => c.Width = c.Width * (AvailablePageWidth / (columnSum)));

                        columnSum = pageColumns.Sum(c => c.Width);

                        // Decimal rounding in the scaling can leave the sum slightly above the
                        // target; the excess is taken from the last column, so the group fits
                        // exactly.
                        if (columnSum > AvailablePageWidth)
                        {
                            pageColumns.Last().Width = pageColumns.Last().Width - (columnSum - AvailablePageWidth);
                        }
                    }

                    pageColumns.Clear();
                    columnsSum = 0;
                    // Stepping back one index makes the column removed from the group be counted
                    // again as the first column of the next group.
                    i--;
                }
            }

            // The last group is stretched only when it already fills more than 75 percent of the
            // width. In the example, the remaining 6 cm column is below 14.25 cm and keeps its
            // width.
            if (columnsSum < AvailablePageWidth && columnsSum > (AvailablePageWidth * 0.75m))
            {
                var columnSum = pageColumns.Sum(c => c.Width);
                pageColumns.ForEach(c => c.Width = c.Width * (AvailablePageWidth / (columnSum)));

                columnSum = pageColumns.Sum(c => c.Width);

                if (columnSum > AvailablePageWidth)
                {
                    pageColumns.Last().Width = pageColumns.Last().Width - (columnSum - AvailablePageWidth);
                }
            }
        }

        /// <summary>
        /// The text is measured with the bold font at the configured size, which is wider than
        /// regular text and so never underestimates header widths.
        /// </summary>
        protected decimal GetTextWidthInCm(string text, decimal padding)
        {
            decimal result = 0;
            using (var font = new Font(Configuration.FontFamily, Configuration.FontSize, FontStyle.Bold))
            {
                lock (GraphicLock)
                {
                    // Only the MeasureString call sits inside the lock; the font is created and
                    // disposed per call outside it.
                    result = (decimal)Graphic.MeasureString(text, font).Width;
                }
            }

            // The padding is scaled by 4/3 and added to the measured size, and the result is
            // converted by 2.54/96, so 96 units make 2.54 cm. For example, a 96-unit width with
            // padding 10 gives (96 + 13.33) × 2.54 / 96 ≈ 2.89 cm.
            return (result + padding * 4 / 3) * 2.54m / 96;
        }

        /// <summary>
        /// The bold font is used here as well, matching the bold header and group text;
        /// TransformText uses this overload for textHeight.
        /// </summary>
        protected decimal GetTextHeightInCm(string text, decimal padding)
        {
            decimal result = 0;
            using (var font = new Font(Configuration.FontFamily, Configuration.FontSize, FontStyle.Bold))
            {
                lock (GraphicLock)
                {
                    result = (decimal)Graphic.MeasureString(text, font).Height;
                }
            }

            return (result + padding * 4 / 3) * 2.54m / 96;
        }

        /// <summary>
        /// This overload takes an explicit size and the regular style; TransformText uses it for
        /// the title height with FontSize + 6.
        /// </summary>
        protected decimal GetTextHeightInCm(string text, decimal padding, decimal fontSize)
        {
            decimal result = 0;
            using (var font = new Font(Configuration.FontFamily, (float)fontSize))
            {
                lock (GraphicLock)
                {
                    result = (decimal)Graphic.MeasureString(text, font).Height;
                }
            }

            return (result + padding * 4 / 3) * 2.54m / 96;
        }

        #line default
        #line hidden
    }
    #line default
    #line hidden
}
