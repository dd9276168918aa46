using System;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Cell logic shared by the lists and forms: the specific cell a model member is shown in, the model
    /// member a filter parameter cell stands for, and the values of mandatory/visible flags.
    /// </summary>
    public static class CellUtils
    {
        /// <summary>
        /// The cell of the member's kind (a date property gives a DateCell, a relation a RelationCell, ...)
        /// carrying the settings of the given bound cell; the cell itself when neither member is known.
        /// </summary>
        public static BoundCell DeriveSpecificCellType(BoundCell cell, ModelProperty modelProperty, RelationBase relation)
        {
            if (relation != null)
            {
                return cell.Clone<RelationCell>();
            }

            if (modelProperty is FileProperty)
            {
                var fileCell = cell.Clone<FileCell>();
                PrepareFileCell(fileCell, (FileProperty)modelProperty);
                return fileCell;
            }

            if (modelProperty is BinaryProperty)
            {
                return cell.Clone<BinaryCell>();
            }

            if (modelProperty is DateProperty && !(modelProperty is DateTimeProperty))
            {
                return cell.Clone<DateCell>();
            }

            return modelProperty == null ? cell : DeriveCellFromClrType(cell, modelProperty.DataType);
        }

        /// <summary>
        /// Fills the file name, type and size expressions and the upload limits of a file cell from its
        /// property, where the cell does not set them itself. "=Current.Document" with the file name column
        /// "FileName" gives "=Current.FileName".
        /// </summary>
        public static void PrepareFileCell(FileCell fileCell, FileProperty fileProperty)
        {
            var content = fileCell.Content ?? string.Empty;
            var path = content.Substring(0, content.LastIndexOf('.') + 1);
            if (path.Length == 0)
            {
                path = "=Current.";
            }

            if (string.IsNullOrEmpty(fileCell.FileName) && !string.IsNullOrEmpty(fileProperty.FileNameColumn))
            {
                fileCell.FileName = path + fileProperty.FileNameColumn;
            }

            if (string.IsNullOrEmpty(fileCell.FileMimeType) && !string.IsNullOrEmpty(fileProperty.FileMimeTypeColumn))
            {
                fileCell.FileMimeType = path + fileProperty.FileMimeTypeColumn;
            }

            if (string.IsNullOrEmpty(fileCell.FileSize) && !string.IsNullOrEmpty(fileProperty.FileSizeColumn))
            {
                fileCell.FileSize = path + fileProperty.FileSizeColumn;
            }

            if (fileCell.AllowedExtensions == null && fileProperty.AllowedExtensions != null)
            {
                fileCell.AllowedExtensions = new System.Collections.Generic.List<string>(fileProperty.AllowedExtensions).ToArray();
            }

            if (fileCell.AllowedMimeTypes == null && fileProperty.AllowedMimeTypes != null)
            {
                fileCell.AllowedMimeTypes = new System.Collections.Generic.List<string>(fileProperty.AllowedMimeTypes).ToArray();
            }

            if (!fileCell.MaxFileSizeInKB.HasValue && fileProperty.MaxFileSizeInKB > 0)
            {
                fileCell.MaxFileSizeInKB = (int)fileProperty.MaxFileSizeInKB;
            }
        }

        /// <summary>
        /// A new (not persisted) property for values of the given CLR type: text for anything not
        /// numeric, boolean, date, guid or binary.
        /// </summary>
        public static ModelProperty DervicePropertyFromClrType(Type clrType)
        {
            var type = Nullable.GetUnderlyingType(clrType) ?? clrType;
            if (type == typeof(bool))
            {
                return new BooleanProperty();
            }

            if (type == typeof(DateTime))
            {
                return new DateTimeProperty();
            }

            if (type == typeof(Guid))
            {
                return new GuidProperty();
            }

            if (type == typeof(byte[]))
            {
                return new BinaryProperty();
            }

            return IsNumeric(type) ? (ModelProperty)new NumericProperty() : new TextProperty();
        }

        /// <summary>
        /// The model member a filter parameter cell (FilterParameterName set, no entity member behind it)
        /// stands for: a relation named "USR_" + parameter name for a relation cell, else a property named
        /// after the parameter, of the cell's kind. Mandatory cells give members that are not nullable.
        /// </summary>
        public static void DerivePropertyOrRelationFromCell(IDataContext dataContext, BoundCell cell, out ModelProperty property, out Relation relation)
        {
            property = null;
            relation = null;
            var isNullable = !EvaluateBooleanExpression(dataContext, cell.FilterIsMandatory);

            if (cell is RelationCellBase)
            {
                relation = new Relation
                {
                    Name = "USR_" + cell.FilterParameterName,
                    InvariantFriendlyName = cell.Header ?? cell.FilterParameterName,
                    PersistBehavior = PersistBehavior.None,
                    IsNullable = isNullable
                };
                return;
            }

            if (cell is DateTimeCell)
            {
                property = new DateTimeProperty();
            }
            else if (cell is DateCell)
            {
                property = new DateProperty();
            }
            else
            {
                property = DervicePropertyFromClrType(cell.DataType ?? typeof(string));
            }

            property.Name = cell.FilterParameterName;
            property.InvariantFriendlyName = cell.Header ?? cell.FilterParameterName;
            property.PersistBehavior = PersistBehavior.None;
            property.IsNullable = isNullable;
        }

        /// <summary>
        /// The value of a flag given as "True"/"False" or as an expression ("=..."), evaluated in the
        /// environment of the data context when there is one; empty or unreadable text is false.
        /// </summary>
        public static bool EvaluateBooleanExpression(IDataContext dataContext, string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return false;
            }

            if (expression.StartsWith("="))
            {
                return dataContext == null
                    ? ExpressionCompiler.Evaluate<bool>(expression.Substring(1))
                    : ExpressionCompiler.Evaluate<bool>(expression.Substring(1), dataContext.Environment);
            }

            bool value;
            return bool.TryParse(expression, out value) && value;
        }

        private static BoundCell DeriveCellFromClrType(BoundCell cell, Type clrType)
        {
            var type = Nullable.GetUnderlyingType(clrType) ?? clrType;
            if (type == typeof(bool))
            {
                return cell.Clone<BooleanCell>();
            }

            if (type == typeof(DateTime))
            {
                return cell.Clone<DateTimeCell>();
            }

            if (type == typeof(Guid))
            {
                return cell.Clone<GuidCell>();
            }

            if (type == typeof(byte[]))
            {
                return cell.Clone<BinaryCell>();
            }

            return IsNumeric(type) ? (BoundCell)cell.Clone<NumericCell>() : cell.Clone<TextCell>();
        }

        private static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
