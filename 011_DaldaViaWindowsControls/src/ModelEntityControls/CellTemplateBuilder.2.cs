/*
 * Turns a cell description into WPF DataTemplates by assembling XAML text and parsing it with
 * XamlReader. The static Create methods resolve the cell's binding path against the model entity
 * and fill defaults into the cell. They take the first builder any exported ICellTemplateMapping
 * yields, falling back to the default mapping, and set its Cell, ModelEntity, alignment and
 * read-only state. BuildTemplate, BuildEditTemplate and BuildFooterTemplate then wrap a subclass's
 * content string in a DataTemplate root that declares the namespaces. Subclasses write attributes
 * through BuildControlProperty, which maps literals, single-step =Current paths and other =
 * expressions to values, direct bindings or ExpressionConverter bindings.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;

using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Localization;
using DaldaVia.Data.QueryLanguage;

using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Converters;

namespace DaldaVia.Windows.Controls.ModelEntityControls {
    /// <summary>
    /// Build datatemplate for a cell
    /// </summary>
    public abstract class CellTemplateBuilder {


        // 
        // private vars
        //

        /// <summary name="Cell">
        /// The cell
        /// </summary>
        internal Cell Cell { get; private set; }

        /// <summary name="ModelEntity">
        /// The modelEntity of the cell
        /// </summary>
        internal ModelEntityBase ModelEntity { get; set; }

        /// <summary name="DataContextConnectionName">
        /// Gets the connection name of the data context.
        /// </summary>
        protected string DataContextConnectionName { get; private set; }

        /// <summary name="DoNotUseUpdateSourceTriggerPropertyChanged">
        /// Gets or sets a value indicating whether to use the Update trigger 'PropertyChanged'
        /// </summary>
        internal bool DoNotUseUpdateSourceTriggerPropertyChanged { get; set; }

        /// <summary name="SetHorizontalAlignment">
        /// Gets or sets a value indicating whether to set the HorizontalAlignement of the cell
        /// </summary>
        internal bool SetHorizontalAlignment { get; set; }

        /// <summary name="HorizontalAlignment">
        /// The HorizontalAlignment of the cell
        /// </summary>
        internal string HorizontalAlignment { get; set; }

        /// <summary name="ReadOnly">
        /// Gets or sets a value indicating whether to set the IsEnabled property to False
        /// </summary>
        internal bool ReadOnly { get; set; }

        /// <summary name="AutoLoadValues">
        /// Gets or sets a value indicating whether to load the values of bound relations automatically by using the DataContext
        /// </summary>
        internal bool AutoLoadValues { get; set; }

        /// <summary name="CellTemplateBuilder">
        /// Checks the relation path
        /// </summary>
        public static bool FindPropertyOrRelation(ModelEntityBase sourceEntity, string path, out ModelEntityBase targetEntity,
            out ModelProperty modelProperty, out RelationBase relation) {
            // The path must end in =Current followed by one or more dotted names, e.g.
            // =Current.Order.Customer.Name; anything else, including null or empty, returns false
            // with every out value null.
            if (!string.IsNullOrEmpty(path) && Regex.IsMatch(path, @"(=Current(\.(\w)+)+)\z")) {

                // For =Current.Order.Customer.Name this gives [Order, Customer, Name]; every
                // segment but the last is followed as a relation, and the last is the member to
                // look up.
                string[] pathParts = path.Replace("=Current.", string.Empty).Split('.');
                string lastPart = pathParts.Last();

                targetEntity = sourceEntity;
                for (int i = 0; i < pathParts.Length - 1; i++) {
                    // A segment that is not a relation of the current entity is skipped, so the
                    // walk stays on that entity and goes on with the next segment.
                    if (targetEntity.AllRelations.Contains(pathParts[i])) {
                        RelationBase currentRelation = targetEntity.AllRelations[pathParts[i]];
                        targetEntity = currentRelation.Target;
                    }
                }

                if (lastPart != null) {
                    // Properties are checked before relations, so a property and a relation with
                    // the same name on the target resolve to the property. targetEntity keeps the
                    // walked entity even when the lookup fails.
                    if (targetEntity.Properties.TryGetValue(lastPart, out modelProperty)) {
                        relation = null;
                        return true;
                    } else if (targetEntity.AllRelations.TryGetValue(lastPart, out relation)) {
                        modelProperty = null;
                        return true;
                    }
                }
                relation = null;
                modelProperty = null;
                return false;
            } else {
                modelProperty = null;
                relation = null;
                targetEntity = null;
                return false;
            }

        }

        /// <summary name="PrepareCell">
        /// Prepares the cell values from model property
        /// </summary>
        public static void PrepareCell(Cell cell, ModelEntityBase modelEntity, ModelProperty modelProperty, RelationBase relation, NameLocalizer localizer){
            // Property-derived values only fill what the cell leaves unset, except IsMandatory,
            // which is always overwritten from the property's nullability.
            if (modelProperty != null) {
                cell.IsMandatory = !modelProperty.IsNullable;

                if (string.IsNullOrEmpty(cell.Header)) {
                    // The header comes from the localizer for the current UI culture and falls
                    // back to the raw property name when no localized name exists.
                    cell.Header = localizer.GetLocalizedFriendlyName(modelProperty, Thread.CurrentThread.CurrentUICulture);
                    if(string.IsNullOrEmpty(cell.Header))
                        cell.Header = modelProperty.Name;
                }

                if (!cell.AggregateFunction.HasValue)
                    cell.AggregateFunction = modelProperty.DefaultAggregateFunction;

                var textCell = cell as TextCell;
                var textProperty = modelProperty as TextProperty;
                // A text cell without its own MaxLength takes the property's MaxStorageSize; the
                // casts make this a no-op for any other cell and property pairing.
                if (textCell != null && textProperty != null) {
                    if (!textCell.MaxLength.HasValue) {
                        textCell.MaxLength = textProperty.MaxStorageSize;
                    }
                }

                var fileCell = cell as FileCell;
                var fileProperty = modelProperty as FileProperty;
                if (fileCell != null && fileProperty != null) {
                    CellUtils.PrepareFileCell(fileCell, fileProperty);
                }
            }

            // A relation binding gets its header the same way, localized first and then the
            // relation name, but only if the cell still has none.
            if (relation != null && string.IsNullOrEmpty(cell.Header)) {
                cell.Header = localizer.GetLocalizedFriendlyName(relation, Thread.CurrentThread.CurrentUICulture);
                if (string.IsNullOrEmpty(cell.Header))
                    cell.Header = relation.Name;
            }

        }

        /// <summary name="Create">
        /// Creates a CellTemplateBuilder object according to the cell type
        /// </summary>
        /// 
        public static CellTemplateBuilder Create(Cell cell, ModelEntityBase modelEntity, IDataContext dataContext, 
            bool setHorizontalAlignment, bool defaultReadOnly, string dataContextConnectionName) {

             //Check binding
            string bindingPath = null;
            // The binding path is read from BoundCell.Content and then from DataBarCell.Value;
            // when both casts succeed, Value replaces Content because it is read second.
            var bindingCell = cell as BoundCell;
            if (bindingCell != null) {
                bindingPath = bindingCell.Content;
            }

            var dataBarCell = cell as DataBarCell;
            if (dataBarCell != null) {
                bindingPath = dataBarCell.Value;
            }

            if (!String.IsNullOrEmpty(bindingPath)) {
                ModelProperty modelProperty;
                RelationBase relation;
                ModelEntityBase targetEntity;
                // Check binding
                if (FindPropertyOrRelation(modelEntity, bindingPath, out targetEntity, out modelProperty, out relation)) {
                    PrepareCell(cell, targetEntity, modelProperty, relation, dataContext.Localizer);
                    return Create(cell, targetEntity, modelProperty, relation, dataContext, setHorizontalAlignment, defaultReadOnly, dataContextConnectionName);                    
                } 
            } else if(cell is BackReferenceCell || cell is BackReferenceFormListCell || cell is ManyToManyRelationCell){

                // Back-reference and many-to-many cells have no binding path and keep the source
                // entity; a many-to-many cell without a header takes the localized name of the
                // relation found through its BackReference.
                if(cell is ManyToManyRelationCell) {
                    if(string.IsNullOrEmpty(cell.Header)) {
                        var relCell = cell as ManyToManyRelationCell;
                        if(string.IsNullOrEmpty(relCell.Header)) {
                            Relation relation = modelEntity.FindRelationByBackReference(relCell.BackReference);
                            relCell.Header = dataContext.Localizer.GetLocalizedBackReferenceFriendlyName(relation, Thread.CurrentThread.CurrentUICulture);
                        }
                                                
                    }
                }

                return Create(cell, modelEntity, null, null, dataContext, setHorizontalAlignment, defaultReadOnly, dataContextConnectionName);
            }

            // Cells with no binding path, or whose path did not resolve, get a builder with no
            // entity, property or relation.
            return Create(cell, null, null, null, dataContext, setHorizontalAlignment, defaultReadOnly, dataContextConnectionName); 
        }

        /// <summary name="Create">
        /// Creates a CellTemplateBuilder object according to the cell and property type
        /// </summary>
        /// 
        public static CellTemplateBuilder Create(Cell cell, ModelEntityBase modelEntity, 
            ModelProperty modelProperty, RelationBase relation, IDataContext dataContext,
            bool setHorizontalAlignment, bool defaultReadOnly, string dataContextConnectionName) {

            CellTemplateBuilder cellTemplateBuilder = null;

            // Only a cell of exactly type BoundCell is replaced by a more specific cell type
            // chosen from the property or relation; subclasses pass through unchanged. The
            // replacement is what the builder later stores as its Cell.
            if (cell.GetType() == typeof(BoundCell)) {
                cell = CellUtils.DeriveSpecificCellType((BoundCell)cell, modelProperty, relation);
            }

            // find data template for datatype
            ICellTemplateMapping[] cellTemplateMappings = CompositionCatalog.Current.GetExportedValues<ICellTemplateMapping>().ToArray();
            // Exported mappings are asked in turn until one produces a builder; the first match
            // is kept and later mappings cannot override it.
            cellTemplateMappings.ToList().ForEach(r => {             
                if (cellTemplateBuilder == null)
                    cellTemplateBuilder = r.CreateCellTemplateBuilder(cell, modelEntity, modelProperty, relation, dataContext);
            });

            // The built-in CellTemplateMapping is the fallback when no exported mapping produces a
            // builder.
            if (cellTemplateBuilder == null)
                cellTemplateBuilder = new CellTemplateMapping().CreateCellTemplateBuilder(cell, modelEntity, modelProperty, relation, dataContext);

            if (cellTemplateBuilder != null) {
                // Calculated properties are forced read-only here; the later steps only OR further
                // flags in, so nothing below can make them editable again.
                if (modelProperty is CalculatedProperty) {
                    cellTemplateBuilder.ReadOnly = true;
                }

                cellTemplateBuilder.SetHorizontalAlignment = setHorizontalAlignment;
                cellTemplateBuilder.Cell = cell;
                cellTemplateBuilder.ModelEntity = modelEntity;
                // A null connection name becomes empty, because BuildControlProperty writes it
                // into the ConverterParameter of expression bindings.
                cellTemplateBuilder.DataContextConnectionName = dataContextConnectionName ?? String.Empty;
                // The flag is reset to false, so two-way bindings built later update on each
                // change unless the caller sets it afterwards.
                cellTemplateBuilder.DoNotUseUpdateSourceTriggerPropertyChanged = false;
            }

            // IsReadOnly may be a bool, an =expression or a string to parse. With defaultReadOnly
            // the result starts as true, so an unset IsReadOnly makes the cell read-only; in the
            // other branch it starts as false. An =expression is compiled against the data
            // context's model and run with its environment, or evaluated on its own when there is
            // no data context.
            if (defaultReadOnly) {
                bool isReadOnlyValue = true;
                if (cell.IsReadOnly != null) {
                    if(cell.IsReadOnly is bool) {
                        isReadOnlyValue = (bool)cell.IsReadOnly;
                    } else if((cell.IsReadOnly is string) && cell.IsReadOnly.ToString().StartsWith("=")) {
                        if(dataContext == null)
                            isReadOnlyValue = ExpressionCompiler.Evaluate<Boolean>(cell.IsReadOnly.ToString().Substring(1));
                        else
                            isReadOnlyValue = ExpressionCompiler.CompileEnvironmentExpression<Boolean>(cell.IsReadOnly.ToString().Substring(1), dataContext.Model, false, null, null).Function(null, dataContext.Environment, null);
                    } else {
                        // Boolean.TryParse sets the result to false when the text is not True or
                        // False, ignoring case, so an unparsable string leaves the cell not
                        // read-only even in this default-read-only branch.
                        Boolean.TryParse(cell.IsReadOnly.ToString(), out isReadOnlyValue);
                    }
                }

                // The OR keeps a read-only flag that was already set, such as the one for
                // calculated properties.
                cellTemplateBuilder.ReadOnly |= isReadOnlyValue;
            } else {
                bool isReadOnlyValue = false;
                if(cell.IsReadOnly != null) {
                    if(cell.IsReadOnly is bool) {
                        isReadOnlyValue = (bool)cell.IsReadOnly;
                    } else if((cell.IsReadOnly is string) && cell.IsReadOnly.ToString().StartsWith("=")) {
                        if(dataContext == null)
                            isReadOnlyValue = ExpressionCompiler.Evaluate<Boolean>(cell.IsReadOnly.ToString().Substring(1));
                        else
                            isReadOnlyValue = ExpressionCompiler.CompileEnvironmentExpression<Boolean>(cell.IsReadOnly.ToString().Substring(1), dataContext.Model, false, null, null).Function(null, dataContext.Environment, null);
                    } else {
                        Boolean.TryParse(cell.IsReadOnly.ToString(), out isReadOnlyValue);
                    }
                }

                cellTemplateBuilder.ReadOnly |= isReadOnlyValue;
            }

            // Editable cells bound to a non-nullable property or relation, or marked mandatory,
            // get the RequiredField resource as background; BuildDefaultProperties writes
            // Background only for editable cells.
            if (((modelProperty != null && !modelProperty.IsNullable) 
                || (relation != null && !relation.IsNullable) 
                || cell.IsMandatory)
                && !cellTemplateBuilder.ReadOnly) {
                cell.Background = "{StaticResource RequiredField}";
            }

            // Bound cells with a hyperlink get the hyperlink foreground resource, replacing any
            // foreground already set on the cell.
            if (cell is BoundCell && ((BoundCell)cell).Hyperlink != null)
                ((BoundCell)cell).Foreground = "{StaticResource HyperlinkForegroundColor}";

            return cellTemplateBuilder;
        }

        /// <summary name="GetFormat">
        /// Gets the value of the data format
        /// </summary>
        /// <value>The value</value>
        /// 
        public virtual string GetFormat() { return null; }

        /// <summary name="BuildTemplate">
        /// Build the data template for the model element
        /// </summary>
        /// <value>The value</value>
        /// 
        public DataTemplate BuildTemplate() {
            // With a hyperlink, the content is wrapped in a HyperlinkButton that runs the
            // ShowApplicationPart command with the serialized hyperlink as parameter; the opening
            // part, the content and the closing tag fill {1}{0}{2} in the template string below.
            string hyperlinkDefinition = string.Empty;
            if (Cell.Hyperlink != null) {
                hyperlinkDefinition += @"<controls:HyperlinkButton Command=""{x:Static command:DaldaViaCommands.ShowApplicationPart}"" Foreground=""{StaticResource HyperlinkForegroundColor}""";
                if (SetHorizontalAlignment && !string.IsNullOrEmpty(HorizontalAlignment))
                    hyperlinkDefinition += BuildControlProperty("HorizontalAlignment", HorizontalAlignment);
                hyperlinkDefinition += ">";
                hyperlinkDefinition += "<controls:HyperlinkButton.CommandParameter>";
                hyperlinkDefinition += BuildHyperlink(Cell.Hyperlink);                                     
                hyperlinkDefinition += "</controls:HyperlinkButton.CommandParameter>";
            }

            string hyperlinkClosingTag = string.Empty;
            if (Cell.Hyperlink != null) {                                               
                hyperlinkClosingTag = "</controls:HyperlinkButton>";
            }

            string dataTemplate = String.Format("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:controls=\"http://www.daldavia.com/2009/ui/controls\" xmlns:command=\"clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common\" xmlns:telerik=\"http://schemas.telerik.com/2008/xaml/presentation\">{1}{0}{2}</DataTemplate>",
                                                GetTemplateContent(), hyperlinkDefinition, hyperlinkClosingTag);

            // XamlReader.Parse throws if the assembled markup is not well-formed XAML or names an
            // unknown type.
            return (DataTemplate)XamlReader.Parse(dataTemplate);
        }

        /// <summary name="BuildEditTemplate">
        /// Build the edit data template for the model element
        /// </summary>
        /// <value>The value</value>
        /// 
        public DataTemplate BuildEditTemplate() {
            // Cells that are not editable, and calculated cells, reuse the display template, so
            // GetEditTemplateContent is not called for them here.
            if (!IsEditable() || this is CalculatedPropertyCellTemplateBuilder)
                return BuildTemplate();

            const string styleTemplate = "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:controls=\"http://www.daldavia.com/2009/ui/controls\" xmlns:command=\"clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common\" xmlns:sys=\"clr-namespace:System;assembly=mscorlib\" xmlns:telerik=\"http://schemas.telerik.com/2008/xaml/presentation\">{0}</DataTemplate>";
            const string boundStyleTemplate = "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:controls=\"http://www.daldavia.com/2009/ui/controls\" xmlns:command=\"clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common\" xmlns:sys=\"clr-namespace:System;assembly=mscorlib\" xmlns:telerik=\"http://schemas.telerik.com/2008/xaml/presentation\">{2}<ContentControl{1} HorizontalContentAlignment=\"Stretch\" IsTabStop=\"False\">{0}</ContentControl>{3}</DataTemplate>";

            string dataTemplate = String.Empty;
            // Non-bound cells get their edit content as is; bound cells get it inside a stretching
            // ContentControl that carries the member permission bindings from
            // BuildPermissionProperties.
            var bindingCell = Cell as BoundCell;
            if (bindingCell == null) {
                dataTemplate = String.Format(styleTemplate, GetEditTemplateContent());
            } else {
                String expressionBegin = String.Empty;
                String expressionEnd = String.Empty;
                // An entity with a ReadOnlyExpression adds an outer ContentControl that disables
                // everything inside while the bound EntityObject.IsReadOnly is true, inverted
                // through the BooleanNotConverter resource.
                if ((ModelEntity != null) && !string.IsNullOrEmpty(ModelEntity.ReadOnlyExpression)) {
                    expressionBegin = @"<ContentControl HorizontalContentAlignment=""Stretch"" IsTabStop=""False"" IsEnabled=""{Binding Path=EntityObject.IsReadOnly, Converter={StaticResource BooleanNotConverter}}"">";
                    expressionEnd = @"</ContentControl>";
                }

                string styleString = string.Format(boundStyleTemplate,
                    GetEditTemplateContent(),
                    BuildPermissionProperties(bindingCell.Content),
                    expressionBegin,
                    expressionEnd);

                dataTemplate = styleString;
            }

            return (DataTemplate)XamlReader.Parse(dataTemplate);
        }

        /// <summary name="BuildFooterTemplate">
        /// Build the footer template for the model element
        /// </summary>
        /// <value>The value</value>
        /// 
        public DataTemplate BuildFooterTemplate() {
            // Builders without footer content return null here, and the method then returns null
            // instead of an empty template.
            string footerTemplate = GetFooterTemplateContent();
            if (footerTemplate == null)
                return null;

            const string styleTemplate = "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:controls=\"http://www.daldavia.com/2009/ui/controls\" xmlns:command=\"clr-namespace:DaldaVia.UI.Common.Commands;assembly=DaldaVia.UI.Common\" xmlns:telerik=\"http://schemas.telerik.com/2008/xaml/presentation\">{0}</DataTemplate>";
            string dataTemplate = String.Format(styleTemplate, footerTemplate);

            return (DataTemplate)XamlReader.Parse(dataTemplate);
        }

        /// <summary name="GetTemplateContent">
        /// Gets the template content for the tempalte for the model element
        /// </summary>
        /// <value>The value</value>
        protected abstract string GetTemplateContent();

        /// <summary name="GetEditTemplateContent">
        /// Gets the edit template content for the template for the model element
        /// </summary>
        /// <value>The value</value>
        protected abstract string GetEditTemplateContent();

        /// <summary name="GetFooterTemplateContent">
        /// Gets the footer template content for the template for the model element
        /// </summary>
        /// <value>The value</value>
        protected virtual string GetFooterTemplateContent() { return null; }

        /// <summary name="BuildControlProperty">
        /// Builds the binding string of the property depending on the propertyValue
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyValue">Value of the property</param>
        /// <returns></returns>
        protected string BuildControlProperty(string propertyName, string propertyValue) {
            // The short overloads pass no converter and no converter parameter; this one also uses
            // a one-way binding.
            return BuildControlProperty(propertyName, propertyValue, null, null, BindingMode.OneWay);
        }

        /// <summary name="BuildControlProperty">
        /// Builds the binding string of the property depending on the propertyValue
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyValue">Value of the property</param>
        /// <param name="bindingMode">BindingMode</param>
        /// <returns></returns>
        protected string BuildControlProperty(string propertyName, string propertyValue, BindingMode bindingMode) {
            return BuildControlProperty(propertyName, propertyValue, null, null, bindingMode);
        }

        /// <summary>
        /// Removes every =Current. occurrence, so =Current.Order.Name becomes Order.Name, a path
        /// relative to the bound item.
        /// </summary>
        protected string GetBindingPath(string propertyValuePath) {
            return propertyValuePath.Replace("=Current.", string.Empty);
        }

        /// <summary name="BuildControlProperty">
        /// Builds the binding string of the property depending on the propertyValue
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyValue">Value of the property</param>
        /// <param name="converterName">Name of the converter</param>
        /// <param name="converterParameter">Parameter for the converter</param>
        /// <returns></returns>
        protected string BuildControlProperty(string propertyName, string propertyValue, string converterName, string converterParameter, BindingMode bindingMode) {
            return BuildControlProperty(propertyName, propertyValue, converterName, converterParameter, bindingMode, false);
        }

        /// <summary name="BuildControlProperty">
        /// Builds the binding string of the property depending on the propertyValue
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyValue">Value of the property</param>
        /// <param name="converterName">Name of the converter (optional)</param>
        /// <param name="converterParameter">Parameter for the converter (optional)</param>
        /// <param name="bindingMode">Binding mode</param>
        /// <param name="alwaysUseExpressionConverter">If true the expression converter is always used. If false a 'shortcut' may be is used (optional)</param>
        /// <returns></returns>
        protected string BuildControlProperty(string propertyName, string propertyValue, string converterName, string converterParameter, BindingMode bindingMode, bool alwaysUseExpressionConverter) {
            string builtProperty = String.Empty;

            // Null or empty values produce an empty string, so callers can append the result
            // without checking.
            if (!string.IsNullOrEmpty(propertyValue)) {
                // Values starting with = become bindings; anything else is written as a literal
                // attribute, e.g. HorizontalAlignment with Center gives
                // HorizontalAlignment="Center" with a leading space.
                if (propertyValue.StartsWith("=")) {

                    String newBinding = null;
                    Relation relation = null;

                    // The direct-binding shortcut only takes a single step such as =Current.Name;
                    // =Current.Order.Name has a further dot, fails the match and goes through the
                    // ExpressionConverter.
                    if ((newBinding == null) && !alwaysUseExpressionConverter && Regex.IsMatch(propertyValue, @"(=Current\.(\w)+)\z")) {
                        newBinding = propertyValue.Replace("=Current.", String.Empty);
                        // A single step that names a relation binds to the target's default
                        // display property, or to the target name plus Uuid if none is set; e.g.
                        // relation Customer to an entity Customer without a default gives
                        // Path=Customer.CustomerUuid.
                        if (ModelEntity != null && ModelEntity.Relations.Contains(newBinding)) {
                            relation = ModelEntity.Relations[newBinding];
                            string defaultDisplayPropertyName = relation.Target.DefaultDisplayPropertyName;
                            if (string.IsNullOrEmpty(defaultDisplayPropertyName)) {
                                defaultDisplayPropertyName = relation.Target.Name + "Uuid";
                            }
                            newBinding = newBinding + String.Format(".{0}", defaultDisplayPropertyName);
                        }
                    }

                    // Expressions bind one-way to the whole item (Path=Me) and pass the encoded
                    // expression and the connection name, joined by a semicolon, as converter
                    // parameter; the requested binding mode and converter are not used on this
                    // path.
                    if (newBinding == null) {
                        string encodedExpression = ExpressionConverter
                            .EncodeExpressionParameterString(propertyValue.Substring(1));
                        builtProperty += string.Format(" {0}=\"{{Binding Path=Me, Mode=OneWay, Converter={{StaticResource ExpressionConverter}}, ConverterParameter='{1};{2}'}}\"",
                            propertyName, encodedExpression, DataContextConnectionName);
                    } else {
                        // Direct bindings use the requested mode and optional converter and always
                        // turn on data-error and exception validation.
                        builtProperty += string.Format(" {0}=\"{{Binding Path={1}, Mode={2}", propertyName, newBinding, bindingMode);
                        if (!string.IsNullOrEmpty(converterName)) {
                            builtProperty += string.Format(", Converter={{StaticResource {0}}}", converterName);
                        }
                        if (!string.IsNullOrEmpty(converterParameter)) {
                            builtProperty += string.Format(", ConverterParameter='{0}'", converterParameter);
                        }
                        builtProperty += ", ValidatesOnDataErrors=True";
                        builtProperty += ", ValidatesOnExceptions=True";
                        builtProperty += ", NotifyOnValidationError=True";
                        // Two-way bindings push to the source on every change, except with
                        // DecimalFormatConverter, for a property named Condition, or when
                        // DoNotUseUpdateSourceTriggerPropertyChanged is set; there WPF's default
                        // trigger for the target property applies.
                        if (bindingMode == BindingMode.TwoWay) {
                            if (string.IsNullOrEmpty(converterName) || (converterName != "DecimalFormatConverter")) {
                                if (!propertyName.Equals("Condition") && !DoNotUseUpdateSourceTriggerPropertyChanged) {
                                    builtProperty += ", UpdateSourceTrigger=PropertyChanged";
                                }
                            }
                        }
                        builtProperty += "}\"";
                    }

                } else {
                    builtProperty += string.Format(" {0}=\"{1}\"", propertyName, propertyValue);
                }
            }

            return builtProperty;
        }

        /// <summary name="BuildDefaultProperties">
        /// Builds the default properties
        /// </summary>
        /// <returns></returns>
        protected string BuildDefaultProperties(bool skipBackground = false) {
            // Editability is computed once because it gates the Background and IsEnabled
            // attributes further down.
            bool isEditable = IsEditable();

            string builtControlProperties = string.Empty;
            builtControlProperties += BuildControlProperty("Foreground", Cell.Foreground);

            // IsVisible goes through BooleanToVisibilityConverter only when it is an = binding;
            // any other value is written as a literal Visibility attribute.
            if (Cell.IsVisible != null) {
                string isVisibleBindingString = Cell.IsVisible.ToString();
                builtControlProperties += BuildControlProperty("Visibility", isVisibleBindingString, "BooleanToVisibilityConverter", null, BindingMode.OneWay);
            }

            if (SetHorizontalAlignment && !string.IsNullOrEmpty(HorizontalAlignment))
                builtControlProperties += BuildControlProperty("HorizontalAlignment", HorizontalAlignment);

            if (isEditable) {
                // skipBackground lets a caller leave out Background while still getting IsEnabled.
                if(!skipBackground)
                    builtControlProperties += BuildControlProperty("Background", Cell.Background);

                if (Cell.IsEnabled != null) {
                    string isEnabledBindingString = Cell.IsEnabled.ToString();
                    builtControlProperties += BuildControlProperty("IsEnabled", isEnabledBindingString);
                }                
            }

            return builtControlProperties;
        }

        /// <summary name="BuildPermissionProperties">
        /// Builds the properties for usage of model entity permissions
        /// </summary>
        /// <returns></returns>
        protected string BuildPermissionProperties(string propertyValue) {
            string builtControlProperties = string.Empty;
            // Only a single-step =Current.Name value yields attributes: IsEnabled binds to
            // MemberAccessPermissions.Name.Write and Visibility to
            // MemberAccessPermissions.Name.Read. Other values give an empty string.
            if (!string.IsNullOrEmpty(propertyValue) && propertyValue.StartsWith("=")) {
                String memberName = null;
                if ((memberName == null) && Regex.IsMatch(propertyValue, @"(=Current\.(\w)+)\z")) {
                    memberName = propertyValue.Replace("=Current.", String.Empty);
                }

                if (memberName != null) {
                    builtControlProperties += String.Format(" IsEnabled=\"{{Binding Path=MemberAccessPermissions.{0}.Write}}\"", memberName);
                    builtControlProperties += String.Format(" Visibility=\"{{Binding Path=MemberAccessPermissions.{0}.Read, Converter={{StaticResource BooleanToVisibilityConverter}}}}\"", memberName);
                }
            }

            return builtControlProperties;
        }


        protected bool IsEditable() {
            bool isEditable = false;
            // A bound cell counts as editable only when its content is a single-step =Current
            // path; a duration cell needs both BeginTime and EndTime to be such paths. ReadOnly
            // overrides both.
            if (this.Cell is BoundCell && ((BoundCell)this.Cell).Content != null) {
                isEditable |= Regex.IsMatch(((BoundCell)this.Cell).Content, @"(=Current\.(\w)+)\z");
            } else if (this.Cell is DurationCell) {
                isEditable |= Regex.IsMatch(((DurationCell)this.Cell).BeginTime, @"(=Current\.(\w)+)\z") &&
                             Regex.IsMatch(((DurationCell)this.Cell).EndTime, @"(=Current\.(\w)+)\z");
            } 

            return isEditable && !ReadOnly;
        }

        /// <summary name="BuildHyperlink">
        /// Builds the hyperlink
        /// </summary>
        /// <param name="hyperlink">the hyperlink</param>
        ///  <returns></returns>
        protected string BuildHyperlink(Hyperlink hyperlink) {
            // The serialized hyperlink's elements and default namespace are moved to a data
            // prefix, so they do not fall into the presentation namespace that is the
            // DataTemplate's default.
            string hyperlinkXaml = DaldaViaXamlServices.Save(hyperlink);
            hyperlinkXaml = hyperlinkXaml.Replace("<Hyperlink", "<data:Hyperlink");
            hyperlinkXaml = hyperlinkXaml.Replace("</Hyperlink", "</data:Hyperlink");
            hyperlinkXaml = hyperlinkXaml.Replace("<Parameter", "<data:Parameter");
            hyperlinkXaml = hyperlinkXaml.Replace("</Parameter", "</data:Parameter");

            hyperlinkXaml = hyperlinkXaml.Replace("xmlns=", "xmlns:data=");
            // Attribute values in the serialized XAML that are = expressions are then turned into
            // bindings.
            return ReplaceExpressions(hyperlinkXaml);
        }

        /// <summary name="ReplaceExpressions">
        /// Replaces the expressions on the hyperlink to binding 
        /// </summary>
        /// <param name="xaml">the xaml to update</param>
        ///  <returns></returns>
        protected String ReplaceExpressions(String xaml) {
            // Matches attributes whose quoted value starts with =, e.g. Target="=Current.Id".
            foreach (Match match in Regex.Matches(xaml, "\\w+=\"=([^\"])+\"")) {
                // The name ends at the first =, and the value skips the =" after it and drops the
                // closing quote, giving =Current.Id for the example.
                String property = match.Value.Substring(0, match.Value.IndexOf('='));
                String value = match.Value.Substring(match.Value.IndexOf('=') + 2, match.Value.Length - match.Value.IndexOf('=') - 3);
                // The replacement from BuildControlProperty carries its own name and quotes, e.g.
                // Target="{Binding Path=Id, Mode=OneWay, ...}", with a leading space.
                xaml = xaml.Replace(match.Value, BuildControlProperty(property, value));
            }
            return xaml;
        }


    }
}
