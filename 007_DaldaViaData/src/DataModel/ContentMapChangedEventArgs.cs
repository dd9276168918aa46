/*
 * Event data holding the content map from before and after a change; both are fixed by the
 * constructor, since the property setters are private.
 */
using System;

namespace DaldaVia.Data.DataModel
{
    internal sealed class ContentMapChangedEventArgs : EventArgs
    {
        private ContentMap oldContentMap;
        private ContentMap newContentMap;

        /// <summary>
        /// Neither argument is checked, so either may be null.
        /// </summary>
        public ContentMapChangedEventArgs(ContentMap oldContentMap, ContentMap newContentMap)
        {
            this.oldContentMap = oldContentMap;
            this.newContentMap = newContentMap;
        }

        public ContentMap OldContentMap
        {
            get { return oldContentMap; }
            private set { oldContentMap = value; }
        }

        public ContentMap NewContentMap
        {
            get { return newContentMap; }
            private set { newContentMap = value; }
        }
    }
}
