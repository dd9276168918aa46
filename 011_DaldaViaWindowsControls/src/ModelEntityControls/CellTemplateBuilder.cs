/*
 * Resolves a view cell definition against the data model and turns it into XAML DataTemplates for
 * display, editing and footers. The static Create entry points resolve the bound field path on the
 * entity and fill cell defaults such as header, mandatory flag and max length. They then pick a
 * concrete builder through the exported mappings or the built-in mapping, and settle read-only
 * state, the required-field background and the hyperlink foreground on the cell. Subclasses supply
 * the inner XAML, which the base class wraps in a DataTemplate with a fixed set of namespace
 * prefixes and parses with XamlReader. BuildControlProperty and its helpers turn cell attribute
 * values, either literals or "=" expressions, into XAML attribute text.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Data;
using DaldaVia.UI.Common.Converters;
using System.Text.RegularExpressions;
using DaldaVia.Data;
using System.ComponentModel;
using DaldaVia.Data.Localization;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using ExpressionConverter = DaldaVia.UI.Common.Converters.ExpressionConverter;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Base for one builder per cell kind. The template methods read Cell, ReadOnly, ModelEntity
    /// and DataContextConnectionName, so a builder must come from Create (which sets them) before
    /// BuildTemplate, BuildEditTemplate or BuildFooterTemplate is called.
    /// </summary>
    public abstract class CellTemplateBuilder
    {

        /// <summary>
        /// The bound field comes from BoundCell.Content or DataBarCell.Value. When it resolves, the
        /// builder receives the entity at the end of the path, not the source entity. For example,
        /// "=Current.Order.Date" yields the Order target entity.
        /// </summary>
        public static CellTemplateBuilder Create(DaldaVia.Data.DataModel.View.Cell cell, ModelEntityBase modelEntity, IDataContext dataContext, bool setHorizontalAlignment, bool defaultReadOnly, string dataContextConnectionName)
        {
            string boundField = null;

            var boundCell = cell as DaldaVia.Data.DataModel.View.BoundCell;
            if (boundCell != null)
            {
                boundField = boundCell.Content;
            }

            var barCell = cell as DaldaVia.Data.DataModel.View.DataBarCell;
            if (barCell != null)
            {
                boundField = barCell.Value;
            }

            // A bound field that does not resolve, such as one that is not in "=Current." form,
            // skips the inner return and reaches the final Create with no entity, property or
            // relation.
            if (!string.IsNullOrEmpty(boundField))
            {
                ModelProperty modelProperty;
                RelationBase relation;
                ModelEntityBase targetEntity;
                if (FindPropertyOrRelation(modelEntity, boundField, out targetEntity, out modelProperty, out relation))
                {
                    CellTemplateBuilder.PrepareCell(cell, targetEntity, modelProperty, relation, dataContext.Localizer);
                    return CellTemplateBuilder.Create(cell, targetEntity, modelProperty, relation, dataContext, setHorizontalAlignment, defaultReadOnly, dataContextConnectionName);
                }
            }
            else if (cell is DaldaVia.Data.DataModel.View.BackReferenceCell || cell is DaldaVia.Data.DataModel.View.BackReferenceFormListCell || cell is DaldaVia.Data.DataModel.View.ManyToManyRelationCell)
            {
                // An empty many-to-many header is filled with the localized friendly name of the
                // relation that the cell's back reference points to, in the current UI culture.
                if (cell is DaldaVia.Data.DataModel.View.ManyToManyRelationCell && string.IsNullOrEmpty(cell.Header))
                {
                    var manyToManyCell = cell as DaldaVia.Data.DataModel.View.ManyToManyRelationCell;
                    if (string.IsNullOrEmpty(manyToManyCell.Header))
                    {
                        var relation = modelEntity.FindRelationByBackReference(manyToManyCell.BackReference);
                        manyToManyCell.Header = dataContext.Localizer.GetLocalizedBackReferenceFriendlyName(relation, Thread.CurrentThread.CurrentUICulture);
                    }
                }

                return CellTemplateBuilder.Create(cell, modelEntity, null, null, dataContext, setHorizontalAlignment, defaultReadOnly, dataContextConnectionName);
            }

            return CellTemplateBuilder.Create(cell, null, null, null, dataContext, setHorizontalAlignment, defaultReadOnly, dataContextConnectionName);
        }

        /// <summary>
        /// Walks a "=Current.a.b.c" path from sourceEntity and returns true when the last segment
        /// names a property or relation of the entity reached. Exactly one of modelProperty or
        /// relation is then non-null.
        /// </summary>
        public static bool FindPropertyOrRelation(ModelEntityBase sourceEntity, string path, out ModelEntityBase targetEntity, out ModelProperty modelProperty, out RelationBase relation)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // The pattern only checks that the path ends in "=Current" followed by one or more
                // ".word" segments. Any other path, and an empty path, returns false with every
                // out value null.
                if (Regex.IsMatch(path, @"(=Current(\.(\w)+)+)\z"))
                {
                    // For example, "=Current.Order.Customer.Name" becomes ["Order", "Customer",
                    // "Name"]. "Name" is the member looked up, and the earlier segments are walked
                    // as relations.
                    string[] parts = path.Replace("=Current.", string.Empty).Split('.');
                    string propertyOrRelation = parts.Last();
                    targetEntity = sourceEntity;
                    // A segment that is not a relation of the current entity is skipped, and the
                    // walk continues from the same entity.
                    for (int i = 0; i < parts.Length - 1; i++)
                    {
                        if (targetEntity.AllRelations.Contains(parts[i]))
                        {
                            targetEntity = targetEntity.AllRelations[parts[i]].Target;
                        }
                    }

                    if (propertyOrRelation != null)
                    {
                        ModelProperty foundModelProperty;
                        // Properties are searched before relations, so a property and a relation
                        // with the same name resolve to the property.
                        if (targetEntity.Properties.TryGetValue(propertyOrRelation, out foundModelProperty))
                        {
                            relation = null;
                            modelProperty = foundModelProperty;
                            return true;
                        }
                        else
                        {
                            RelationBase foundRelation;
                            if (targetEntity.AllRelations.TryGetValue(propertyOrRelation, out foundRelation))
                            {
                                relation = foundRelation;
                                modelProperty = null;
                                return true;
                            }
                        }
                    }

                    // Even when the last segment is unknown, targetEntity is left at the entity
                    // reached by the walk rather than null.
                    relation = null;
                    modelProperty = null;
                    return false;
                }
                else
                {
                    modelProperty = null;
                    relation = null;
                    targetEntity = null;
                    return false;
                }
            }
            else
            {
                modelProperty = null;
                relation = null;
                targetEntity = null;
                return false;
            }
        }

        /// <summary>
        /// Copies model metadata onto the cell so that later steps see a header, a mandatory flag
        /// and sizing defaults. Explicit values already set on the cell are kept, except
        /// IsMandatory.
        /// </summary>
        public static void PrepareCell(DaldaVia.Data.DataModel.View.Cell cell, ModelEntityBase modelEntity, ModelProperty modelProperty, RelationBase relation, NameLocalizer localizer)
        {
            if (modelProperty != null)
            {
                // IsMandatory is overwritten on every call from the property's nullability,
                // whatever the cell held before.
                cell.IsMandatory = !modelProperty.IsNullable;

                if (string.IsNullOrEmpty(cell.Header))
                {
                    // The header falls back from the localized friendly name to the raw property
                    // name when no localization exists.
                    cell.Header = localizer.GetLocalizedFriendlyName(modelProperty, Thread.CurrentThread.CurrentUICulture);
                    if (string.IsNullOrEmpty(cell.Header))
                    {
                        cell.Header = modelProperty.Name;
                    }
                }

                if (!cell.AggregateFunction.HasValue)
                {
                    cell.AggregateFunction = modelProperty.DefaultAggregateFunction;
                }

                var textCell = cell as DaldaVia.Data.DataModel.View.TextCell;
                var textProperty = modelProperty as TextProperty;
                if (textCell != null && textProperty != null)
                {
                    // MaxLength is only filled when unset, from the text property's
                    // MaxStorageSize.
                    if (!textCell.MaxLength.HasValue)
                    {
                        textCell.MaxLength = textProperty.MaxStorageSize;
                    }
                }

                var fileCell = cell as DaldaVia.Data.DataModel.View.FileCell;
                var fileProperty = modelProperty as DaldaVia.Data.DataModel.FileProperty;
                if (fileCell != null && fileProperty != null)
                {
                    DaldaVia.Data.DataModel.View.CellUtils.PrepareFileCell(fileCell, fileProperty);
                }
            }

            if (relation != null)
            {
                // Relations get the same header fallback as properties: localized friendly name
                // first, then the relation name.
                if (string.IsNullOrEmpty(cell.Header))
                {
                    cell.Header = localizer.GetLocalizedFriendlyName(relation, Thread.CurrentThread.CurrentUICulture);
                    if (string.IsNullOrEmpty(cell.Header))
                    {
                        cell.Header = relation.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Builds and configures the builder for an already resolved cell. Every builder path
        /// through this method ends with ReadOnly, Cell and the required and hyperlink styling set.
        /// </summary>
        public static CellTemplateBuilder Create(DaldaVia.Data.DataModel.View.Cell cell, ModelEntityBase modelEntity, ModelProperty modelProperty, RelationBase relation, IDataContext dataContext, bool setHorizontalAlignment, bool defaultReadOnly, string dataContextConnectionName)
        {
            CellTemplateBuilder cellTemplateBuilder = null;

            // The exact-type test means only plain BoundCell instances are specialized, while
            // subclasses are used as they are. Because the local cell is replaced, the builder and
            // the Background and Foreground set below apply to the derived cell, not to the
            // caller's instance.
            if (cell.GetType() == typeof(DaldaVia.Data.DataModel.View.BoundCell))
            {
                cell = DaldaVia.Data.DataModel.View.CellUtils.DeriveSpecificCellType((DaldaVia.Data.DataModel.View.BoundCell)cell, modelProperty, relation);
            }

            // Exported mappings are called in turn until one returns a builder; later mappings
            // cannot override it. The built-in mapping is used only when none returned one.
            CompositionCatalog.Current.GetExportedValues<ICellTemplateMapping>().ToList().ForEach(r => { if (cellTemplateBuilder == null) cellTemplateBuilder = r.CreateCellTemplateBuilder(cell, modelEntity, modelProperty, relation, dataContext); });
            if (cellTemplateBuilder == null)
            {
                cellTemplateBuilder = new DaldaVia.Windows.Controls.ModelEntityControls.CellTemplateMapping().CreateCellTemplateBuilder(cell, modelEntity, modelProperty, relation, dataContext);
            }

            if (cellTemplateBuilder != null)
            {
                if (modelProperty is CalculatedProperty)
                {
                    // Calculated properties are forced read-only before the cell flags are read.
                    // Since the flags are OR'ed in below, no cell setting can make them editable
                    // again.
                    cellTemplateBuilder.ReadOnly = true;
                }
                cellTemplateBuilder.SetHorizontalAlignment = setHorizontalAlignment;
                cellTemplateBuilder.Cell = cell;
                cellTemplateBuilder.ModelEntity = modelEntity;
                cellTemplateBuilder.DataContextConnectionName = dataContextConnectionName ?? string.Empty;
                // DataContextConnectionName is never null after this point, so the expression
                // converter parameter always has a second part.
                cellTemplateBuilder.DoNotUseUpdateSourceTriggerPropertyChanged = false;
            }

            if (cellTemplateBuilder == null)
            {
                return null;
            }

            // The default read-only state only applies when cell.IsReadOnly is null. A bool is
            // used as it is, and a string starting with "=" is evaluated as a boolean expression.
            // When there is a data context, the expression is compiled against its model and run
            // with its environment.
            if (defaultReadOnly)
            {
                bool isReadOnly = true;
                if (cell.IsReadOnly != null)
                {
                    if (cell.IsReadOnly is bool)
                    {
                        isReadOnly = (bool)cell.IsReadOnly;
                    }
                    else if (cell.IsReadOnly is string && cell.IsReadOnly.ToString().StartsWith("="))
                    {
                        if (dataContext == null)
                        {
                            isReadOnly = ExpressionCompiler.Evaluate<bool>(cell.IsReadOnly.ToString().Substring(1));
                        }
                        else
                        {
                            isReadOnly = ExpressionCompiler.CompileEnvironmentExpression<bool>(cell.IsReadOnly.ToString().Substring(1), dataContext.Model).Function(null, dataContext.Environment, null);
                        }
                    }
                    else
                    {
                        // bool.TryParse sets false when parsing fails, so text such as "yes" gives
                        // false even when defaultReadOnly is true.
                        bool.TryParse(cell.IsReadOnly.ToString(), out isReadOnly);
                    }
                }
                // OR-ing means a read-only state already set, for example by a calculated
                // property, is never cleared here.
                cellTemplateBuilder.ReadOnly |= isReadOnly;
            }
            else
            {
                bool isReadOnly = false;
                if (cell.IsReadOnly != null)
                {
                    if (cell.IsReadOnly is bool)
                    {
                        isReadOnly = (bool)cell.IsReadOnly;
                    }
                    else if (cell.IsReadOnly is string && cell.IsReadOnly.ToString().StartsWith("="))
                    {
                        if (dataContext == null)
                        {
                            isReadOnly = ExpressionCompiler.Evaluate<bool>(cell.IsReadOnly.ToString().Substring(1));
                        }
                        else
                        {
                            isReadOnly = ExpressionCompiler.CompileEnvironmentExpression<bool>(cell.IsReadOnly.ToString().Substring(1), dataContext.Model).Function(null, dataContext.Environment, null);
                        }
                    }
                    else
                    {
                        bool.TryParse(cell.IsReadOnly.ToString(), out isReadOnly);
                    }
                }
                cellTemplateBuilder.ReadOnly |= isReadOnly;
            }

            // Cells that are required, through a non-nullable property or relation or an explicit
            // IsMandatory, get the required-field background only when they stay editable.
            if ((modelProperty != null && !modelProperty.IsNullable) || (relation != null && !relation.IsNullable) || cell.IsMandatory)
            {
                if (!cellTemplateBuilder.ReadOnly)
                {
                    cell.Background = "{StaticResource RequiredField}";
                }
            }

            var cellWithHyperlink = cell as DaldaVia.Data.DataModel.View.BoundCell;
            // Bound cells with a hyperlink get the hyperlink foreground resource.
            // BuildControlProperty later emits it as a literal attribute.
            if (cellWithHyperlink != null && cellWithHyperlink.Hyperlink != null)
            {
                cellWithHyperlink.Foreground = "{StaticResource HyperlinkForegroundColor}";
            }

            return cellTemplateBuilder;
        }

        /// <summary>
        /// When true, two-way bindings built by BuildControlProperty leave out
        /// UpdateSourceTrigger=PropertyChanged. Create resets it to false.
        /// </summary>
        internal bool DoNotUseUpdateSourceTriggerPropertyChanged { get; set; }

        internal bool SetHorizontalAlignment { get; set; }

        /// <summary>
        /// Emitted as an attribute only when SetHorizontalAlignment is true and this has a value.
        /// </summary>
        internal string HorizontalAlignment { get; set; }

        /// <summary>
        /// Also read by IsEditable, so a read-only builder renders its display template in edit
        /// mode.
        /// </summary>
        internal bool ReadOnly { get; set; }

        internal bool AutoLoadValues { get; set; }

        internal DaldaVia.Data.DataModel.View.Cell Cell { get; private set; }

        internal ModelEntityBase ModelEntity { get; set; }

        /// <summary>
        /// Appended after the expression in the ExpressionConverter parameter, as in
        /// 'expression;connectionName'.
        /// </summary>
        protected string DataContextConnectionName { get; private set; }

        /// <summary>
        /// Returns the inner XAML of the display template. It may use the controls, command,
        /// telerik and x prefixes declared by BuildTemplate.
        /// </summary>
        protected abstract string GetTemplateContent();

        /// <summary>
        /// Returns the inner XAML of the edit template. The sys prefix is also available here,
        /// unlike in the display template.
        /// </summary>
        protected abstract string GetEditTemplateContent();

        /// <summary>
        /// The content is wrapped in a hyperlink button when the cell has a hyperlink. The button
        /// runs the show-application-part command with the serialized hyperlink as its parameter.
        /// </summary>
        public DataTemplate BuildTemplate()
        {
            string hyperlinkStart = string.Empty;
            if (Cell.Hyperlink != null)
            {
                hyperlinkStart = @"<controls:HyperlinkButton Command=""{x:Static command:DaldaViaCommands.ShowApplicationPart}"" Foreground=""{StaticResource HyperlinkForegroundColor}""";
                if (this.SetHorizontalAlignment && !string.IsNullOrEmpty(this.HorizontalAlignment))
                {
                    // The alignment goes on the button, because the button is the outer element of
                    // the template.
                    hyperlinkStart += BuildControlProperty("HorizontalAlignment", this.HorizontalAlignment);
                }

                hyperlinkStart += ">";
                hyperlinkStart += "<controls:HyperlinkButton.CommandParameter>";
                hyperlinkStart += this.BuildHyperlink(this.Cell.Hyperlink);
                hyperlinkStart += "</controls:HyperlinkButton.CommandParameter>";
            }

            string hyperlinkEnd = string.Empty;
            if (Cell.Hyperlink != null)
            {
                hyperlinkEnd = "</controls:HyperlinkButton>";
            }

            // Placeholders {1}{0}{2} place the hyperlink opening, the subclass content and the
            // closing tag in that order. Without a hyperlink, both ends are empty and only the
            // content remains.
            return (DataTemplate)XamlReader.Parse(string.Format(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:controls=""http://www.daldavia.com/2009/ui/controls"" xmlns:command=""clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"">{1}{0}{2}</DataTemplate>", this.GetTemplateContent(), hyperlinkStart, hyperlinkEnd));
        }

        public DataTemplate BuildEditTemplate()
        {
            // Calculated-property builders and non-editable cells reuse the display template, so
            // edit mode shows the same content as display mode.
            if (this.IsEditable() && !(this is CalculatedPropertyCellTemplateBuilder))
            {
                string editTemplate = string.Empty;

                var boundCell = this.Cell as DaldaVia.Data.DataModel.View.BoundCell;
                if (boundCell == null)
                {
                    // Cells that are not bound cells get the bare edit content, without a
                    // permission wrapper.
                    editTemplate = string.Format(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:controls=""http://www.daldavia.com/2009/ui/controls"" xmlns:command=""clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common"" xmlns:sys=""clr-namespace:System;assembly=mscorlib"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"">{0}</DataTemplate>", this.GetEditTemplateContent());
                }
                else
                {
                    // readonly only if readonlyexpression is set. no readonly in detail
                    string readOnlyStart = string.Empty;
                    string readOnlyEnd = string.Empty;
                    // The outer wrapper is added only when the entity defines a read-only
                    // expression. It disables the editor while EntityObject.IsReadOnly is true.
                    if (this.ModelEntity != null && !string.IsNullOrEmpty(this.ModelEntity.ReadOnlyExpression))
                    {
                        readOnlyStart = @"<ContentControl HorizontalContentAlignment=""Stretch"" IsTabStop=""False"" IsEnabled=""{Binding Path=EntityObject.IsReadOnly, Converter={StaticResource BooleanNotConverter}}"">";
                        readOnlyEnd = @"</ContentControl>";
                    }

                    // The inner ContentControl carries the per-member Read and Write permission
                    // bindings for the bound path, and {2} and {3} wrap it in the read-only
                    // container when one is needed.
                    editTemplate = string.Format(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:controls=""http://www.daldavia.com/2009/ui/controls"" xmlns:command=""clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common"" xmlns:sys=""clr-namespace:System;assembly=mscorlib"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"">{2}<ContentControl{1} HorizontalContentAlignment=""Stretch"" IsTabStop=""False"">{0}</ContentControl>{3}</DataTemplate>", new object[] { this.GetEditTemplateContent(), this.BuildPermissionProperties(boundCell.Content), readOnlyStart, readOnlyEnd });
                }

                return (DataTemplate)XamlReader.Parse(editTemplate);
            }
            else
            {
                return this.BuildTemplate();
            }
        }

        public DataTemplate BuildFooterTemplate()
        {
            // Subclasses without a footer return null, and the caller then gets no footer
            // template.
            var footerTemplateContent = GetFooterTemplateContent();
            if (footerTemplateContent == null)
            {
                return null;
            }
            else
            {
            return (DataTemplate)XamlReader.Parse(string.Format(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:controls=""http://www.daldavia.com/2009/ui/controls"" xmlns:command=""clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common"" xmlns:telerik=""http://schemas.telerik.com/2008/xaml/presentation"">{0}</DataTemplate>", footerTemplateContent));
        }
        }

        /// <summary>
        /// Default format is null. Subclasses may override it to supply one.
        /// </summary>
        public virtual string GetFormat()
        {
            return null;
        }

        protected virtual string GetFooterTemplateContent()
        {
            return null;
        }

        protected string BuildControlProperty(string propertyName, string propertyValue)
        {
            return this.BuildControlProperty(propertyName, propertyValue, null, null, BindingMode.OneWay);
        }

        protected string BuildControlProperty(string propertyName, string propertyValue, BindingMode bindingMode)
        {
            return this.BuildControlProperty(propertyName, propertyValue, null, null, bindingMode);
        }

        protected string GetBindingPath(string propertyValuePath)
        {
            // Removes every "=Current." occurrence, so "=Current.Order.Date" becomes "Order.Date".
            return propertyValuePath.Replace("=Current.", string.Empty);
        }

        protected string BuildControlProperty(string propertyName, string propertyValue, string converterName, string converterParameter, BindingMode bindingMode)
        {
            return BuildControlProperty(propertyName, propertyValue, converterName, converterParameter, bindingMode, false);
        }

        /// <summary>
        /// Returns XAML attribute text with a leading space, or an empty string when propertyValue
        /// is null or empty. Values not starting with "=" are emitted literally.
        /// </summary>
        protected string BuildControlProperty(string propertyName, string propertyValue, string converterName, string converterParameter, BindingMode bindingMode, bool alwaysUseExpressionConverter)
        {
            string propertyStart = string.Empty;
            if (!string.IsNullOrEmpty(propertyValue))
            {
                if (propertyValue.StartsWith("="))
                {
                    string path = null;
                    Relation relation = null;
                    /* If content equals =Current.Name (relation), use name. This causes the value of
                    * the displayproperty of the relation to be displayed instead of the guid.
                    * This is also necessary to create the correct binding. */
                    if (path == null && !alwaysUseExpressionConverter)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(propertyValue, @"(=Current\.(\w)+)\z"))
                        {
                            path = propertyValue.Replace("=Current.", string.Empty);
                            // When X is a relation of the entity, the binding goes through the
                            // target's display property. For example, "=Current.Customer" with
                            // display property "Name" binds Path=Customer.Name. Without a display
                            // property it binds Customer.CustomerUuid.
                            if (this.ModelEntity != null && this.ModelEntity.Relations.Contains(path))
                            {
                                relation = this.ModelEntity.Relations[path];
                                var displayPropertyName = relation.Target.DefaultDisplayPropertyName;
                                if (string.IsNullOrEmpty(displayPropertyName))
                                {
                                    // The target entity may not define a display property; fall back to its key.
                                    displayPropertyName = relation.Target.Name + "Uuid";
                                }

                                path += string.Format(".{0}", displayPropertyName);
                            }
                        }
                    }

                    // Any other expression, such as multi-segment paths, arithmetic or calls,
                    // binds to Me. The encoded expression and the connection name go to the
                    // expression converter as its parameter.
                    if (path == null)
                    {
                        var expression = ExpressionConverter.EncodeExpressionParameterString(propertyValue.Substring(1));
                        propertyStart += string.Format(@" {0}=""{{Binding Path=Me, Mode=OneWay, Converter={{StaticResource ExpressionConverter}}, ConverterParameter='{1};{2}'}}""", propertyName, expression, this.DataContextConnectionName);
                    }
                    else
                    {
                        // Direct bindings always turn on data-error and exception validation, so
                        // validation errors on the bound member surface in the UI.
                        propertyStart += string.Format(@" {0}=""{{Binding Path={1}, Mode={2}", propertyName, path, bindingMode);
                        if (!string.IsNullOrEmpty(converterName))
                        {
                            propertyStart += string.Format(@", Converter={{StaticResource {0}}}", converterName);
                        }

                        if (!string.IsNullOrEmpty(converterParameter))
                        {
                            propertyStart += string.Format(@", ConverterParameter='{0}'", converterParameter);
                        }

                        propertyStart += ", ValidatesOnDataErrors=True";
                        propertyStart += ", ValidatesOnExceptions=True";
                        propertyStart += ", NotifyOnValidationError=True";

                        // Two-way bindings update the source on every keystroke. This is skipped
                        // for DecimalFormatConverter, for a property named Condition, and when
                        // DoNotUseUpdateSourceTriggerPropertyChanged is set.
                        if (bindingMode == BindingMode.TwoWay)
                        {
                            // DecimalFormatConverter heeft geen ConvertBack
                            if (string.IsNullOrEmpty(converterName) || converterName != "DecimalFormatConverter")
                            {
                                // Zorgt dat Value wordt geupdate telkens als er in tekstveld een waarde wordt ingevuld
                                if (propertyName != "Condition" && !this.DoNotUseUpdateSourceTriggerPropertyChanged)
                                {
                                    propertyStart += ", UpdateSourceTrigger=PropertyChanged";
                                }
                            }
                        }

                        propertyStart += @"}""";
                    }
                }
                else
                {
                    propertyStart += string.Format(@" {0}=""{1}""", propertyName, propertyValue);
                }

            }
            return propertyStart;
        }

        /// <summary>
        /// Builds the attributes shared by all cell controls. Foreground, Visibility and alignment
        /// are always considered. Background, unless skipBackground is set, and IsEnabled are
        /// emitted only when the cell is editable. alignLeft puts the control on the left whatever
        /// the cell's alignment.
        /// </summary>
        protected string BuildDefaultProperties(bool skipBackground = false, bool alignLeft = false)
        {
            bool isNotEditable = !this.IsEditable();

            string propertyStart = string.Empty;

            propertyStart += this.BuildControlProperty("Foreground", this.Cell.Foreground);

            if (this.Cell.IsVisible != null)
            {
                // IsVisible is turned into text, so an "=" expression becomes a binding through
                // BooleanToVisibilityConverter.
                string zin = this.Cell.IsVisible.ToString();
                propertyStart += this.BuildControlProperty("Visibility", zin, "BooleanToVisibilityConverter", null, BindingMode.OneWay);
            }

            if (alignLeft)
            {
                propertyStart += this.BuildControlProperty("HorizontalAlignment", "Left");
            }
            else if (this.SetHorizontalAlignment && !string.IsNullOrEmpty(this.HorizontalAlignment))
            {
                propertyStart += this.BuildControlProperty("HorizontalAlignment", this.HorizontalAlignment);
            }

            // The IsEnabled block sits inside this editable check, so read-only cells never get an
            // IsEnabled attribute from here.
            if (!isNotEditable)
            {
                if (!skipBackground)
                {
                    propertyStart += this.BuildControlProperty("Background", this.Cell.Background);
                }

            if (this.Cell.IsEnabled != null)
            {
                propertyStart += this.BuildControlProperty("IsEnabled", this.Cell.IsEnabled.ToString());
            }
        }

            return propertyStart;
        }

        /// <summary>
        /// For a single-segment "=Current.X" value, this binds IsEnabled to the Write permission of
        /// member X and Visibility to its Read permission. Any other value yields no attributes.
        /// </summary>
        protected string BuildPermissionProperties(string propertyValue)
        {
            string propertyStart = string.Empty;

            if (!string.IsNullOrEmpty(propertyValue))
            {
                if (propertyValue.StartsWith("="))
                {
                    string path = null;

                    /* If content equals =Current.Name (relation), use name. This causes the value of
                    * the displayproperty of the relation to be displayed instead of the guid. */
                    if (path == null)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(propertyValue, @"(=Current\.(\w)+)\z"))
                        {
                            path = propertyValue.Replace("=Current.", string.Empty);
                        }
                    }

                    if (path != null)
                    {
                        propertyStart += string.Format(@" IsEnabled=""{{Binding Path=MemberAccessPermissions.{0}.Write}}""", path);
                        propertyStart += string.Format(@" Visibility=""{{Binding Path=MemberAccessPermissions.{0}.Read, Converter={{StaticResource BooleanToVisibilityConverter}}}}""", path);

                    }
                }
            }

            return propertyStart;
        }

        /// <summary>
        /// A cell is editable only when its value is a single-segment "=Current.X" path, or, for
        /// duration cells, when both begin and end times are such paths, and ReadOnly is false. All
        /// other cell kinds are never editable.
        /// </summary>
        protected bool IsEditable()
        {
            var isEditable = false;
            if (this.Cell is DaldaVia.Data.DataModel.View.BoundCell && ((DaldaVia.Data.DataModel.View.BoundCell)this.Cell).Content != null)
            {
                isEditable |= System.Text.RegularExpressions.Regex.IsMatch(((DaldaVia.Data.DataModel.View.BoundCell)this.Cell).Content, @"(=Current\.(\w)+)\z");
            }
            else if (this.Cell is DaldaVia.Data.DataModel.View.DurationCell)
            {
                isEditable |= System.Text.RegularExpressions.Regex.IsMatch(((DaldaVia.Data.DataModel.View.DurationCell)this.Cell).BeginTime, @"(=Current\.(\w)+)\z")
                    && System.Text.RegularExpressions.Regex.IsMatch(((DaldaVia.Data.DataModel.View.DurationCell)this.Cell).EndTime, @"(=Current\.(\w)+)\z");
            }
            return isEditable && !this.ReadOnly;
        }

        protected string BuildHyperlink(DaldaVia.Data.DataModel.View.Hyperlink hyperlink)
        {
            // The hyperlink is serialized to XAML and then moved to a data prefix. Its elements
            // would otherwise be read in the template's default presentation namespace.
            var hyperlinkXaml = DaldaVia.Data.DataModel.DaldaViaXamlServices.Save(hyperlink);

            hyperlinkXaml = hyperlinkXaml.Replace("<Hyperlink", "<data:Hyperlink");
            hyperlinkXaml = hyperlinkXaml.Replace("</Hyperlink", "</data:Hyperlink");

            hyperlinkXaml = hyperlinkXaml.Replace("<Parameter", "<data:Parameter");
            hyperlinkXaml = hyperlinkXaml.Replace("</Parameter", "</data:Parameter");

            hyperlinkXaml = hyperlinkXaml.Replace("xmlns=", "xmlns:data=");
            // Attributes whose values start with "=" are then turned into bindings.
            return this.ReplaceExpressions(hyperlinkXaml);
        }

        protected string ReplaceExpressions(string xaml)
        {
            // The pattern matches attributes such as Id="=Current.Id". The value is taken without
            // its quotes, and the whole attribute is replaced with BuildControlProperty output. In
            // this example that gives a OneWay binding on Path=Id.
            var regex = new System.Text.RegularExpressions.Regex(@"\w+=""=([^""])+""");
            var matches = regex.Matches(xaml);

            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                var attributeValue = match.Value.Substring(match.Value.IndexOf('=') + 2, match.Value.Length - match.Value.IndexOf('=') - 3);
                // string.Replace swaps every identical occurrence at once, so a repeated attribute
                // is only rebuilt on its first match.
                xaml = xaml.Replace(match.Value, this.BuildControlProperty(match.Value.Substring(0, match.Value.IndexOf('=')), attributeValue));
            }

            return xaml;
        }
    }
}
