/*
 * Base class for per-element localizers. Each one holds a name and a FriendlyName StringLocalizer.
 * Accept, MergeFrom and RemoveLocalizations handle the friendly name and are virtual, so
 * subclasses can add their own texts.
 */
namespace DaldaVia.Data.Localization.Default
{
    public abstract class ModelElementLocalizer
    {
        private string name;

        /// <summary>
        /// LocalizerCollection's indexer calls this constructor through Activator, passing the
        /// lookup name.
        /// </summary>
        public ModelElementLocalizer(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The field initializer runs before this body, so its default StringLocalizer is replaced
        /// by a copy of the source's.
        /// </summary>
        public ModelElementLocalizer(ModelElementLocalizer source)
        {
            this.name = source.name;
            this.friendlyName = new StringLocalizer(source.friendlyName);
        }

        public string Name
        {
            get { return this.name; }
        }

        private StringLocalizer friendlyName = new StringLocalizer("FriendlyName");
        public StringLocalizer FriendlyName
        {
            get { return this.friendlyName; }
        }

        public virtual void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this.FriendlyName);
        }

        public abstract ModelElementLocalizer Clone();

        public virtual void MergeFrom(ModelElementLocalizer source)
        {
            this.FriendlyName.MergeFrom(source.FriendlyName);
        }

        /// <summary>
        /// Empties all cultures of the friendly name, but the localizer itself remains.
        /// </summary>
        public virtual void RemoveLocalizations()
        {
            this.FriendlyName.RemoveAllCultures();
        }
    }
}
