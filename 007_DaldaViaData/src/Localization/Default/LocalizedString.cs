/*
 * Holds one culture's text along with a dirty flag. The flag is set when Text changes through its
 * setter and stays set until ClearDirtyFlag is called.
 */
namespace DaldaVia.Data.Localization.Default
{
    public class LocalizedString
    {
        private string culture;
        private string text;
        private bool dirty; //en: Indicates whether this element needs to be saved.  //de: Zeigt an, ob dieses element gespeichert werden muss.

        public LocalizedString(string culture, string text, bool dirty)
        {
            this.culture = culture;
            this.text = text;
            this.dirty = dirty;
        }

        /// <summary>
        /// The copy keeps the source's dirty flag, so an unsaved change stays marked on the copy.
        /// </summary>
        public LocalizedString(LocalizedString source)
        {
            this.culture = source.culture;
            this.text = source.text;
            this.dirty = source.dirty;
        }

        public string Culture
        {
            get { return this.culture; }
        }

        public string Text
        {
            get { return this.text; }
            set
            {
                // Assigning the same text again does not mark the string dirty.
                if (this.text != value)
                {
                    this.text = value;
                    this.dirty = true;
                }
            }
        }

        public bool Dirty
        {
            get { return this.dirty; }
        }

        /// <summary>
        /// Callers reset the flag themselves once the text has been saved. Nothing here does it
        /// automatically.
        /// </summary>
        public void ClearDirtyFlag()
        {
            this.dirty = false;
        }
    }
}
