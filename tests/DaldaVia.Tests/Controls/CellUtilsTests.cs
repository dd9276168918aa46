/*
 * Checks CellUtils' conversions. A generic BoundCell becomes the cell type matching its model
 * property and keeps its content, header, mandatory flag, default, filter settings and span. A
 * file cell gets name, type and size expressions built from its property's column names. A filter
 * parameter cell maps back to a property or a relation, and mandatory flags are read as text or
 * evaluated as expressions. Each test passes null for the first or third argument, so none needs a
 * data context.
 */
using System;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using Xunit;

namespace DaldaVia.Tests.Controls
{
    /// <summary>
    /// The cells lists and forms show model members in, and the members filter parameter cells stand for.
    /// </summary>
    public class CellUtilsTests
    {
        [Theory]
        [InlineData(typeof(DateProperty), typeof(DateCell))]
        [InlineData(typeof(DateTimeProperty), typeof(DateTimeCell))]
        [InlineData(typeof(NumericProperty), typeof(NumericCell))]
        [InlineData(typeof(BooleanProperty), typeof(BooleanCell))]
        [InlineData(typeof(GuidProperty), typeof(GuidCell))]
        [InlineData(typeof(TextProperty), typeof(TextCell))]
        [InlineData(typeof(BinaryProperty), typeof(BinaryCell))]
        public void ABoundCellBecomesTheCellOfItsPropertyKeepingItsSettings(Type propertyType, Type cellType)
        {
            var cell = new BoundCell { Content = "=Current.Value", Header = "Value", IsMandatory = true };
            // The property is a fresh default instance of the given type; only its type chooses
            // the cell.
            var derived = CellUtils.DeriveSpecificCellType(cell, (ModelProperty)Activator.CreateInstance(propertyType), null);

            Assert.IsType(cellType, derived);
            Assert.Equal("=Current.Value", derived.Content);
            Assert.Equal("Value", derived.Header);
            Assert.True(derived.IsMandatory);
        }

        [Fact]
        public void ADerivedCellKeepsItsDefaultFilterAndSpan()
        {
            var cell = new BoundCell { Content = "=Current.Amount", DefaultValue = "1", FilterPath = "Current.Amount", FilterOperator = ">=", FilterParameterName = "Limit", FilterIsMandatory = "True", ColSpan = 2 };
            var derived = CellUtils.DeriveSpecificCellType(cell, new NumericProperty(), null);

            Assert.Equal("1", derived.DefaultValue);
            Assert.Equal("Current.Amount", derived.FilterPath);
            Assert.Equal(">=", derived.FilterOperator);
            Assert.Equal("Limit", derived.FilterParameterName);
            Assert.Equal("True", derived.FilterIsMandatory);
            Assert.Equal(2, derived.ColSpan);
        }

        [Fact]
        public void AFileCellTakesTheNameTypeAndSizeMembersOfItsProperty()
        {
            var property = new FileProperty { FileNameColumn = "DocumentName", FileMimeTypeColumn = "DocumentType", FileSizeColumn = "DocumentSize", MaxFileSizeInKB = 512 };
            // The content names the file member; the file member expressions below come from that
            // path.
            var cell = (FileCell)CellUtils.DeriveSpecificCellType(new BoundCell { Content = "=Current.Contract.Document" }, property, null);

            // The last member of "=Current.Contract.Document" is replaced by each column name from
            // the property, keeping the "Current.Contract." prefix.
            Assert.Equal("=Current.Contract.DocumentName", cell.FileName);
            Assert.Equal("=Current.Contract.DocumentType", cell.FileMimeType);
            Assert.Equal("=Current.Contract.DocumentSize", cell.FileSize);
            // The size limit is copied from the property's MaxFileSizeInKB.
            Assert.Equal(512, cell.MaxFileSizeInKB);

            var own = new FileCell { Content = "=Current.Document", FileName = "=Current.Title" };
            // A FileName already set on the cell is kept rather than derived from the property.
            CellUtils.PrepareFileCell(own, property);
            Assert.Equal("=Current.Title", own.FileName);
        }

        [Fact]
        public void AFilterParameterCellStandsForAPropertyOrARelationNamedAfterTheParameter()
        {
            ModelProperty property;
            Relation relation;
            // FilterIsMandatory "True" makes the derived property non-nullable; the Limit cell
            // below has no flag, so its property is nullable.
            CellUtils.DerivePropertyOrRelationFromCell(null, new DateCell { FilterParameterName = "From", FilterIsMandatory = "True" }, out property, out relation);
            Assert.IsType<DateProperty>(property);
            Assert.Equal("From", property.Name);
            Assert.False(property.IsNullable);
            Assert.Null(relation);

            CellUtils.DerivePropertyOrRelationFromCell(null, new NumericCell { FilterParameterName = "Limit" }, out property, out relation);
            Assert.IsType<NumericProperty>(property);
            Assert.True(property.IsNullable);

            CellUtils.DerivePropertyOrRelationFromCell(null, new RelationCell { FilterParameterName = "Customer", Header = "Customer" }, out property, out relation);
            Assert.Null(property);
            // A relation cell gives no property and a relation named "USR_" plus Customer.
            Assert.Equal("USR_Customer", relation.Name);
        }

        /// <summary>
        /// Text counts as true only when it reads as a boolean true, so "yes" and null give false;
        /// text starting with "=" is evaluated as an expression, so "1 = 1" gives true.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData("True", true)]
        [InlineData("false", false)]
        [InlineData("yes", false)]
        [InlineData("=1 = 1", true)]
        [InlineData("=1 = 2", false)]
        public void MandatoryFlagsAreReadAsTextOrEvaluated(string expression, bool expected)
        {
            Assert.Equal(expected, CellUtils.EvaluateBooleanExpression(null, expression));
        }
    }
}
