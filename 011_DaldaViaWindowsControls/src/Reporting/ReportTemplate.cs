using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Windows.Controls;
namespace DaldaVia.Windows.Controls.Reporting {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ReportTemplate : ReportTemplateBase {
        private static Bitmap bitmap;

        private static Graphics graphic;

        private static object graphicLock;

        private decimal leftMargin = Decimal.One;

        private decimal rightMargin = Decimal.One;

        private decimal bottomMargin;

        private decimal topMargin = 1.5m;

        private bool landscape;

        private decimal availablePageWidth;
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText() {
            this.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
              decimal height = GetTextHeightInCm("Ag", (Format == ReportFormat.Excel || Format == ReportFormat.ExcelOpenXML ? 0 : 4)); 
              decimal titleHeight = GetTextHeightInCm("Ag", (Format == ReportFormat.Excel || Format == ReportFormat.ExcelOpenXML ? 0 : 4), Configuration.FontSize + 6); 
            this.Write("<Report xmlns:rd=\"http://schemas.microsoft.com/SQLServer/reporting/reportdesigne" +
                    "r\" xmlns:cl=\"http://schemas.microsoft.com/sqlserver/reporting/2010/01/component" +
                    "definition\" xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2010/01/rep" +
                    "ortdefinition\">\r\n  <AutoRefresh>0</AutoRefresh>\r\n  <DataSources>\r\n    <DataSo" +
                    "urce Name=\"ReportDataSource\">\r\n      <ConnectionProperties>\r\n        <DataProv" +
                    "ider />\r\n        <ConnectString />\r\n      </ConnectionProperties>\r\n    </DataS" +
                    "ource>\r\n  </DataSources>\r\n  <DataSets>\r\n    <DataSet Name=\"ReportDataSet\">\r\n " +
                    "     <Query>\r\n        <DataSourceName>ReportDataSource</DataSourceName>\r\n     " +
                    "   <CommandText />\r\n      </Query>\r\n      <Fields>\r\n");
            
            #line 64 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

            foreach (var column in Columns) { 
            
            #line default
            #line hidden
            this.Write("        <Field Name=\"");
            
            #line 65 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n          <DataField>");
            
            #line 66 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("</DataField>\r\n        </Field>\r\n");
            
            #line 68 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            
            #line 69 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
foreach (var group in Groups) { 
            
            #line default
            #line hidden
            this.Write("        <Field Name=\"");
            
            #line 70 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n          <DataField>");
            
            #line 71 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("</DataField>\r\n        </Field>\r\n");
            
            #line 73 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  }             if (SortDirection != null)
            {
            
            #line default
            #line hidden
            this.Write("\t\t<Field Name=\"Sort0\">\r\n          <DataField>Sort0</DataField>\r\n        </Fiel" +
                    "d>\r\n");
            
            #line 75 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            }
            
            #line default
            #line hidden
            this.Write("      </Fields>\r\n    </DataSet>\r\n  </DataSets>\r\n  <ReportSections>\r\n    <ReportSec" +
                    "tion>\r\n      <Body>\r\n        <ReportItems>\r\n\t\t  <!-- Title -->\r\n\t\t  <Textbox Na" +
                    "me=\"Title\">\r\n            <CanGrow>true</CanGrow>\r\n            <KeepTogether>true" +
                    "</KeepTogether>\r\n            <Paragraphs>\r\n              <Paragraph>\r\n          " +
                    "      <TextRuns>\r\n                  <TextRun>\r\n                    <Value>");
            
            #line 88 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Encode(Configuration.Title)));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n                    <Style>\r\n                      <FontSize>");
            
            #line 89 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize + 6));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t  <FontFamily>");
            
            #line 90 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t  <FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t  <Color>#333333</Co" +
                    "lor>\r\n                    </Style>\r\n                  </TextRun>\r\n            " +
                    "    </TextRuns>\r\n                <Style>\r\n                  <TextAlign>Center<" +
                    "/TextAlign>\r\n\t\t\t\t  <PaddingLeft>5pt</PaddingLeft>\r\n\t\t\t\t  <PaddingRight>5pt</P" +
                    "addingRight>\r\n                  <PaddingTop>2pt</PaddingTop>\r\n                  <Pa" +
                    "ddingBottom>2pt</PaddingBottom>\r\n                </Style>\r\n              </Paragrap" +
                    "h>\r\n            </Paragraphs>\r\n            <Height>");
            
            #line 105 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(titleHeight));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n\t\t\t<Width>");
            
            #line 106 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(availablePageWidth));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n            <ZIndex>1</ZIndex>\r\n            <Style>\r\n              <" +
                    "Border>\r\n                <Style>None</Style>\r\n              </Border>\r\n        " +
                    "    </Style>\r\n          </Textbox>\r\n\r\n\t\t  <!-- Grid -->\r\n          <Tablix Na" +
                    "me=\"Tablix\">\r\n            <TablixBody>\r\n              <TablixColumns>\r\n");
            
            #line 118 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                foreach (var column in Columns.Where(c => c.ShowInResult)) {
                
            #line default
            #line hidden
            this.Write("                <TablixColumn>\r\n                  <Width>");
            
            #line 120 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Width));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n                </TablixColumn>\r\n");
            
            #line 122 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("              </TablixColumns>\r\n\r\n              <TablixRows>\r\n\t\t\t\t<!-- Filter -->" +
                    "\r\n");
            
            #line 127 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                if (FilterValues.Where(f => !f.Name.Equals("FullTextSearchValue") && !f.Name.Equals("AdvancedFilterValue") || !f.Value.Equals("-")).Count() > 0 && Configuration.ShowFilter)
                {
                
            #line default
            #line hidden
            this.Write("\t\t\t\t<TablixRow>\r\n                  <Height>");
            
            #line 130 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(height * 1.2m));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n                    <TablixCell>\r\n   " +
                    "                   <CellContents>\r\n                        <Textbox Name=\"Filter" +
                    "\">\r\n                          <CanGrow>true</CanGrow>\r\n                          <" +
                    "KeepTogether>true</KeepTogether>\r\n                          <Paragraphs>\r\n        " +
                    "                    <Paragraph>\r\n                              <TextRuns>\r\n");
            
            #line 140 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                foreach (var filter in FilterValues.Where(f => !f.Name.Equals("FullTextSearchValue") && !f.Name.Equals("AdvancedFilterValue") || !f.Value.Equals("-")))
                {
                    if (!filter.Name.Equals("AdvancedFilterValue"))
                    {

                        
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t<TextRun>\r\n\t\t\t\t\t\t\t\t  <Value>");
            
            #line 146 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Encode(filter.Header)));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 147 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 148 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<Color>=Iif(Parameters!");
            
            #line 149 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write(".Value = Nothing Or Parameters!");
            
            #line 149 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write(".Value = \"-\", \"#d6d4d4\", \"#ffffff\")</Color>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t" +
                    "\t\t\t\t    </TextRun>\r\n\r\n\t\t\t\t\t\t\t    <TextRun>\r\n\t\t\t\t\t\t\t     <Value>: </Value>\r" +
                    "\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t    <FontSize>");
            
            #line 159 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 160 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<Color>=Iif(Parameters!");
            
            #line 161 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write(".Value = Nothing Or Parameters!");
            
            #line 161 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write(".Value = \"-\", \"#d6d4d4\", \"#ffffff\")</Color>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t" +
                    "\t\t\t\t    </TextRun>\r\n");
            
            #line 164 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 }
            
            #line default
            #line hidden
            this.Write("\r\n\t\t\t\t\t\t\t    <TextRun>\r\n");
            
            #line 166 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (filter.DataType == typeof(bool)) {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Iif(\"");
            
            #line 167 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Value.ToString()));
            
            #line default
            #line hidden
            this.Write("\" = \"-\", \"ž\", Iif(\"");
            
            #line 167 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Value.ToString()));
            
            #line default
            #line hidden
            this.Write("\" = \"True\", \"ý\", \"¨\"))</Value>\r\n");
            
            #line 168 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } else if (filter.Value != null) {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Parameters!");
            
            #line 169 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write(".Value</Value>\r\n");
            
            #line 170 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } else {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value></Value>\r\n");
            
            #line 172 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 }
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t    <FontSize>");
            
            #line 174 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n");
            
            #line 175 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (filter.DataType == typeof(bool)) {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t    <FontFamily>Wingdings</FontFamily>\r\n");
            
            #line 176 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } else {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 177 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n");
            
            #line 178 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 }
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t    <Color>=Iif(Parameters!");
            
            #line 179 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write(".Value = Nothing Or Parameters!");
            
            #line 179 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write(".Value = \"-\", \"#d6d4d4\", \"#ffffff\")</Color>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t" +
                    "\t\t\t\t    </TextRun>\r\n\r\n\t\t\t\t\t\t\t    <TextRun>\r\n\t\t\t\t\t\t\t      <Value>     </Va" +
                    "lue>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t    <FontSize>");
            
            #line 184 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 185 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n\t\t\t\t\t\t\t    </TextRun>\r\n");
            
            #line 188 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
} 
            
            #line default
            #line hidden
            this.Write("\r\n                              </TextRuns>\r\n                              <Style>\r\n " +
                    "                             </Style>\r\n                            </Paragraph>\r\n" +
                    "                          </Paragraphs>\r\n                          <Style>\r\n      " +
                    "                      <Border>\r\n\t\t\t\t\t\t\t  <Style>None</Style>\r\n\t\t\t\t\t\t    " +
                    "</Border>\r\n\t\t\t\t\t\t    <BackgroundColor>");
            
            #line 201 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.MainColor));
            
            #line default
            #line hidden
            this.Write("</BackgroundColor>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n   " +
                    "                         <PaddingRight>5pt</PaddingRight>\r\n                         " +
                    "   <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBottom>2pt</Pa" +
                    "ddingBottom>\r\n\t\t\t\t\t\t\t<VerticalAlign>Middle</VerticalAlign>\r\n                  " +
                    "        </Style>\r\n                        </Textbox>\r\n\t\t\t\t\t\t<ColSpan>");
            
            #line 208 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Columns.Where(c => c.ShowInResult).Count()));
            
            #line default
            #line hidden
            this.Write("</ColSpan>\r\n                      </CellContents>\r\n                    </TablixCell>\r\n\r\n");
            
            #line 211 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                    foreach (var skippedColumn in Columns.Where(c => c.ShowInResult).Skip(1)) {
                    
            #line default
            #line hidden
            this.Write("\t\t\t\t\t<TablixCell />\r\n");
            
            #line 213 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n");
            
            #line 215 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
} 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\r\n\t\t\t    <!-- Header -->\r\n                <TablixRow>\r\n               " +
                    "   <Height>");
            
            #line 219 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(height * 1.2m));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n");
            
            #line 221 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                    foreach (var column in Columns.Where(c => c.ShowInResult)) {
                    
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n       " +
                    "                 <Textbox Name=\"Header");
            
            #line 223 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>true</CanGrow>\r\n                        " +
                    "  <KeepTogether>true</KeepTogether>\r\n                          <Paragraphs>\r\n  " +
                    "                          <Paragraph>\r\n                              <TextRuns>\r" +
                    "\n                                <TextRun>\r\n                                  <Val" +
                    "ue>");
            
            #line 231 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Encode(column.Header)));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n                                  <Style>\r\n\t\t\t\t\t\t\t\t    <FontFamily>");
            
            #line 232 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 233 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Colo" +
                    "r>#333333</Color>\r\n                                  </Style>\r\n                  " +
                    "              </TextRun>\r\n                              </TextRuns>\r\n            " +
                    "                  <Style>\r\n");
            
            #line 239 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
                                    if (column.DataType == typeof(bool)) {
                                    
            #line default
            #line hidden
            this.Write("                                <TextAlign>Center</TextAlign>\r\n");
            
            #line 241 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
          } else if (column.DataType == typeof(decimal) || column.DataType == typeof(DateTime)) {
            
            #line default
            #line hidden
            this.Write("                                <TextAlign>Right</TextAlign>\r\n");
            
            #line 243 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            }
            
            #line default
            #line hidden
            this.Write("                              </Style>\r\n                            </Paragraph>" +
                    "\r\n                          </Paragraphs>\r\n                          <Style>\r\n  " +
                    "                          <BottomBorder>\r\n                              <Color>");
            
            #line 247 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.MainColor));
            
            #line default
            #line hidden
            this.Write("</Color>\r\n                              <Style>Solid</Style>\r\n\t\t\t\t\t\t\t  " +
                    "<Width>2pt</Width>\r\n                            </BottomBorder>\r\n                " +
                    "            <PaddingLeft>5pt</PaddingLeft>\r\n                            <PaddingRi" +
                    "ght>5pt</PaddingRight>\r\n                            <PaddingTop>2pt</PaddingTop>\r\n " +
                    "                           <PaddingBottom>2pt</PaddingBottom>\r\n\t\t\t\t\t\t\t<Vertica" +
                    "lAlign>Middle</VerticalAlign>\r\n                          </Style>\r\n                " +
                    "        </Textbox>\r\n                      </CellContents>\r\n                    </T" +
                    "ablixCell>\r\n");
            
            #line 256 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n\r\n\t\t\t\t<!-- Grou" +
                    "p Headers -->\r\n");
            
            #line 259 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 
                int groupHeaderColSpan = Columns.Where(c => c.ShowInResult).Count();
                var firstAggregatedColumn = Columns.Where(c => c.ShowInResult).FirstOrDefault(c => !string.IsNullOrEmpty(c.AggregateFunction));
                if (firstAggregatedColumn != null) { 
                    groupHeaderColSpan = Columns.Where(c => c.ShowInResult).ToList().IndexOf(firstAggregatedColumn);
                    if (groupHeaderColSpan == 0) {
                        groupHeaderColSpan = 1;
                    }
                }
            
            #line default
            #line hidden
            this.Write("\r\n");
            
            #line 268 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                    foreach (var group in Groups.Where(c => c.ShowInResult)) {
                    
            #line default
            #line hidden
            this.Write("                <TablixRow>\r\n                  <Height>");
            
            #line 270 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(height));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n                    <TablixCell>\r" +
                    "\n                      <CellContents>\r\n                        <Textbox Name=\"");
            
            #line 273 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 274 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture((Configuration.WrapMode != WrapMode.Truncate).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n    " +
                    "                      <Paragraphs>\r\n                            <Paragraph>\r\n    " +
                    "                          <TextRuns>\r\n");
            
            #line 279 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
          if (!string.IsNullOrEmpty(group.Header)) { 
            
            #line default
            #line hidden
            this.Write("                                <TextRun>\r\n\t\t\t\t\t\t\t\t  <Value>");
            
            #line 280 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Encode(group.Header)));
            
            #line default
            #line hidden
            this.Write(": </Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 281 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 282 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Colo" +
                    "r>#333333</Color>\r\n\t\t\t\t\t\t\t\t\t<Format>=Fields!");
            
            #line 284 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value</Format>\r\n                                  </Style>\r\n             " +
                    "                   </TextRun>\r\n");
            
            #line 287 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("                                <TextRun>\r\n");
            
            #line 288 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (group.DataType == typeof(bool)) {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Iif(Trim(Fields!");
            
            #line 289 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value) = \"\", \"ž\", Iif(Fields!");
            
            #line 289 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value, \"ý\", \"¨\"))</Value>\r\n");
            
            #line 290 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            } else {
            
            #line default
            #line hidden
            this.Write("                                  <Value>=Fields!");
            
            #line 291 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value</Value>\r\n");
            
            #line 292 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 }
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Style>\r\n");
            
            #line 294 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
if (group.DataType == typeof(bool)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>Wingdings</FontFamily>\r\n");
            
            #line 295 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
   } else { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 296 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n");
            
            #line 297 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 298 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Colo" +
                    "r>#333333</Color>\r\n\t\t\t\t\t\t\t\t\t<Format>=Fields!");
            
            #line 300 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value</Format>\r\n                                  </Style>\r\n             " +
                    "                   </TextRun>\r\n                              </TextRuns>\r\n\t\t\t\t" +
                    "\t\t\t  <LeftIndent>");
            
            #line 303 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Level * 20));
            
            #line default
            #line hidden
            this.Write("pt</LeftIndent>\r\n                              <Style>\r\n\t\t\t\t\t\t\t    <TextAlign" +
                    ">Left</TextAlign>\r\n                              </Style>\r\n                        " +
                    "    </Paragraph>\r\n                          </Paragraphs>\r\n                         " +
                    " <Style>\r\n\t\t\t\t\t\t    <BottomBorder>\r\n                              <Color>#ff" +
                    "ffff</Color>\r\n                              <Style>Solid</Style>\r\n\t\t\t\t\t\t\t  <Wi" +
                    "dth>1pt</Width>\r\n                            </BottomBorder>\r\n\t\t\t\t\t\t\t<Background" +
                    "Color>#d6d4d4</BackgroundColor>\r\n\t\t\t\t\t\t\t<VerticalAlign>");
            
            #line 315 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture((Configuration.WrapMode != WrapMode.Truncate ? "Middle" : "Top")));
            
            #line default
            #line hidden
            this.Write("</VerticalAlign>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n     " +
                    "                       <PaddingRight>5pt</PaddingRight>\r\n                           " +
                    " <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBottom>2pt</Paddin"+
                    "gBottom>\r\n                          </Style>\r\n                        </Textbox>\r" +
                    "\n\t\t\t\t\t\t<ColSpan>");
            
            #line 321 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(groupHeaderColSpan));
            
            #line default
            #line hidden
            this.Write("</ColSpan>\r\n                      </CellContents>\r\n                    </TablixCell>\r\n\r\n");
            
            #line 324 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                    for (int i = 1; i < groupHeaderColSpan; i++) {
                    
            #line default
            #line hidden
            this.Write("\t\t\t\t\t<TablixCell />\r\n");
            
            #line 326 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("\r\n");
            
            #line 327 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                    foreach (var column in Columns.Where(c => c.ShowInResult).Skip(groupHeaderColSpan)) {
                    
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n       " +
                    "                 <Textbox Name=\"");
            
            #line 329 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("Sum");
            
            #line 329 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 330 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture((Configuration.WrapMode != WrapMode.Truncate).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n      " +
                    "                    <Paragraphs>\r\n                            <Paragraph>\r\n      " +
                    "                        <TextRuns>\r\n                                <TextRun>\r\n  " +
                    "                                <Value>");
            
            #line 336 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(string.IsNullOrEmpty(column.AggregateFunction) ? string.Empty : "=" + column.AggregateFunction + "(Fields!" + column.Name + ".Value)"));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 337 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 338 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Colo" +
                    "r>#333333</Color>\r\n");
            
            #line 340 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (!string.IsNullOrEmpty(column.AggregateFunction)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<Format>=First(Fields!");
            
            #line 341 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value)</Format>\r\n");
            
            #line 342 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  </Style>\r\n                                </TextRun>\r\n" +
                    "                              </TextRuns>\r\n                              <Style />\r\n" +
                    "                            </Paragraph>\r\n                          </Paragraphs>\r\n" +
                    "                          <Style>\r\n\t\t\t\t\t\t    <BottomBorder>\r\n" +
                    "                              <Color>#ffffff</Color>\r\n" +
                    "                              <Style>Solid</Style>\r\n\t\t\t\t\t\t\t  <Width>1pt</Width>\r\n" +
                    "                            </BottomBorder>\r\n" +
                    "                            <BackgroundColor>#d6d4d4</BackgroundColor>\r\n" +
                    "                            <VerticalAlign>Middle</VerticalAlign>\r\n" +
                    "                            <PaddingLeft>5pt</PaddingLeft>\r\n" +
                    "                            <PaddingRight>5pt</PaddingRight>\r\n" +
                    "                            <PaddingTop>2pt</PaddingTop>\r\n" +
                    "                            <PaddingBottom>2pt</PaddingBottom>\r\n" +
                    "                          </Style>\r\n                        </Textbox>\r\n" +
                    "                      </CellContents>\r\n                    </TablixCell>\r\n");
            
            #line 359 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n");
            
            #line 361 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 }
            
            #line default
            #line hidden
            this.Write("\r\n\t\t\t\t<!-- Details -->\r\n                <TablixRow>\r\n                  <Heigh" +
                    "t>");
            
            #line 364 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(height));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n");
            
            #line 366 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                    foreach (var column in Columns.Where(c => c.ShowInResult)) {
                    
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n       " +
                    "                 <Textbox Name=\"Content");
            
            #line 368 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 369 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture((Configuration.WrapMode != WrapMode.Truncate).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n    " +
                    "                      <Paragraphs>\r\n                            <Paragraph>\r\n    " +
                    "                          <TextRuns>\r\n                                <TextRun>" +
                    "\r\n");
            
            #line 375 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                                          if (column.DataType == typeof(bool)) {
                                          
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Value>=Iif(Fields!");
            
            #line 377 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Hidden.Value, \"\", Iif(Trim(Fields!");
            
            #line 377 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write(".Value) = \"\", \"ž\", Iif(Fields!");
            
            #line 377 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write(".Value, \"ý\", \"¨\")))</Value>\r\n");
            
            #line 378 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                                          } else {
                                          
            #line default
            #line hidden
            this.Write("                                  <Value>=Iif(Fields!");
            
            #line 380 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Hidden.Value, \"\", Fields!");
            
            #line 380 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write(".Value)</Value>\r\n");
            
            #line 381 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                                          }
                                          
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  <Style>\r\n");
            
            #line 384 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
       if (column.DataType == typeof(bool)) {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>Wingdings</FontFamily>\r\n");
            
            #line 385 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
          } else {
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 386 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n");
            
            #line 387 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            }
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 388 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<Color>#000000</Color>\r\n\t\t\t\t\t\t\t\t\t<Format>=Fields!");
            
            #line 390 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value</Format>\r\n\t\t\t\t\t\t\t\t  </Style>\r\n                                </TextRun>" +
                    "\r\n                              </TextRuns>\r\n                              <Style>\r\n");
            
            #line 394 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
                                        if (column.DataType == typeof(bool)) {
                                        
            #line default
            #line hidden
            this.Write("                                <TextAlign>Center</TextAlign>\r\n");
            
            #line 396 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
          }
            
            #line default
            #line hidden
            this.Write("                              </Style>\r\n                            </Paragraph>" +
                    "\r\n                          </Paragraphs>\r\n                          <Style>\r\n  " +
                    "                          <BottomBorder>\r\n                              <Color>#d" +
                    "6d4d4</Color>\r\n                              <Style>Solid</Style>\r\n" +
                    "\t\t\t\t\t\t\t  <Width>1pt</Width>\r\n                            </BottomBorder>\r\n             " +
                    "               <VerticalAlign>");
            
            #line 408 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture((Configuration.WrapMode != WrapMode.Truncate ? "Middle" : "Top")));
            
            #line default
            #line hidden
            this.Write("</VerticalAlign>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n   " +
                    "                         <PaddingRight>5pt</PaddingRight>\r\n                         " +
                    "   <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBottom>2pt</Pa" +
                    "ddingBottom>\r\n                          </Style>\r\n                        </Textbox" +
                    ">\r\n                      </CellContents>\r\n                    </TablixCell>\r\n");
            
            #line 417 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n\r\n\t\t\t\t<!-- Foo" +
                    "ter -->\r\n");
            
            #line 420 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (Columns.Where(c => !string.IsNullOrEmpty(c.AggregateFunction)).Count() > 0) { 
            
            #line default
            #line hidden
            this.Write("                <TablixRow>\r\n                  <Height>");
            
            #line 421 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(height));
            
            #line default
            #line hidden
            this.Write("cm</Height>\r\n                  <TablixCells>\r\n");
            
            #line 423 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"

                    foreach (var column in Columns.Where(c => c.ShowInResult)) {
                    
            #line default
            #line hidden
            this.Write("                    <TablixCell>\r\n                      <CellContents>\r\n       " +
                    "                 <Textbox Name=\"Sum");
            
            #line 425 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n                          <CanGrow>");
            
            #line 426 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture((Configuration.WrapMode != WrapMode.Truncate).ToString().ToLower()));
            
            #line default
            #line hidden
            this.Write("</CanGrow>\r\n                          <KeepTogether>true</KeepTogether>\r\n    " +
                    "                      <Paragraphs>\r\n                            <Paragraph>\r\n    " +
                    "                          <TextRuns>\r\n                                <TextRun>" +
                    "\r\n                                  <Value>");
            
            #line 431 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(string.IsNullOrEmpty(column.AggregateFunction) ? string.Empty : "=" + column.AggregateFunction + "(Fields!" + column.Name + ".Value)"));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n\t\t\t\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t\t\t\t<FontFamily>");
            
            #line 432 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t\t\t\t<FontSize>");
            
            #line 433 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t\t\t\t\t<FontWeight>Bold</FontWeight>\r\n\t\t\t\t\t\t\t\t\t<Colo" +
                    "r>#333333</Color>\r\n");
            
            #line 435 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (!string.IsNullOrEmpty(column.AggregateFunction)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t\t<Format>=First(Fields!");
            
            #line 436 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
            
            #line default
            #line hidden
            this.Write("_Format.Value)</Format>\r\n");
            
            #line 437 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t\t\t\t  </Style>\r\n                                </TextRun>\r\n        " +
                    "                      </TextRuns>\r\n                              <Style />\r\n    " +
                    "                        </Paragraph>\r\n                          </Paragraphs>\r\n  " +
                    "                        <Style>\r\n\t\t\t\t\t\t    <TopBorder>\r\n                       " +
                    "       <Color>");
            
            #line 447 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.MainColor));
            
            #line default
            #line hidden
            this.Write("</Color>\r\n                              <Style>Solid</Style>\r\n\t\t\t\t\t\t\t  " +
                    "<Width>2pt</Width>\r\n                            </TopBorder>\r\n                    " +
                    "        <VerticalAlign>");
            
            #line 451 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture((Configuration.WrapMode != WrapMode.Truncate ? "Middle" : "Top")));
            
            #line default
            #line hidden
            this.Write("</VerticalAlign>\r\n                            <PaddingLeft>5pt</PaddingLeft>\r\n   " +
                    "                         <PaddingRight>5pt</PaddingRight>\r\n                         " +
                    "   <PaddingTop>2pt</PaddingTop>\r\n                            <PaddingBottom>2pt</Pa" +
                    "ddingBottom>\r\n                          </Style>\r\n                        </Textbox" +
                    ">\r\n                      </CellContents>\r\n                    </TablixCell>\r\n");
            
            #line 460 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("                  </TablixCells>\r\n                </TablixRow>\r\n");
            
            #line 462 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("              </TablixRows>\r\n            </TablixBody>\r\n\r\n            <TablixColumn" +
                    "Hierarchy>\r\n              <TablixMembers>\r\n");
            
            #line 467 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 foreach (var column in Columns.Where(c => c.ShowInResult)) { 
            
            #line default
            #line hidden
            this.Write("                <TablixMember>\r\n\t\t\t\t  <KeepTogether>true</KeepTogether>\r\n\t" +
                    "\t\t\t</TablixMember>\r\n");
            
            #line 470 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("              </TablixMembers>\r\n            </TablixColumnHierarchy>\r\n\r\n            <Ta" +
                    "blixRowHierarchy>\r\n              <TablixMembers>\r\n");
            
            #line 475 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (FilterValues.Where(f => !f.Name.Equals("FullTextSearchValue") && !f.Name.Equals("AdvancedFilterValue") || !f.Value.Equals("-")).Count() > 0 && Configuration.ShowFilter) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t    <TablixMember>\r\n                  <KeepWithGroup>After</KeepWithGroup" +
                    ">\r\n                  <RepeatOnNewPage>true</RepeatOnNewPage>\r\n                  " +
                    "<KeepTogether>true</KeepTogether>\r\n                </TablixMember>\r\n");
            
            #line 478 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
   } 
            
            #line default
            #line hidden
            this.Write("\t\t\t    <TablixMember>\r\n                  <KeepWithGroup>After</KeepWithGroup" +
                    ">\r\n                  <RepeatOnNewPage>true</RepeatOnNewPage>\r\n                  " +
                    "<KeepTogether>true</KeepTogether>\r\n                </TablixMember>\r\n\t\t\t\t<TablixMem" +
                    "ber>\r\n\r\n");
            
            #line 485 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
   foreach (var group in Groups.Where(c => c.ShowInResult)) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t  <Group Name=\"");
            
            #line 486 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n\t\t\t\t    <GroupExpressions>\r\n\t\t\t\t      <GroupExpression>=Fields!");
            
            #line 488 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value</GroupExpression>\r\n\t\t\t\t\t</GroupExpressions>\r\n\t\t\t\t  </Group>\r\n\t\t\t" +
                    "\t  <SortExpressions>\r\n\t\t\t\t\t<SortExpression>\r\n\t\t\t\t\t  <Value>=Fields!");
            
            #line 493 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write(".Value</Value>\r\n");
            
            #line 494 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (group.SortDirection != null) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t  <Direction>");
            
            #line 495 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.SortDirection));
            
            #line default
            #line hidden
            this.Write("</Direction>\r\n");
            
            #line 496 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t</SortExpression>\r\n\t\t\t\t  </SortExpressions>\r\n\t\t\t\t  <TablixMembers>" +
                    "\r\n\t\t\t\t\t<TablixMember>\r\n                      <KeepWithGroup>After</KeepWithGrou" +
                    "p>\r\n\t\t\t\t\t  <RepeatOnNewPage>true</RepeatOnNewPage>\r\n\t\t\t\t\t  <KeepTogether>true" +
                    "</KeepTogether>\r\n                    </TablixMember>\r\n                    <TablixMe" +
                    "mber>\r\n");
            
            #line 505 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("\r\n\t\t\t\t\t<Group Name=\"Details\" />\r\n\r\n");
            
            #line 508 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 foreach (var group in Groups.Where(c => c.ShowInResult).Reverse()) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t\t  <Visibility>\r\n\t\t\t\t\t    <ToggleItem>");
            
            #line 509 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(group.Name));
            
            #line default
            #line hidden
            this.Write("</ToggleItem>\r\n\t\t\t\t\t  </Visibility>\r\n\t\t\t\t\t</TablixMember>\r\n\t\t\t\t  </Tablix" +
                    "Members>\r\n");
            
            #line 512 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
  } 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t</TablixMember>\r\n\r\n");
            
            #line 514 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (Columns.Where(c => !string.IsNullOrEmpty(c.AggregateFunction)).Count() > 0) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t\t<TablixMember>\r\n                   <KeepWithGroup>Before</KeepWithGroup" +
                    ">\r\n\t\t\t\t   <KeepTogether>true</KeepTogether>\r\n                </TablixMember>\r" +
                    "\n");
            
            #line 517 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
             } 
            
            #line default
            #line hidden
            this.Write("\t\t\t  </TablixMembers>\r\n            </TablixRowHierarchy>\r\n\r\n            <DataSetN" +
                    "ame>ReportDataSet</DataSetName>\t\r\n\r\n");
            
            #line 521 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 if (SortDirection != null) { 
            
            #line default
            #line hidden
            this.Write("\t\t\t<SortExpressions>\r\n\t\t\t  <SortExpression>\r\n\t\t\t\t<Value>=Fields!Sort0.Value</Val" +
                    "ue>\r\n\t\t\t\t<Direction>");
            
            #line 523 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(SortDirection));
            
            #line default
            #line hidden
            this.Write("</Direction>\r\n\t\t\t  </SortExpression>\r\n\t\t\t</SortExpressions>\r\n");
            
            #line 525 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
      } 
            
            #line default
            #line hidden
            this.Write("\r\n            <Top>");
            
            #line 527 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(titleHeight * 1.5m));
            
            #line default
            #line hidden
            this.Write("cm</Top>\r\n            <Height>1cm</Height>\r\n            <Width>1cm</Width>\r\n     " +
                    "       <Style>\r\n              <Border>\r\n                <Style>None</Style>\r\n" +
                    "              </Border>\r\n            </Style>\r\n          </Tablix>\r\n        </R" +
                    "eportItems>\r\n        <Height>3.5cm</Height>\r\n        <Style />\r\n      </Body>\r\n" +
                    "      <Width>");
            
            #line 538 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(availablePageWidth));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n      <Page>\r\n\t\t<PageFooter>\r\n\t\t  <Height>1.5cm</Height>\r\n\t\t  <Print" +
                    "OnFirstPage>true</PrintOnFirstPage>\r\n\t\t  <PrintOnLastPage>true</PrintOnLastPage>" +
                    "\r\n\t\t  <ReportItems>\r\n\t\t    <Textbox Name=\"PrintDate\">\r\n\t\t\t  <KeepTogether>true<" +
                    "/KeepTogether>\r\n\t\t\t  <Paragraphs>\r\n\t\t\t\t<Paragraph>\r\n\t\t\t\t  <TextRuns>\r\n\t\t\t\t\t<TextRu" +
                    "n>\r\n\t\t\t\t\t  <Value>=Format(Globals!ExecutionTime, \"g\")</Value>\r\n\t\t\t\t\t  <Style>" +
                    "\r\n\t\t\t\t\t\t<FontFamily>");
            
            #line 554 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t<FontSize>");
            
            #line 555 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize - 2));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t  </Style>\r\n\t\t\t\t\t</TextRun>\r\n\t\t\t\t  </TextRuns>\r\n\t\t\t\t" +
                    "  <Style>\r\n\t\t\t\t\t<TextAlign>Left</TextAlign>\r\n\t\t\t\t  </Style>\r\n\t\t\t\t</Paragr" +
                    "aph>\r\n\t\t\t  </Paragraphs>\r\n\t\t\t  <Height>1.5cm</Height>\r\n\t\t\t  <Width>");
            
            #line 564 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(availablePageWidth / 2));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n\t\t\t  <Style>\r\n\t\t\t\t<Border>\r\n\t\t\t      <Style>None</Style>\r\n\t\t\t    </" +
                    "Border>\r\n\t\t\t\t<VerticalAlign>Top</VerticalAlign>\r\n\t\t\t\t<PaddingLeft>5pt</PaddingLe" +
                    "ft>\r\n                <PaddingRight>5pt</PaddingRight>\r\n\t\t\t  </Style>\r\n\t\t\t</Textb" +
                    "ox>\r\n\t\t\t<Textbox Name=\"PageNumber\">\r\n\t\t\t  <KeepTogether>true</KeepTogether>\r\n\t\t\t" +
                    "  <Paragraphs>\r\n\t\t\t\t<Paragraph>\r\n\t\t\t\t  <TextRuns>\r\n\t\t\t\t\t<TextRun>\r\n\t\t\t\t\t  " +
                    "<Value>=Globals!OverallPageNumber &amp; \" / \" &amp; Globals!OverallTotalPages</Valu" +
                    "e>\r\n\t\t\t\t\t  <Style>\r\n\t\t\t\t\t\t<FontFamily>");
            
            #line 583 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontFamily));
            
            #line default
            #line hidden
            this.Write("</FontFamily>\r\n\t\t\t\t\t\t<FontSize>");
            
            #line 584 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.FontSize - 2));
            
            #line default
            #line hidden
            this.Write("pt</FontSize>\r\n\t\t\t\t\t  </Style>\r\n\t\t\t\t\t</TextRun>\r\n\t\t\t\t  </TextRuns>\r\n\t" +
                    "\t\t\t  <Style>\r\n\t\t\t\t\t<TextAlign>Right</TextAlign>\r\n\t\t\t\t  </Style>\r\n\t\t\t\t</Pa" +
                    "ragraph>\r\n\t\t\t  </Paragraphs>\r\n\t\t\t  <Left>");
            
            #line 593 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(availablePageWidth / 2));
            
            #line default
            #line hidden
            this.Write("cm</Left>\r\n\t\t\t  <Height>1.5cm</Height>\r\n\t\t\t  <Width>");
            
            #line 594 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(availablePageWidth / 2));
            
            #line default
            #line hidden
            this.Write("cm</Width>\r\n\t\t\t  <Style>\r\n\t\t\t\t<Border>\r\n\t\t\t      <Style>None</Style>\r\n\t\t\t    </" +
                    "Border>\r\n\t\t\t\t<VerticalAlign>Top</VerticalAlign>\r\n\t\t\t\t<PaddingLeft>5pt</PaddingLe" +
                    "ft>\r\n                <PaddingRight>5pt</PaddingRight>\r\n\t\t\t  </Style>\r\n\t\t\t</Textb" +
                    "ox>\r\n\t\t  </ReportItems>\r\n\t\t  <Style>\r\n\t\t\t<Border>\r\n\t\t\t  <Style>None</Style>\r\n" +
                    "\t\t\t</Border>\r\n\t\t  </Style>\r\n\t\t</PageFooter>\r\n");
            
            #line 602 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
if (landscape) { 
            
            #line default
            #line hidden
            this.Write("        <PageHeight>");
            
            #line 603 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageWidth));
            
            #line default
            #line hidden
            this.Write("cm</PageHeight>\r\n        <PageWidth>");
            
            #line 604 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageHeight));
            
            #line default
            #line hidden
            this.Write("cm</PageWidth>\r\n");
            
            #line 605 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
} else { 
            
            #line default
            #line hidden
            this.Write("        <PageHeight>");
            
            #line 606 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageHeight));
            
            #line default
            #line hidden
            this.Write("cm</PageHeight>\r\n        <PageWidth>");
            
            #line 607 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Configuration.PageWidth));
            
            #line default
            #line hidden
            this.Write("cm</PageWidth>\r\n");
            
            #line 608 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("        <LeftMargin>");
            
            #line 609 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(leftMargin));
            
            #line default
            #line hidden
            this.Write("cm</LeftMargin>\r\n        <RightMargin>");
            
            #line 610 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(rightMargin));
            
            #line default
            #line hidden
            this.Write("cm</RightMargin>\r\n        <TopMargin>");
            
            #line 611 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(topMargin));
            
            #line default
            #line hidden
            this.Write("cm</TopMargin>\r\n        <BottomMargin>");
            
            #line 612 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(bottomMargin));
            
            #line default
            #line hidden
            this.Write("cm</BottomMargin>\r\n        <ColumnSpacing>0.13cm</ColumnSpacing>\r\n\t\t<Style />" +
                    "\r\n      </Page>\r\n    </ReportSection>\r\n  </ReportSections>\r\n");
            
            #line 616 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
if (FilterValues.Count() > 0) {
            
            #line default
            #line hidden
            this.Write("  <ReportParameters>\r\n");
            
            #line 617 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
foreach (var filter in FilterValues) { { 
            
            #line default
            #line hidden
            this.Write("    <ReportParameter Name=\"");
            
            #line 617 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
this.Write(this.ToStringHelper.ToStringWithCulture(filter.Name));
            
            #line default
            #line hidden
            this.Write("\">\r\n      <DataType>String</DataType>\r\n      <DefaultValue>\r\n        <Values>" +
                    "\r\n          <Value>");
            
            #line 621 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Encode(filter.Value == null ? string.Empty : filter.Value.ToString())));
            
            #line default
            #line hidden
            this.Write("</Value>\r\n        </Values>\r\n      </DefaultValue>\r\n      <Prompt>");
            
            #line 623 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Encode(filter.Header)));
            
            #line default
            #line hidden
            this.Write("</Prompt>\r\n      <Hidden>true</Hidden>\r\n    </ReportParameter>\r\n");
            
            #line 625 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
}} 
            
            #line default
            #line hidden
            this.Write("  </ReportParameters>\r\n");
            
            #line 627 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
}
            
            #line default
            #line hidden
            this.Write("  <Language>");
            
            #line 628 "DaldaVia.UI.Common\Windows.Controls\Reporting\ReportTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Thread.CurrentThread.CurrentUICulture.Name));
            
            #line default
            #line hidden
            this.Write("</Language>\r\n  <ConsumeContainerWhitespace>true</ConsumeContainerWhitespace>\r\n<" +
                    "/Report>");
            return this.GenerationEnvironment.ToString();
        }
        #region Extension code
        
        static ReportTemplate() {
            graphicLock = new object();
            bitmap = new Bitmap(1,1);
            graphic = Graphics.FromImage(bitmap);
        }
        
        public ReportTemplate(List<ReportColumn> columns, List<ReportGroup> groups, List<FilterValue> filterValues, SortDirection? sortDirection, ReportConfiguration configuration, ReportFormat format, DataTable data) {
            Columns = columns;
            Groups = groups;
            FilterValues = filterValues;
            SortDirection = sortDirection;
            Configuration = configuration;
            Format = format;
            Data = data;
            CalculateColumnWidths();
        }
        
        public string Title {
            get;
            set;
        }

        public List<ReportColumn> Columns { 
            get;
            set;
        }

        public List<ReportGroup> Groups {
            get;
            set;
        }

        public List<FilterValue> FilterValues {
            get;
            set;
        }

        public SortDirection? SortDirection {
            get;
            set;
        }

        public ReportConfiguration Configuration {
            get;
            set;
        }

        public ReportFormat Format {
            get;
            set;
        }

        public DataTable Data {
            get;
            set;
        }

        public string Encode(string text) {
            text = text.Replace("&", "&amp;");
            text = text.Replace("<", "&lt;");
            text = text.Replace(">", "&gt;");
            return text;
        }

        public void CalculateColumnWidths() {
            var columns = Columns.Where(c => c.ShowInResult).ToArray();
            foreach (var columnWidth in columns) {
                decimal width = 2.5m;
                if (columnWidth.DataType == typeof(bool)) {
                    width = 1.5m;
                } else if (columnWidth.DataType == typeof(decimal) || columnWidth.DataType == typeof(DateTime)) {
                    width = 2.0m;
                }
                width = width / 9 * Configuration.FontSize;

                var headerValues = columnWidth.Header.Split(' ');
                decimal headerWidth = 0;
                foreach (var headerValue in headerValues) {
                    headerWidth = Math.Max(GetTextWidthInCm(headerValue, 10), headerWidth);
                }

                columnWidth.Width = Math.Max(width, headerWidth);
                if (Configuration.WrapMode == WrapMode.AutoFit && Data != null && columnWidth.DataType != typeof(bool)) {
                    for (int i = 0; i < Data.Rows.Count && i < 500; i++) {
                        var row = Data.Rows[i];
                        var rowValue = row[columnWidth.Name];
                        if (rowValue != null && rowValue != DBNull.Value) {
                            string text = string.Empty;
                            var format = row[columnWidth.Name + "_Format"];
                            if (columnWidth.DataType == typeof(decimal) && format != null && format != DBNull.Value) {
                                text = ((decimal)rowValue).ToString(format.ToString());
                            } else if (columnWidth.DataType == typeof(System.DateTime) && format != null && format != DBNull.Value) {
                                text = ((DateTime)rowValue).ToString(format.ToString());
                            } else {
                                text = rowValue.ToString();
                            }
                            columnWidth.Width = Math.Max(columnWidth.Width, GetTextWidthInCm(text, 10));
                        }
                    }
                }
            }

            switch (Configuration.PageOrientation) {
                case PageOrientation.Automatic:
                    landscape = columns.Sum(c => c.Width) > Configuration.PageWidth - leftMargin - rightMargin;
                    break;
                case PageOrientation.Portrait:
                    landscape = false;
                    break;
                case PageOrientation.Landscape:
                    landscape = true;
                    break;
            }

            if (landscape) {
                availablePageWidth = Configuration.PageHeight - leftMargin - rightMargin;
            } else {
                availablePageWidth = Configuration.PageWidth - leftMargin - rightMargin;
            }

            decimal w = 0;
            var group = new List<ReportColumn>();
            for (int i = 0; i < columns.Count(); i++) {
                var column = columns[i];
                w += column.Width;
                group.Add(column);
                if (w > availablePageWidth) {
                    if (group.Count == 1) {
                        group.First().Width = availablePageWidth;
                    } else if (group.Count > 1) {
                        group.Remove(group.Last());
                        var groupWidth = group.Sum(c => c.Width);
                        group.ForEach(c => c.Width = c.Width * (availablePageWidth / groupWidth));
                        groupWidth = group.Sum(c => c.Width);
                        if (groupWidth > availablePageWidth) {
                            group.Last().Width = group.Last().Width - (groupWidth - availablePageWidth);
                        }
                    }
                    group.Clear();
                    w = 0;
                    i--;
                }
            }
            if (w < availablePageWidth && w > availablePageWidth * 0.75m) {
                var groupWidth = group.Sum(c => c.Width);
                group.ForEach(c => c.Width = c.Width * (availablePageWidth / groupWidth));
                groupWidth = group.Sum(c => c.Width);
                if (groupWidth > availablePageWidth) {
                    group.Last().Width = group.Last().Width - (groupWidth - availablePageWidth);
                }
            }
        }

        private decimal GetTextWidthInCm(string text, decimal padding) {
            decimal width = 0;
            using (var font = new Font(Configuration.FontFamily, (float)Configuration.FontSize, FontStyle.Bold)) {
                lock (graphicLock) {
                    width = (decimal)graphic.MeasureString(text, font).Width;
                }
            }
            return ((width + padding * 4 / 3) * 2.54m) / 96;
        }

        private decimal GetTextHeightInCm(string text, decimal padding) {
            decimal height = 0;
            using (var font = new Font(Configuration.FontFamily, (float)Configuration.FontSize, FontStyle.Bold)) {
                lock (graphicLock) {
                    height = (decimal)graphic.MeasureString(text, font).Height;
                }
            }
            return ((height + padding * 4 / 3) * 2.54m) / 96;
        }
        
        private decimal GetTextHeightInCm(string text, decimal padding, decimal fontSize) {
            decimal height = 0;
            using (var font = new Font(Configuration.FontFamily, (float)fontSize)) {
                lock (graphicLock) {
                    height = (decimal)graphic.MeasureString(text, font).Height;
                }
            }
            return ((height + padding * 4 / 3) * 2.54m) / 96;
        }
        
        #endregion
    }
}
