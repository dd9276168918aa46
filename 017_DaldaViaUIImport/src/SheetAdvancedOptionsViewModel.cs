/*
 * Holds the title and the insert and update expressions for the advanced sheet options dialog as
 * dependency properties. Validate checks each non-empty expression with
 * ExpressionCompiler.ValidateExpression and returns the exception message as the error text. An
 * empty property name checks both expressions. The submit command is assigned by the view that
 * owns this model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Import{
    /// <summary>
    /// Advanced sheet options dialog view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SheetAdvancedOptionsViewModel : ViewModel
    {
        #region Properties

        /// <summary>
        /// Expression properties
        /// </summary>
        public static readonly DependencyProperty HandleOnInsertExpressionProperty = DependencyProperty.Register("HandleOnInsertExpression", typeof(string), typeof(SheetAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The default is string.Empty, so an expression that was never set reads as empty and
        /// passes validation.
        /// </summary>
        public static readonly DependencyProperty HandleOnUpdateExpressionProperty = DependencyProperty.Register("HandleOnUpdateExpression", typeof(string), typeof(SheetAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Title property
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SheetAdvancedOptionsViewModel), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Initializes a new instance of the SheetAdvancedOptionsViewModel class.
        /// </summary>
        public SheetAdvancedOptionsViewModel()
            : base() { }

        #region UI Properties

        /// <summary>
        /// Gets or sets the expression handling inserts
        /// </summary>
        public string HandleOnInsertExpression
        {
            get
            {
                return (string)GetValue(HandleOnInsertExpressionProperty);
            }

            set
            {
                SetValue(HandleOnInsertExpressionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the expression handling updates
        /// </summary>
        public string HandleOnUpdateExpression
        {
            get
            {
                return (string)GetValue(HandleOnUpdateExpressionProperty);
            }

            set
            {
                SetValue(HandleOnUpdateExpressionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Title
        /// </summary>
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }

            set
            {
                SetValue(TitleProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Assigned by the SheetAdvancedOptions constructor.
        /// </summary>
        public ICommand SubmitDialogCommand { get; set; }

        #region Validation

        /// <summary>
        /// Returns an empty string when the expressions are valid; an empty or null expression is
        /// never compiled.
        /// </summary>
        protected override string Validate(string property)
        {
            string result = string.Empty;

            // A null or empty property name means the whole object is being validated, so both
            // expression blocks run.
            if (property == "HandleOnInsertExpression" || string.IsNullOrEmpty(property))
            {
                if (!string.IsNullOrEmpty(HandleOnInsertExpression))
                {
                    try
                    {
                        ExpressionCompiler.ValidateExpression(HandleOnInsertExpression);
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception from ValidateExpression counts as invalid, and its message
                        // becomes the error text.
                        result = ex.Message;
                    }
                }
            }

            // When both expressions fail during a whole-object check, this block runs second, so
            // the update expression's message replaces the insert message.
            if (property == "HandleOnUpdateExpression" || string.IsNullOrEmpty(property))
            {
                if (!string.IsNullOrEmpty(HandleOnUpdateExpression))
                {
                    try
                    {
                        ExpressionCompiler.ValidateExpression(HandleOnUpdateExpression);
                    }
                    catch (System.Exception ex)
                    {
                        result = ex.Message;
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
