/*
 * Holds a link's settings as four nullable, change-notifying properties: a target string, navigate
 * content of any type, a title and a dock position. Every setter assigns its backing field before
 * raising PropertyChanged with the property name, so handlers see the new value. Because no setter
 * compares values, assigning an equal value raises the event again.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A link of a cell: what it opens (Target, NavigateContent), its title and where it docks.
    /// </summary>
    [DataContract]
    public class Hyperlink : NamedDynamicObject
    {
        string target;
        [DefaultValue(null)]
        public string Target
        {
            get { return target; }
            set
            {
                target = value;
                OnPropertyChanged(nameof(Target));
            }
        }

        /// <summary>
        /// Typed as object, so any value can be assigned; nothing here checks or converts it before
        /// it is stored.
        /// </summary>
        object navigateContent;
        [DefaultValue(null)]
        public object NavigateContent
        {
            get { return navigateContent; }
            set
            {
                navigateContent = value;
                OnPropertyChanged(nameof(NavigateContent));
            }
        }

        string title;
        [DefaultValue(null)]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        DockPosition? dockPosition;
        [DefaultValue(null)]
        public DockPosition? DockPosition
        {
            get { return dockPosition; }
            set
            {
                dockPosition = value;
                OnPropertyChanged(nameof(DockPosition));
            }
        }
    }
}
