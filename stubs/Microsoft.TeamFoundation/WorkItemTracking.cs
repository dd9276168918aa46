// Plain stand-in of the TFS work item client types: work items, their revisions and fields, and the query, which needs a server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public enum CoreField
    {
        Title,
        State,
        Rev,
        AssignedTo,
        TeamProject,
        WorkItemType,
        AreaPath,
        IterationPath,
        NodeName,
        CreatedBy,
        CreatedDate,
        ChangedDate,
        Description,
        Reason,
        History,
    }

    public class Field
    {
        public string Name { get; set; }

        public CoreField? CoreField { get; set; }

        public object Value { get; set; }
    }

    public class FieldCollection : List<Field>
    {
        public Field this[string name]
        {
            // A missing name makes First throw InvalidOperationException; the library throws
            // FieldDefinitionNotExistException.
            get { return this.First(f => f.Name == name); }
        }

        public Field this[CoreField coreField]
        {
            get { return this.First(f => f.CoreField == coreField); }
        }
    }

    public class Revision
    {
        public FieldCollection Fields { get; } = new FieldCollection();
    }

    public class WorkItem
    {
        public int Id { get; set; }

        public Uri Uri { get; set; }

        public string Title { get; set; }

        public List<Revision> Revisions { get; } = new List<Revision>();
    }

    public class WorkItemCollection : List<WorkItem>
    {
    }

    public class Project
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Abstract here and Query has no body, unlike the library's concrete store.
    /// </summary>
    public abstract class WorkItemStore
    {
        public abstract IEnumerable<Project> Projects { get; }

        public abstract WorkItemCollection Query(string wiql, IDictionary context);
    }
}
