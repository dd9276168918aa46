// Plain stand-in of Outlook's explorers and navigation pane: the calendar module lists the profile's own calendar only.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlFolderDisplayMode
    {
        olFolderDisplayNormal = 0,
    }

    public class MAPIFolder
    {
        /// <summary>
        /// A fresh random ID for each instance here; Outlook's EntryID is assigned by the store and
        /// persists.
        /// </summary>
        public string EntryID { get; } = Guid.NewGuid().ToString("N").ToUpperInvariant();
    }

    public class Explorers
    {
        public Explorer Add(MAPIFolder folder, OlFolderDisplayMode displayMode)
        {
            return new Explorer(folder);
        }
    }

    public class Explorer
    {
        internal Explorer(MAPIFolder folder)
        {
            this.NavigationPane = new NavigationPane { CurrentModule = new CalendarModule(folder) };
        }

        public NavigationPane NavigationPane { get; }
    }

    public class NavigationPane
    {
        public NavigationModule CurrentModule { get; internal set; }
    }

    public class NavigationModule
    {
    }

    /// <summary>
    /// The calendar module of an explorer opened on a calendar: one group holding that calendar.
    /// </summary>
    public class CalendarModule : NavigationModule
    {
        internal CalendarModule(MAPIFolder calendar)
        {
            var folder = calendar as Folder;
            // One group holding only this folder, whereas Outlook lists every calendar group of
            // the profile.
            var group = new NavigationGroup { Name = "My Calendars" };
            group.NavigationFolders.Add(new NavigationFolder { Folder = calendar, DisplayName = folder != null ? folder.Name : string.Empty });
            this.NavigationGroups.Add(group);
        }

        public List<NavigationGroup> NavigationGroups { get; } = new List<NavigationGroup>();
    }

    public class NavigationGroup
    {
        public string Name { get; set; }

        public List<NavigationFolder> NavigationFolders { get; } = new List<NavigationFolder>();
    }

    public class NavigationFolder
    {
        public string DisplayName { get; set; }

        public MAPIFolder Folder { get; set; }
    }
}
