// Plain stand-in of the Outlook application: a profile whose calendar holds no appointments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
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
    }

    public class NameSpace
    {
        private readonly Folder calendar = new Folder { Name = "Calendar" };

        public Folder GetDefaultFolder(OlDefaultFolders folderType)
        {
            if (folderType != OlDefaultFolders.olFolderCalendar)
            {
                throw new COMException("The profile has no folder of type " + folderType + ".");
            }

            return this.calendar;
        }

        public Folder GetFolderFromID(string entryIDFolder, object entryIDStore)
        {
            throw new COMException("The profile has no folder with the ID '" + entryIDFolder + "'.");
        }
    }

    public class Folder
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

    /// <summary>
    /// The items of a folder; the stand-in's folders hold none, so every restriction is empty too.
    /// </summary>
    public class Items : IEnumerable
    {
        private readonly List<AppointmentItem> items = new List<AppointmentItem>();
        private int position;

        public bool IncludeRecurrences { get; set; }

        public Items Restrict(string filter)
        {
            return new Items();
        }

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
