/*
 * Supplies completion items for the editor's XAML-like layout markup: element names for children
 * of List, Form, Tab and Section, and attribute names for elements whose name ends in "Cell".
 * GetTagCompletions first calls FindParentingNodeType to rebuild the chain of open elements up to
 * the caret with a regex scan. It then picks items by the innermost element, and for cells also by
 * the outermost one, combining the static tables with GetCellSpecificCompletions. IsWithinNode is
 * a separate check that callers use to tell whether the caret sits inside an unfinished tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DaldaVia.Windows.Controls.Editor
{
    public class XAMLCodeCompletion
    {
        /// <summary>
        /// Offered as child elements for both List and Section; callers receive this shared array
        /// instance itself.
        /// </summary>
        public static readonly CodeCompletionData[] ListColumnNodes = new CodeCompletionData[]{
                new CodeCompletionData("DateTimeCell"),
                new CodeCompletionData("DurationCell"),
                new CodeCompletionData("FileCell"),
                new CodeCompletionData("GuidCell"),
                new CodeCompletionData("MultiLanguageTextCell"),
                new CodeCompletionData("NumericCell"),
                new CodeCompletionData("RadioButtonCell"),
                new CodeCompletionData("RefreshModelCell"),
                new CodeCompletionData("RelationCell"),
                new CodeCompletionData("StackedDataBarCell"),
                new CodeCompletionData("TextCell"),
                new CodeCompletionData("UrlCell"),
                new CodeCompletionData("BinaryCell"),
                new CodeCompletionData("BooleanCell"),
                new CodeCompletionData("BoundCell"),
                new CodeCompletionData("BulletGraphCell"),
                new CodeCompletionData("DataBarCell"),
                new CodeCompletionData("DateCell")
                };

        /// <summary>
        /// DateTimeCell reuses the DateCell list and appends ShowTime. Any other name, including
        /// null or a cell with no extra attributes, yields an empty array rather than null, so
        /// callers can concatenate onto it.
        /// </summary>
        public static CodeCompletionData[] GetCellSpecificCompletions(string cellType)
        {
            switch (cellType)
            {
                case "DateTimeCell":
                    return GetCellSpecificCompletions("DateCell").Concat(new CodeCompletionData[]{
                        new CodeCompletionData("ShowTime")
                    }).ToArray();
                case "FileCell":
                    return new CodeCompletionData[]{
                        new CodeCompletionData("AllowedMimeTypes"),
                        new CodeCompletionData("AllowedExtensions"),
                        new CodeCompletionData("FileName"),
                        new CodeCompletionData("FileMimeType"),
                        new CodeCompletionData("FileSize"),
                        new CodeCompletionData("ShowFileName"),
                        new CodeCompletionData("ShowFileSize"),
                        new CodeCompletionData("ShowIcon"),
                        new CodeCompletionData("MaxFileSizeInKB")
                    };
                case "NumericCell":
                    return new CodeCompletionData[] {
                        new CodeCompletionData("NumberFormatPattern")
                    };
                case "RelationCell":
                    return new CodeCompletionData[] {
                        new CodeCompletionData("LookupCondition"),
                        new CodeCompletionData("ShowListAllowed")
                    };
                case "TextCell":
                    return new CodeCompletionData[] {
                        new CodeCompletionData("Height"),
                        new CodeCompletionData("MaxLength")
                    };
                case "UrlCell":
                    return new CodeCompletionData[] {
                        new CodeCompletionData("Height"),
                        new CodeCompletionData("MaxLength")
                    }; 
                case "BulletGraphCell":
                    return new CodeCompletionData[]{
                        new CodeCompletionData("ComparativeValue"),
                        new CodeCompletionData("ProjectedValue"),
                        new CodeCompletionData("ProjectedValueBrush"),
                        new CodeCompletionData("Value"),
                        new CodeCompletionData("ValueBrush")
                    };            
                case "DataBarCell":
                    return new CodeCompletionData[]{
                        new CodeCompletionData("NegativeValueBrush"),
                        new CodeCompletionData("Tooltip"),
                        new CodeCompletionData("Value"),
                        new CodeCompletionData("ValueBrush")
                    };
                case "DateCell":
                    return new CodeCompletionData[]{
                        new CodeCompletionData("Condition"),
                        new CodeCompletionData("DateSelectionMode"),
                        new CodeCompletionData("DateTimeFormatPattern"),
                        new CodeCompletionData("DefaultDate"),
                        new CodeCompletionData("List"),
                        new CodeCompletionData("ListDateProperty")
                    };

                default:
                    return new CodeCompletionData[0];
            }
        }

        public static readonly CodeCompletionData[] GenericCellAttributes = new CodeCompletionData[] {
            new CodeCompletionData("Header"),
            new CodeCompletionData("Foreground"),
            new CodeCompletionData("Background"),
            new CodeCompletionData("MinWidth"),
            new CodeCompletionData("MaxWidth"),
            new CodeCompletionData("Width"),
            new CodeCompletionData("IsVisible"),
            new CodeCompletionData("IsEnabled"),
            new CodeCompletionData("IsReadOnly")
                };

        /// <summary>
        /// Added only for cells whose outermost element is List.
        /// </summary>
        public static readonly CodeCompletionData[] ListCellAttributes = new CodeCompletionData[] {
            new CodeCompletionData("AggregateFunction"),
            new CodeCompletionData("IsColumnVisible"),
                };

        /// <summary>
        /// Added only for cells whose outermost element is Form.
        /// </summary>
        public static readonly CodeCompletionData[] FormCellAttributes = new CodeCompletionData[] {
            new CodeCompletionData("ColSpan"),
            new CodeCompletionData("RowSpan")
                };

        /// <summary>
        /// Added for cells under both List and Form roots.
        /// </summary>
        public static readonly CodeCompletionData[] BoundCellAttributes = new CodeCompletionData[] {
            new CodeCompletionData("Content"),
            new CodeCompletionData("DefaultValue")
                };

        /// <summary>
        /// Added only when List.Filter appears somewhere in the element chain of a List-rooted
        /// cell.
        /// </summary>
        public static readonly CodeCompletionData[] BoundCellFilterAttributes = new CodeCompletionData[] {
            new CodeCompletionData("FilterIgnorePathInQuery"),
            new CodeCompletionData("FilterIsMandatory"),
            new CodeCompletionData("FilterOperator"),
            new CodeCompletionData("FilterParameterName"),
            new CodeCompletionData("FilterPath")
                };

        /// <summary>
        /// Returns null when no element encloses the caret or the innermost one is not handled,
        /// which CodeEditor treats as no popup. Example: text "&lt;List&gt;&lt;TextCell &gt;" with
        /// the caret after the space (offset 16) gives the chain ["List", "TextCell"]. The result
        /// is AggregateFunction, Content, DefaultValue, Height, IsColumnVisible and MaxLength.
        /// </summary>
        public static CodeCompletionData[] GetTagCompletions(string currentText, int caretPosition, string textInserted)
        {
            var nodes = FindParentingNodeType(currentText, caretPosition, textInserted);
            if (nodes != null && nodes.Any()) {
                var nodeToComplete = nodes.Last();
                switch (nodeToComplete)
                {
                    case "List":
                        return ListColumnNodes;
                    case "Form":
                        return new CodeCompletionData[] {
                            new CodeCompletionData("Tab")
                        };
                    case "Section":
                        return ListColumnNodes;
                    case "Tab":
                        return new CodeCompletionData[] {
                            new CodeCompletionData("Section")
                        };
                    default:
                        // Cells nested directly or through Tab and Section are handled alike. Only
                        // the root element, List or Form, changes the attribute set, and any other
                        // root falls through to null.
                        if (nodeToComplete.EndsWith("Cell"))
                        {
                            if (nodes.First()=="List") {
                                IEnumerable<CodeCompletionData> cellAttributes = ListCellAttributes.Concat(BoundCellAttributes);
                                if (nodes.Contains("List.Filter")) {
                                    cellAttributes = cellAttributes.Concat(BoundCellFilterAttributes);
                                }
                                // Sorted by Text so specific and shared attributes appear as one
                                // alphabetical list.
                                return GetCellSpecificCompletions(nodeToComplete).Concat(cellAttributes).OrderBy(x => x.Text).ToArray();
                            }
                            else if (nodes.First() == "Form")
                            {
                                IEnumerable<CodeCompletionData> cellAttributes = FormCellAttributes.Concat(BoundCellAttributes);
                                return GetCellSpecificCompletions(nodeToComplete).Concat(cellAttributes).OrderBy(x => x.Text).ToArray();
                            }
                        }
                        break;
                }

            }
            return null;
        }

        /// <summary>
        /// Returns element names from outermost to innermost, ending with the tag that contains the
        /// caret if there is one. A match needs at least two characters between '&lt;' and '&gt;',
        /// so "&lt;a&gt;" is skipped, and a match may run across lines.
        /// </summary>
        public static string[] FindParentingNodeType(string currentText, int caretPosition, string textInserted) {
            var matches = Regex.Matches(currentText, @"<[\w|/]+[^>]+>");
            var nodes = new Stack<string>();
            foreach (Match match in matches.Cast<Match>())
            {
                // A self-closing tag counts as both start and end, so it neither pushes nor pops.
                // A closing tag pops whatever is on top without comparing names.
                var start = match.Value.StartsWith("<") && !match.Value.StartsWith("</");
                bool end = match.Value.StartsWith("</") || match.Value.EndsWith("/>");
                // Tags ending strictly before the caret rebuild the stack, and a tag ending
                // exactly at the caret is treated as containing it. Example: in "<List><" with the
                // caret at 7, "<List>" ends at 6 and is pushed, the lone '<' matches nothing, and
                // the chain is ["List"].
                if (match.Index + match.Length < caretPosition)
                {
                    if (start && !end)
                        nodes.Push(match.Value);
                    else if (end && !start && nodes.Any()) nodes.Pop();
                }
                else if (match.Index <= caretPosition && match.Index+match.Length >= caretPosition)
                {
                    // The tag under the caret is kept even when it is a closing or self-closing
                    // one, and scanning stops because later tags cannot be its parents.
                    nodes.Push(match.Value);
                    break;
                }
            }
            var nodeNames = new List<string>();
            while (nodes.Any())
            {
                // Takes the first run of word characters and dots, so "</X>" yields "X" and a
                // dotted name such as "List.Filter" is kept whole.
                Match pop = Regex.Match(nodes.Pop(), @"[\w.]+");

                if (pop.Success)
                {
                    nodeNames.Add(pop.Value);
                }
            }
            // Popping yields the innermost name first, so reversing puts the root at index 0,
            // where GetTagCompletions reads it with First().
            nodeNames.Reverse();

            return nodeNames.ToArray();
        }

        /// <summary>
        /// Counts '&lt;' and '&gt;' before the caret, and a positive difference means an unclosed
        /// tag. For "&lt;List&gt;&lt;TextCell " with the caret at 16 there are 2 and 1, giving
        /// true, while caret 0 gives false. Angle brackets inside attribute values are counted too.
        /// </summary>
        public static bool IsWithinNode(string text, int caretPosition)
        {
            string substring = text.Substring(0, caretPosition);
            var open = substring.Count(x => x == '<');
            var close = substring.Count(x => x == '>');
            return open - close > 0;
        }
    }

}
