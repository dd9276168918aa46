/*
 * Asks another part of the application to show a form for one entity object and to call back when
 * the form window closes. The object is given either directly or by UUID, with an optional form
 * name, title, source control and dock position. The overload chosen decides which of these stay
 * null. Overloads without a flags parameter default Flags to SaveSaveAndCloseCancel, while the two
 * flag-taking overloads use the caller's value.
 */
using System;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event will be raised in case that a you want some other part of the application to show a form for you
    /// </summary>
    public class ShowFormEvent : CompositePresentationEvent<ShowFormEventArgs>
    {
    }

    /// <summary>
    /// Arg passed with the ShowFormEvent.  Indicates which enity object to show
    /// </summary>
    public class ShowFormEventArgs
    {
        /// <summary>
        /// The entity is passed directly, EntityObjectUuid stays null, and the default button flags
        /// apply.
        /// </summary>
        public ShowFormEventArgs(
            EntityObject entityObject,
            DataContextConnection dataContextConnection,
            string modelEntityName,
            string formName,
            string title,
            Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback)
        {
            EntityObject = entityObject;
            DataContextConnection = dataContextConnection;
            ModelEntityName = modelEntityName;
            FormName = formName;
            Title = title;
            ResponseCallback = responseCallback;
            
            Flags = ShowFormFlags.SaveSaveAndCloseCancel;
        }

        /// <summary>
        /// Same as the previous overload, but also stores the given Control as SourceControl.
        /// </summary>
        public ShowFormEventArgs(
            EntityObject entityObject,
            DataContextConnection dataContextConnection,
            string modelEntityName,
            string formName,
            string title,
            Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback,
            Control sourceControl)
        {
            EntityObject = entityObject;
            DataContextConnection = dataContextConnection;
            ModelEntityName = modelEntityName;
            FormName = formName;
            Title = title;
            ResponseCallback = responseCallback;

            Flags = ShowFormFlags.SaveSaveAndCloseCancel;
            SourceControl = sourceControl;
        }

        /// <summary>
        /// Identifies the entity only by UUID; EntityObject stays null, so a handler must check
        /// which of the two identifiers is set.
        /// </summary>
        public ShowFormEventArgs(
            Guid entityObjectUuid,
            DataContextConnection dataContextConnection,
            string modelEntityName,
            string formName,
            string title,
            Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback)
        {
            EntityObjectUuid = entityObjectUuid;
            DataContextConnection = dataContextConnection;
            ModelEntityName = modelEntityName;
            FormName = formName;
            Title = title;
            ResponseCallback = responseCallback;
            
            Flags = ShowFormFlags.SaveSaveAndCloseCancel;
        }

        /// <summary>
        /// UUID variant with a source control; DockPosition remains null.
        /// </summary>
        public ShowFormEventArgs(
            Guid entityObjectUuid,
            DataContextConnection dataContextConnection,
            string modelEntityName,
            string formName,
            string title,
            Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback,
            Control sourceControl)
        {
            EntityObjectUuid = entityObjectUuid;
            DataContextConnection = dataContextConnection;
            ModelEntityName = modelEntityName;
            FormName = formName;
            Title = title;
            ResponseCallback = responseCallback;

            Flags = ShowFormFlags.SaveSaveAndCloseCancel;
            SourceControl = sourceControl;
        }

        /// <summary>
        /// The only overload that sets DockPosition; every other one leaves it null.
        /// </summary>
        public ShowFormEventArgs(
            Guid entityObjectUuid,
            DataContextConnection dataContextConnection,
            string modelEntityName,
            string formName,
            string title,
            Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback,
            Control sourceControl, DockPosition? dockPosition)
        {
            EntityObjectUuid = entityObjectUuid;
            DataContextConnection = dataContextConnection;
            ModelEntityName = modelEntityName;
            FormName = formName;
            Title = title;
            ResponseCallback = responseCallback;

            Flags = ShowFormFlags.SaveSaveAndCloseCancel;
            SourceControl = sourceControl;
            DockPosition = dockPosition;
        }

        /// <summary>
        /// Leaves FormName, Title and ModelEntityName null, and takes Flags from the caller instead
        /// of using the default.
        /// </summary>
        public ShowFormEventArgs(
            EntityObject entityObject,
            DataContextConnection dataContextConnection,
            Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback,
            ShowFormFlags flags)
        {
            EntityObject = entityObject;
            DataContextConnection = dataContextConnection;
            ResponseCallback = responseCallback;
            Flags = flags;
        }

        /// <summary>
        /// Like the previous overload, but also sets the form name and title; ModelEntityName still
        /// stays null.
        /// </summary>
        public ShowFormEventArgs(
                EntityObject entityObject,
                DataContextConnection dataContextConnection,
                string formName,
                string title,
                Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback,
                ShowFormFlags flags)
        {
            EntityObject = entityObject;
            DataContextConnection = dataContextConnection;
            FormName = formName;
            Title = title;
            ResponseCallback = responseCallback;
            Flags = flags;
        }

        public EntityObject EntityObject { get; private set; }

        /// <summary>
        /// Nullable so that the overloads taking an entity object leave it null; only the UUID
        /// overloads assign it.
        /// </summary>
        public Guid? EntityObjectUuid { get; private set; }

        /// <summary>
        /// Receives the response and the window's closing event args; it is stored as given, so it
        /// is null if the caller passed null.
        /// </summary>
        public Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> ResponseCallback { get; private set; }

        /// <summary>
        /// No constructor sets this; a requester may assign it afterwards, and otherwise it stays
        /// null.
        /// </summary>
        public Action FormOpenedCallback { get; set; }

        /// <summary>
        /// Private setter, so the value is fixed after construction: either the default or the
        /// value from a flags overload.
        /// </summary>
        public ShowFormFlags Flags { get; private set; }

        public string Title { get; private set; }

        public string FormName { get; private set; }

        /// <summary>
        /// Assigned only by the first five overloads; the two flags overloads leave it null.
        /// </summary>
        public string ModelEntityName { get; private set; }
        /// <summary>
        /// Set by every overload.
        /// </summary>
        public DataContextConnection DataContextConnection { get; private set; }

        /// <summary>
        /// Null for every overload without a source control parameter.
        /// </summary>
        public Control SourceControl { get; private set; }

        public DockPosition? DockPosition { get; private set; }
    }
}
