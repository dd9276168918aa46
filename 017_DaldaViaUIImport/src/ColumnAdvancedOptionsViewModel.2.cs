/*
 * View model for one import column's advanced settings: pre- and post-processing formulas, the
 * optional, key and property-mapping flags, a target entity, a mapping name and a source column
 * type. Each setting is a dependency property that the dialog binds to. The source column type is
 * chosen from a fixed list built in the constructor. Validate checks the two formulas with
 * ExpressionCompiler and turns any exception message into the error text. SubmitDialogCommand is
 * not created here; the owning view assigns it.
 */
namespace DaldaVia.UI.Import
{
  using System.Collections.ObjectModel;
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Input;

  using DaldaVia.Data.DataModel;
  using DaldaVia.Data.Import;
  using DaldaVia.UI.Common.Modularity;
  using System;

  [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ColumnAdvancedOptionsViewModel : ViewModel
    {
        public static readonly DependencyProperty PreprocessFormulaProperty =
            DependencyProperty.Register("PreprocessFormula", typeof(string), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PostprocessFormulaProperty =
            DependencyProperty.Register("PostprocessFormula", typeof(string), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty OptionalProperty =
            DependencyProperty.Register("Optional", typeof(bool), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(false));

        public static readonly DependencyProperty IsKeyProperty =
            DependencyProperty.Register("IsKey", typeof(bool), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(false));

        public static readonly DependencyProperty IsPropertyMappingProperty =
            DependencyProperty.Register("IsPropertyMapping", typeof(bool), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(false));

        public static readonly DependencyProperty TargetEntityProperty =
            DependencyProperty.Register("TargetEntity", typeof(ModelEntityBase), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Unlike the two formula properties, which default to string.Empty, MappingName defaults
        /// to null.
        /// </summary>
        public static readonly DependencyProperty MappingNameProperty =
            DependencyProperty.Register("MappingName", typeof(string), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(null));

        /// <summary>
        /// The type is nullable but defaults to Unknown, so it is null only if something sets null
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty SourceColumnTypeProperty =
            DependencyProperty.Register("SourceColumnType", typeof(ImportColumnType?), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(ImportColumnType.Unknown));

        /// <summary>
        /// Choices for SourceColumnType. The collection is filled once in the constructor, and the
        /// property getter returns this same instance every time.
        /// </summary>
        ObservableCollection<ImportColumnType> sourceColumnTypes = new ObservableCollection<ImportColumnType>();

        public ColumnAdvancedOptionsViewModel()
        {
            // The seven values go in this order, and the collection keeps that order.
            this.sourceColumnTypes.Add(ImportColumnType.Unknown);
            this.sourceColumnTypes.Add(ImportColumnType.DaldaViaReference);
            this.sourceColumnTypes.Add(ImportColumnType.AlternateReference);
            this.sourceColumnTypes.Add(ImportColumnType.Text);
            this.sourceColumnTypes.Add(ImportColumnType.Numeric);
            this.sourceColumnTypes.Add(ImportColumnType.Logical);
            this.sourceColumnTypes.Add(ImportColumnType.LogicalNumeric);
        }

        public string PostprocessFormula
        {
            get
            {
                return (string)this.GetValue(PostprocessFormulaProperty);
            }

            set
            {
                this.SetValue(PostprocessFormulaProperty, value);
            }
        }

        public string PreprocessFormula
        {
            get
            {
                return (string)this.GetValue(PreprocessFormulaProperty);
            }

            set
            {
                this.SetValue(PreprocessFormulaProperty, value);
            }
        }

        public bool Optional
        {
            get
            {
                return (bool)this.GetValue(OptionalProperty);
            }

            set
            {
                this.SetValue(OptionalProperty, value);
            }
        }

        public bool IsKey
        {
            get
            {
                return (bool)this.GetValue(IsKeyProperty);
            }

            set
            {
                this.SetValue(IsKeyProperty, value);
            }
        }

        public bool IsPropertyMapping
        {
            get
            {
                return (bool)this.GetValue(IsPropertyMappingProperty);
            }

            set
            {
                this.SetValue(IsPropertyMappingProperty, value);
            }
        }

        public ModelEntityBase TargetEntity
        {
            get
            {
                return (ModelEntityBase)this.GetValue(TargetEntityProperty);
            }

            set
            {
                this.SetValue(TargetEntityProperty, value);
            }
        }

        public string MappingName
        {
            get
            {
                return (string)this.GetValue(MappingNameProperty);
            }

            set
            {
                this.SetValue(MappingNameProperty, value);
            }
        }
        public ImportColumnType? SourceColumnType
        {
            get
            {
                return (ImportColumnType?)this.GetValue(SourceColumnTypeProperty);
            }

            set
            {
                this.SetValue(SourceColumnTypeProperty, value);
            }
        }

        public ObservableCollection<ImportColumnType> SourceColumnTypes
        {
            get
            {
                return sourceColumnTypes;
            }
        }

        /// <summary>
        /// A plain auto-property that raises no dependency-property change. The view's constructor
        /// assigns it.
        /// </summary>
        public ICommand SubmitDialogCommand { get; set; }

        /// <summary>
        /// Returns an empty string when the checked formulas are valid, otherwise the message of
        /// the exception thrown by ExpressionCompiler.ValidateExpression. A property name limits
        /// the check to that formula, while null or empty checks both. When both are checked and
        /// both fail, the postprocess message overwrites the preprocess one because it runs second.
        /// </summary>
        protected override string Validate(string property)
        {
            string validate = string.Empty;

            // These string literals must match the names registered for the dependency properties.
            // For example, "PreprocessFormula" checks only the preprocess formula, while "IsKey"
            // matches neither branch and returns an empty string.
            if (property == "PreprocessFormula" || string.IsNullOrEmpty(property))
            {
                // An empty or null formula is not compiled at all, so it always counts as valid.
                if (!string.IsNullOrEmpty(this.PreprocessFormula))
                {
                    try
                    {
                        ExpressionCompiler.ValidateExpression(this.PreprocessFormula);
                    }
                    catch (Exception ex)
                    {
                        // Every exception type is caught here, so any failure inside
                        // ValidateExpression becomes an error message instead of escaping
                        // Validate.
                        validate = ex.Message;
                    }
                }
            }

            if (property == "PostprocessFormula" || string.IsNullOrEmpty(property))
            {
                if (!string.IsNullOrEmpty(this.PostprocessFormula))
                {
                    try
                    {
                        ExpressionCompiler.ValidateExpression(this.PostprocessFormula);
                    }
                    catch (Exception ex)
                    {
                        // This assignment replaces any message already set by the preprocess
                        // check.
                        validate = ex.Message;
                    }
                }
            }

            return validate;
        }
    }
}
