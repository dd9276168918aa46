using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ClosedXML.Excel;
using DaldaVia.Data.Localization.Default;


namespace DaldaVia.Data.Export.Excel
{
    /// <summary>
    /// Writes every localizer collection of a DefaultLocalizer into its own sheet: column A holds
    /// the element path, then one column per culture.
    /// </summary>
    public class LocalizationExporter
    {
        /// <summary>
        /// Exports the current localization state from the database into a localized workbook
        /// </summary>
        public static byte[] ExportToWorkbook(DefaultLocalizer localizer)
        {
            using (XLWorkbook wb = new XLWorkbook())
            {

            // GenericKeys must opt in to the culture header because that overload defaults to
            // false, unlike the generic one.
            ExportToWorksheet(wb.AddWorksheet("GenericKeys").Row(1), localizer.GenericKeys, true);
            ExportToWorksheet(wb.AddWorksheet("Entities").Row(1), localizer.Entities);
            ExportToWorksheet(wb.AddWorksheet("EntityViews").Row(1), localizer.EntityViews);
            ExportToWorksheet(wb.AddWorksheet("Actions").Row(1), localizer.Actions);
            ExportToWorksheet(wb.AddWorksheet("NamedSetDefinitions").Row(1), localizer.NamedSetDefinitions);
            ExportToWorksheet(wb.AddWorksheet("Permissions").Row(1), localizer.Permissions);

            // Column widths are fitted only after all sheets are filled, so the measured content
            // is final.
            foreach (var worksheet in wb.Worksheets)
            {

                foreach (var col in worksheet.ColumnsUsed(XLCellsUsedOptions.AllContents | XLCellsUsedOptions.MergedRanges))
                {
                    col.AdjustToContents();
                }

            }

            // The workbook is saved into memory and returned as bytes; no file is written.
            using (var stream = new MemoryStream())
            {
                wb.SaveAs(stream);
                return stream.ToArray();
            }
            }
        }

        /// <summary>
        /// Exports an arbitrary number of localizers into a single workbook worksheet. Cultures are written to the first row. Subsequent writes will be done below the first row.
        /// </summary>
        /// <param name="firstRow">First row of the worksheet to write the localisers to</param>
        /// <param name="localizers">ModelElementLocalizer implementations to write</param>
        public static void ExportToWorksheet(IXLRow firstRow, GenericKeysCollection localizers, bool writeCultureHeader = false)
        {
            // lets first get a unique list of all cultures that were found in any of the localizers in the collection
            var cultures = localizers.SelectMany(x => x.Value.Cultures).Distinct();

            if (writeCultureHeader)
            {
                // Culture headers begin at column B, leaving column A for the element path written
                // by the visitor.
                WriteCulturesToLine(firstRow.Cell(2), cultures);

                // Moving below the header keeps data from overwriting it; without a header, data
                // starts on firstRow.
                firstRow = firstRow.RowBelow();
            }

            // At this point, we can visit the collection elements and add them to the worksheet in a generic way
            localizers.Accept(new ExportVisitor(firstRow, cultures));

        }

        public static void ExportToWorksheet<T>(IXLRow firstRow, LocalizerCollection<T> localizers, bool writeCultureHeader = true) where T : ModelElementLocalizer
        {
            // lets first get a unique list of all cultures that were found in any of the localizers in the collection
            var cultures = DistinctCultureCollectVisitorHelper.GetCultures(localizers);

            if (writeCultureHeader)
            {
                WriteCulturesToLine(firstRow.Cell(2), cultures);

                firstRow = firstRow.RowBelow();
            }

            // At this point, we can visit the collection elements and add them to the worksheet in a generic way
            localizers.Accept(new ExportVisitor(firstRow, cultures));
        }



        private static void WriteCulturesToLine(IXLCell firstCell, IEnumerable<string> cultures)
        {
            var cultureCell = firstCell;
            foreach (var culture in cultures)
            {
                cultureCell.Style.Font.Bold = true;
                cultureCell.Value = culture;

                cultureCell = cultureCell.CellRight();
            }
        }


        class ExportVisitor : LocalizerVisitor
        {

            IXLRow currentRow;
            IEnumerable<string> cultures;

            /// <summary>
            /// Holds the names of the enclosing elements; each Visit push must be matched by its
            /// PostVisit pop or later paths carry stale names.
            /// </summary>
            Stack<string> elementStack = new Stack<string>();
            public ExportVisitor(IXLRow row, IEnumerable<string> cultures)
            {
                currentRow = row;
                this.cultures = cultures;
            }

            string CurrentElementPath
            {
                get
                {
                    return string.Join(" -> ", this.elementStack.Reverse().ToArray());
                }
            }

            public override void Visit(StringLocalizer stringLocalizer)
            {
                // Localizers without any culture are skipped entirely and take no row.
                if (stringLocalizer.Cultures.Any()) // don't print localizers without a localization
                {

                    // at this point we can start at the first column (A) to write a localized string for each culture. 
                    // If the particular localizer doesn't contain a localization to a particular culture, the cell will remain empty
                    var collNr = 1;

                    string rowTitle = CurrentElementPath;
                    // A top-level string has an empty path, so it is written without a leading
                    // separator, e.g. "Name" rather than " -> Name".
                    rowTitle = string.IsNullOrEmpty(rowTitle) ? rowTitle + stringLocalizer.TechnicalName : rowTitle + " -> " + stringLocalizer.TechnicalName;
                    currentRow.Cell(collNr++).Value = rowTitle;

                    // Cells are advanced even when a culture is missing so every text stays under
                    // its header column, leaving a gap.
                    foreach (var culture in cultures)
                    {
                        LocalizedString localized = null;
                        if (stringLocalizer.TryGetLocalization(culture, out localized))
                        {
                            currentRow.Cell(collNr).Value = localized.Text;
                        }
                        collNr++;
                    }
                    // we are finished with this element. Continue with the next row
                    currentRow = currentRow.RowBelow();
                }
            }

            public override void Visit(PermissionLocalizer permissionLocalizer) => elementStack.Push(permissionLocalizer.Name);
            public override void Visit(RelationLocalizer relationLocalizer) => elementStack.Push(relationLocalizer.Name);
            public override void Visit(LogicalRelationLocalizer logicalRelationLocalizer) => elementStack.Push(logicalRelationLocalizer.Name);
            public override void Visit(PropertyLocalizer propertyLocalizer) => elementStack.Push(propertyLocalizer.Name);
            public override void Visit(ValidationRuleLocalizer validationRuleLocalizer) => elementStack.Push(validationRuleLocalizer.Name);
            public override void Visit(EntityLocalizer entityLocalizer) => elementStack.Push(entityLocalizer.Name);
            public override void Visit(NamedSetDefinitionLocalizer namedSetDefinitionLocalizer) => elementStack.Push(namedSetDefinitionLocalizer.Name);
            public override void Visit(ActionLocalizer actionLocalizer) => elementStack.Push(actionLocalizer.Name);
            public override void Visit(EntityViewLocalizer entityViewLocalizer) => elementStack.Push(entityViewLocalizer.Name);


            public override void PostVisit(ActionLocalizer actionLocalizer) => elementStack.Pop();
            public override void PostVisit(EntityLocalizer entityLocalizer) => elementStack.Pop();
            public override void PostVisit(EntityViewLocalizer entityViewLocalizer) => elementStack.Pop();
            public override void PostVisit(LogicalRelationLocalizer logicalRelationLocalizer) => elementStack.Pop();
            public override void PostVisit(PropertyLocalizer propertyLocalizer) => elementStack.Pop();
            public override void PostVisit(RelationLocalizer relationLocalizer) => elementStack.Pop();
            public override void PostVisit(NamedSetDefinitionLocalizer namedSetDefinitionLocalizer) => elementStack.Pop();
            public override void PostVisit(PermissionLocalizer permissionLocalizer) => elementStack.Pop();
            public override void PostVisit(ValidationRuleLocalizer validationRuleLocalizer) => elementStack.Pop();

        }
    }
}
