/*
 * Carries the user, the data context and the model entity against which an action's conditions are
 * judged.
 */
using System;

namespace DaldaVia.Data.DataModel.Actions
{
    public class ModelActionContext
    {
        public Guid CurrentUserId { get; set; }

        private DataContext dataContext;

        /// <summary>
        /// Gets or sets the database context object to use.
        /// </summary>
        /// <remarks>This will always return a valid reference to the DataContext, unless this 
        /// object has been constructed with an IDataContext instance that does not implement
        /// type DataContext.</remarks>
        public DataContext DataContext
        {
            // Each getter prefers its own field and falls back to the other one. An IDataContext
            // set to a DataContext instance also serves this property; one of another type leaves
            // it null. If both are set to different objects, the two properties disagree.
            get { return this.dataContext ?? this.abstractDataContext as DataContext; }
            set { this.dataContext = value; }
        }

        private IDataContext abstractDataContext;

        public IDataContext IDataContext
        {
            get { return this.abstractDataContext ?? this.dataContext; }
            set { this.abstractDataContext = value; }
        }

        public ModelEntityBase ModelEntity { get; set; }
    }
}
