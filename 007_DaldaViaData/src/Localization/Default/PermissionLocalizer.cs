/*
 * Adds an ErrorMessage string to the shared element localizer data. Cloning, merging, clearing and
 * visitor traversal all extend the base behaviour so that this string is carried along.
 */
namespace DaldaVia.Data.Localization.Default
{
    public class PermissionLocalizer : ModelElementLocalizer
    {
        public PermissionLocalizer(string name)
            : base(name)
        {
            // The string localizer's name is the literal "ErrorMessage". The validator uses the
            // same field name in its reports.
            errorMessage = new StringLocalizer("ErrorMessage");
        }

        public PermissionLocalizer(PermissionLocalizer source)
            : base(source)
        {
            // Builds a new StringLocalizer from the source's error message rather than reusing the
            // source's instance.
            errorMessage = new StringLocalizer(source.errorMessage);
        }

        private StringLocalizer errorMessage;
        public StringLocalizer ErrorMessage { get { return errorMessage; } }

        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            // The error message is visited after the base element's data and before PostVisit.
            visitor.Visit(this.ErrorMessage);
            visitor.PostVisit(this);
        }

        public override void MergeFrom(ModelElementLocalizer source)
        {
            base.MergeFrom(source);
            // Merging from any other localizer type merges only the base part and leaves
            // ErrorMessage untouched.
            if (source is PermissionLocalizer)
            {
                this.ErrorMessage.MergeFrom((source as PermissionLocalizer).ErrorMessage);
            }
        }

        public override void RemoveLocalizations()
        {
            base.RemoveLocalizations();

            // Clears every culture of the error message after the base data is cleared.
            this.ErrorMessage.RemoveAllCultures();
        }

        public override ModelElementLocalizer Clone()
        {
            return new PermissionLocalizer(this);
        }
    }
}
