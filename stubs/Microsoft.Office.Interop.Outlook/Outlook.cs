// Plain stand-in of the Outlook application: a profile whose calendar and sent items hold nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderSentMail = 5,
        olFolderCalendar = 9,
    }

    public enum OlSensitivity
    {
        olNormal,
        olPersonal,
        olPrivate,
        olConfidential
    }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();

        public Explorers Explorers { get; } = new Explorers();
    }

    public class NameSpace
    {
        private readonly Folder calendar = new Folder { Name = "Calendar" };
        private readonly Folder sentMail = new Folder { Name = "Sent Items" };

        public Folder GetDefaultFolder(OlDefaultFolders folderType)
        {
            switch (folderType)
            {
                case OlDefaultFolders.olFolderCalendar:
                    return this.calendar;
                case OlDefaultFolders.olFolderSentMail:
                    return this.sentMail;
                default:
                    throw new COMException("The profile has no folder of type " + folderType + ".");
            }
        }

        public Folder GetFolderFromID(string entryIDFolder, object entryIDStore)
        {
            // Always throws here; Outlook returns the folder with that entry ID when the store
            // holds it.
            throw new COMException("The profile has no folder with the ID '" + entryIDFolder + "'.");
        }
    }

    public class Folder : MAPIFolder
    {
        public string Name { get; set; }

        public Items Items { get; } = new Items();
    }

    public class AppointmentItem
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string Subject { get; set; }

        public string Location { get; set; }

        public bool AllDayEvent { get; set; }

        public OlSensitivity Sensitivity { get; set; }
    }

    public class MailItem
    {
        public DateTime SentOn { get; set; }

        public string To { get; set; }

        public string Subject { get; set; }

        public string EntryID { get; set; }
    }

    /// <summary>
    /// The items of a folder; the stand-in's folders hold none, so every restriction is empty too.
    /// </summary>
    public class Items : IEnumerable
    {
        private readonly List<AppointmentItem> items = new List<AppointmentItem>();
        private int position;

        /// <summary>
        /// Has no effect here.
        /// </summary>
        public bool IncludeRecurrences { get; set; }

        public Items Restrict(string filter)
        {
            // The filter is ignored and the result is always empty; Outlook returns the matching
            // items.
            return new Items();
        }

        /// <summary>
        /// Does nothing here; Outlook sorts the items by the property.
        /// </summary>
        public void Sort(string property, object descending)
        {
        }

        public AppointmentItem GetFirst()
        {
            this.position = 0;
            return this.GetNext();
        }

        public AppointmentItem GetNext()
        {
            return this.position < this.items.Count ? this.items[this.position++] : null;
        }

        public IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
    }
}
