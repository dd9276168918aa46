/*
 * Extends ModelElementLocalizer with a second localized string, the error message. Each base
 * operation it overrides (visiting, merging, removing localizations and cloning) runs the base
 * step first and then handles the error message.
 */
namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// Localizations of a validation rule: its friendly name and its error message.
    /// </summary>
    public class ValidationRuleLocalizer : ModelElementLocalizer
    {
        public ValidationRuleLocalizer(string name)
            : base(name)
        {
            errorMessage = new StringLocalizer("ErrorMessage");
        }

        public ValidationRuleLocalizer(ValidationRuleLocalizer source)
            : base(source)
        {
            // Builds a new StringLocalizer from the source's texts, dirty flags and deleted
            // cultures, so edits to the clone do not touch the source's error message.
            errorMessage = new StringLocalizer(source.errorMessage);
        }

        private StringLocalizer errorMessage;
        public StringLocalizer ErrorMessage { get { return errorMessage; } }

        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            // The visitor sees the rule first, then the base's strings, then the error message,
            // and finally PostVisit.
            visitor.Visit(this.ErrorMessage);
            visitor.PostVisit(this);
        }

        public override void MergeFrom(ModelElementLocalizer source)
        {
            base.MergeFrom(source);
            // A source of another localizer kind merges only the base's strings. The error message
            // stays as it is.
            if (source is ValidationRuleLocalizer)
            {
                this.ErrorMessage.MergeFrom((source as ValidationRuleLocalizer).ErrorMessage);
            }
        }

        public override void RemoveLocalizations()
        {
            base.RemoveLocalizations();
            this.ErrorMessage.RemoveAllCultures();
        }

        public override ModelElementLocalizer Clone()
        {
            return new ValidationRuleLocalizer(this);
        }
    }
}
