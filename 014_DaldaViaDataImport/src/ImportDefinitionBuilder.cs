/*
 * Derives import definitions from a data model in two directions. BuildDefinition takes an
 * existing preview workbook and matches each sheet to an entity and each column to a property or
 * relation. BuildDefinitionAndTemplateForEntity starts from chosen entities instead and produces
 * both a definition and an empty preview workbook with one sheet per entity. All name matching is
 * exact and case-sensitive against an item's name, non-prefixed name, invariant friendly name and,
 * when a localizer is given, its friendly name in the current UI culture. Sheet names go through
 * SanitizeWorksheetName both when generated and when matched, so a generated template maps back to
 * the same entity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// These helpers test whether a value of the property's DataType can be assigned to string or
    /// to the nullable form of DateTime, Guid, bool or decimal.
    /// </summary>
    internal static class ExtensionMethods
    {
        public static bool IsText(this ModelProperty property)
        {
            return typeof(string).IsAssignableFrom(property.DataType);
        }

        public static bool IsDateTime(this ModelProperty property)
        {
            return typeof(DateTime?).IsAssignableFrom(property.DataType);
        }

        public static bool IsGuid(this ModelProperty property)
        {
            return typeof(Guid?).IsAssignableFrom(property.DataType);
        }

        public static bool IsBoolean(this ModelProperty property)
        {
            return typeof(bool?).IsAssignableFrom(property.DataType);
        }

        public static bool IsNumeric(this ModelProperty property)
        {
            return typeof(decimal?).IsAssignableFrom(property.DataType);
        }
    }

    public class ImportDefinitionBuilder
    {
        public static ImportBookDefinition BuildDefinition(PreviewWorkbook workbook, Model model, NameLocalizer localizer)
        {
            var tcDef = new ImportBookDefinition();

            foreach (var previewSheet in workbook.Worksheets)
            {
                ModelEntityBase targetModelEntity;
                // Column names keep the sheet's column order, and BuildColumnMappings produces its
                // mappings in that order.
                var columnNames = previewSheet.Columns.Select(c => c.Name).ToArray();
                if (TryFindMatchingEntity(previewSheet.Name, columnNames, model, localizer, out targetModelEntity))
                {
                    var sheetDef = new ImportSheetDefinition()
                    {
                        SourceWorksheetName = previewSheet.Name,
                        Columns = new ObservableCollection<ImportColumnDefinition>(BuildColumnMappings(columnNames, targetModelEntity, localizer)),
                        TargetModelEntityName = targetModelEntity.Name
                    };

                    // Only a column named exactly "Status" becomes the status column;
                    // BuildColumnMappings also skips it when it matches no property.
                    var statusColumn = previewSheet.Columns.FirstOrDefault(x => x.Name == "Status");
                    if (statusColumn != null)
                    {
                        sheetDef.StatusColumnName = statusColumn.Name;
                    }

                    tcDef.Sheets.Add(sheetDef);
                }
                else
                {
                    // An unmatched sheet still gets a definition with no columns and an empty
                    // target, so the book has one sheet entry per worksheet, in workbook order.
                    tcDef.Sheets.Add(new ImportSheetDefinition()
                    {
                        SourceWorksheetName = previewSheet.Name,
                        Columns = new ObservableCollection<ImportColumnDefinition>(),
                        TargetModelEntityName = string.Empty
                    });
                }
            }

            return tcDef;
        }

        public static bool TryFindMatchingEntity(string worksheetName, string[] columnNames, Model model, NameLocalizer localizer, out ModelEntityBase matchingEntity)
        {
            // The first entity in model order that matches wins. Within each entity the raw names
            // are checked first, then the sanitized localized name, then the sanitized invariant
            // friendly name. For example, the friendly name "Orders/Returns" matches a sheet named
            // "OrdersReturns".
            foreach (var me in model.Entities)
            {
                if (worksheetName == me.Name
                    || worksheetName == me.NonPrefixedName)
                {
                    matchingEntity = me;
                    return true;
                }

                if (localizer != null)
                {
                    if (worksheetName == SanitizeWorksheetName(localizer.GetLocalizedFriendlyName(me, CultureInfo.CurrentUICulture)))
                    {
                        matchingEntity = me;
                        return true;
                    }
                }

                if (worksheetName == SanitizeWorksheetName(me.InvariantFriendlyName))
                {
                    matchingEntity = me;
                    return true;
                }
            }

            matchingEntity = null;
            return false;
        }

        public static ModelEntityBase[] FindPotentialPropertyMatches(string[] columnNames, Model model)
        {
            return new ModelEntityBase[] { };
        }

        public static ImportColumnDefinition[] BuildColumnMappings(string[] sourceColumnNames, ModelEntityBase targetModelEntity, NameLocalizer localizer)
        {
            var mappings = new List<ImportColumnDefinition>();

            foreach (var sourceName in sourceColumnNames)
            {
                ImportColumnDefinition columnMapping;
                // Each source column yields at most one mapping, so two columns with the same name
                // give two identical mappings.
                if (TryFindMatchingPropertyOrRelation(sourceName, targetModelEntity, localizer, out columnMapping))
                {
                    mappings.Add(columnMapping);
                }
                else
                {
                    // An unmatched "Status" column is dropped because BuildDefinition records it
                    // as the status column; a "Status" column that does match a property is still
                    // mapped.
                    if (sourceName != "Status")
                    {
                        // Unmatched columns are kept with an empty target so they stay visible for
                        // manual mapping.
                        mappings.Add(new ImportColumnDefinition()
                        {
                            SourceColumnName = sourceName,
                            TargetPropertyName = string.Empty,
                            RelationMatchPath = string.Empty
                        });
                    }
                }
            }

            // Adds placeholder mappings with no source for required properties that no column
            // covers: those that are not calculated, not nullable and have no default value
            // expression. Because each property is checked against the list as it grows, no
            // property is added twice.
            foreach (var targetModelProperty in targetModelEntity.Properties
                .Where(x => mappings.All(y => y.TargetPropertyName != x.Name)))
            {
                if (targetModelProperty == null) continue;
                if (targetModelProperty is CalculatedProperty) continue;
                if (targetModelProperty.IsNullable) continue;
                if (targetModelProperty.HasDefaultValueExpression) continue;

                mappings.Add(new ImportColumnDefinition()
                {
                    SourceColumnName = string.Empty,
                    TargetPropertyName = targetModelProperty.Name,
                    RelationMatchPath = string.Empty
                });
            }

            // Required relations get the same treatment, and their match path points at the
            // target's default display property, as in TryFindMatchingPropertyOrRelation.
            foreach (var targetModelRelation in targetModelEntity.Relations
                .Where(x => mappings.All(y => y.TargetPropertyName != x.Name)))
            {
                if (targetModelRelation == null) continue;
                if (targetModelRelation.IsNullable) continue;
                if (targetModelRelation.HasDefaultValueExpression) continue;

                mappings.Add(new ImportColumnDefinition()
                {
                    SourceColumnName = string.Empty,
                    TargetPropertyName = targetModelRelation.Name,
                    RelationMatchPath = "." + targetModelRelation.Target.DefaultDisplayPropertyName
                });
            }

            return mappings.ToArray();
        }

        public static bool TryFindMatchingPropertyOrRelation(string sourceName, ModelEntityBase targetModelEntity, NameLocalizer localizer, out ImportColumnDefinition matchingColumn)
        {
            // Properties are searched before relations, and calculated properties are never
            // matched. A column name is compared without sanitizing, because columns are not
            // subject to sheet-name limits.
            foreach (var mp in targetModelEntity.Properties.Where(x => !(x is CalculatedProperty)))
            {
                if (sourceName == mp.Name
                    || sourceName == mp.NonPrefixedName
                    || sourceName == mp.InvariantFriendlyName
                    || (localizer != null && sourceName == localizer.GetLocalizedFriendlyName(mp, CultureInfo.CurrentUICulture)))
                {
                    matchingColumn = new ImportColumnDefinition()
                    {
                        SourceColumnName = sourceName,
                        TargetPropertyName = mp.Name,
                        RelationMatchPath = string.Empty
                    };
                    return true;
                }
            }

            foreach (var mr in targetModelEntity.Relations)
            {
                if (sourceName == mr.Name ||
                    sourceName == mr.NonPrefixedName ||
                    sourceName == mr.InvariantFriendlyName ||
                    (localizer != null && sourceName == localizer.GetLocalizedFriendlyName(mr, CultureInfo.CurrentUICulture)))
                {
                    // If the target's default display property is "Name", the path becomes
                    // ".Name", and NonPrefixedRelationMatchPath turns that back into "Name".
                    matchingColumn = new ImportColumnDefinition()
                    {
                        SourceColumnName = sourceName,
                        TargetPropertyName = mr.Name,
                        RelationMatchPath = "." + mr.Target.DefaultDisplayPropertyName
                    };
                    return true;
                }
            }

            matchingColumn = null;
            return false;
        }

        public static void BuildDefinitionAndTemplateForEntity(ModelEntityBase[] targetEntities, NameLocalizer localizer, out ImportBookDefinition definition, out PreviewWorkbook previewWorkbook)
        {
            // Entities are put in the order that Model.GetModelEntitiesInOrder returns, with the
            // predicate only accepting entities from the given array.
            var ordered = OrderByRelations(targetEntities);
            definition = new ImportBookDefinition();
            var previewWorksheets = new List<PreviewWorksheet>();

            foreach (var modelEntity in ordered)
            {
                var importSheet = new ImportSheetDefinition();

                if (localizer != null)
                {
                    // The sheet name is sanitized the same way TryFindMatchingEntity sanitizes
                    // before comparing, so the template's sheet maps back to this entity under the
                    // same localizer and culture.
                    importSheet.SourceWorksheetName = SanitizeWorksheetName(localizer.GetLocalizedFriendlyName(modelEntity, CultureInfo.CurrentUICulture));
                }
                else
                {
                    importSheet.SourceWorksheetName = SanitizeWorksheetName(modelEntity.InvariantFriendlyName);
                }

                importSheet.TargetModelEntityName = modelEntity.Name;

                var previewColumns = new List<PreviewColumn>();

                foreach (var mp in modelEntity.Properties.Where(x => !(x is CalculatedProperty)))
                {
                    string localizedFriendlyName = null;
                    if (localizer != null)
                    {
                        localizedFriendlyName = localizer.GetLocalizedFriendlyName(mp, CultureInfo.CurrentUICulture);
                    }
                    else
                    {
                        localizedFriendlyName = mp.InvariantFriendlyName;
                    }

                    // The source column name is the unsanitized friendly name, which is one of the
                    // forms TryFindMatchingPropertyOrRelation accepts.
                    importSheet.Columns.Add(new ImportColumnDefinition()
                    {
                        TargetPropertyName = mp.Name,
                        SourceColumnName = localizedFriendlyName
                    });

                    // Template columns carry no sample values; property columns keep the
                    // property's data type.
                    previewColumns.Add(new PreviewColumn(localizedFriendlyName, new string[] { }, mp.DataType));
                }

                foreach (var mr in modelEntity.Relations)
                {
                    string localizedFriendlyName = null;
                    if (localizer != null)
                    {
                        localizedFriendlyName = localizer.GetLocalizedFriendlyName(mr, CultureInfo.CurrentUICulture);
                    }
                    else
                    {
                        localizedFriendlyName = mr.InvariantFriendlyName;
                    }

                    importSheet.Columns.Add(new ImportColumnDefinition()
                    {
                        TargetPropertyName = mr.Name,
                        SourceColumnName = localizedFriendlyName,
                        RelationMatchPath = "." + mr.Target.DefaultDisplayPropertyName
                    });

                    // Relation columns get a null data type.
                    previewColumns.Add(new PreviewColumn(localizedFriendlyName, new string[] { }, null));
                }

                definition.Sheets.Add(importSheet);

                // A "Status" column is added only if no property or relation already has that
                // friendly name. If one does, StatusColumnName stays unset and that column is
                // treated as data.
                if (!previewColumns.Any(x => x.Name == "Status"))
                {
                    previewColumns.Add(new PreviewColumn("Status", new string[] { }, null));

                    importSheet.StatusColumnName = "Status";
                }

                var previewWorksheet = new PreviewWorksheet(importSheet.SourceWorksheetName, previewColumns);
                previewWorksheets.Add(previewWorksheet);
            }

            previewWorkbook = new PreviewWorkbook(previewWorksheets);
        }

        public static ModelEntityBase[] OrderByRelations(ModelEntityBase[] sourceEntities)
        {
            return Model.GetModelEntitiesInOrder(
                sourceEntities,
                me => sourceEntities.Contains(me)
            ).ToArray();
        }

        public static string SanitizeWorksheetName(string sourceName)
        {
            // Removes each of the characters : \ / ? * [ ]; for example, "Sales/Returns [A]"
            // becomes "SalesReturns A".
            var unsupportedCharactersRegEx = @":|\\|\/|\?|\*|\[|\]";
            // Regex.Replace throws on a null input, so a null name fails here instead of reaching
            // the length check.
            sourceName = Regex.Replace(sourceName, unsupportedCharactersRegEx, "");

            var maxLength = 31;
            // The cut is made after the characters are removed, so removed characters do not count
            // toward the 31; a 40-character clean name keeps its first 31 characters.
            if (sourceName.Length > maxLength)
            {
                sourceName = sourceName.Substring(0, maxLength);
            }

            return sourceName;
        }
    }
}
