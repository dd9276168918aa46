/*
 * Holds one grouping level's settings: the member path to group by, a nullable auto-expand flag
 * and a nullable sort direction. Each setter stores the value first and then raises
 * PropertyChanged with the property's name, so a handler reads the new value. No setter compares
 * old and new, so assigning the same value again still raises the event. Null leaves a setting
 * unset.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A grouping of a <see cref="List"/> by a member path.
    /// </summary>
    [DataContract]
    public class Group : NamedDynamicObject
    {
        string memberPath;
        [DefaultValue(null)]
        public string MemberPath
        {
            get { return memberPath; }
            set
            {
                memberPath = value;
                OnPropertyChanged(nameof(MemberPath));
            }
        }

        bool? autoExpand;
        [DefaultValue(null)]
        public bool? AutoExpand
        {
            get { return autoExpand; }
            set
            {
                autoExpand = value;
                OnPropertyChanged(nameof(AutoExpand));
            }
        }

        SortDirection? sortDirection;
        [DefaultValue(null)]
        public SortDirection? SortDirection
        {
            get { return sortDirection; }
            set
            {
                sortDirection = value;
                OnPropertyChanged(nameof(SortDirection));
            }
        }
    }
}
