/*
 * Carries the data context, the target entity and the current user's id that an action runs with.
 */
using System;

namespace DaldaVia.Data.DataModel.Actions
{
    public class ModelActionContext
    {
        public IDataContext IDataContext
        {
            // Falls back to the DataContext field when no interface value was set.
            get { return abstractDataContext ?? dataContext; } 
            set
            {
                abstractDataContext = value;
            } 
        }
        private IDataContext abstractDataContext;


        public DataContext DataContext
        {
            // Uses the interface value only when it is a DataContext, and otherwise yields null.
            get { return dataContext ?? abstractDataContext as DataContext; }
            set
            {
                dataContext = value;
            }
        }
        private DataContext dataContext;

        public ModelEntityBase ModelEntity { get; set; }

        public Guid CurrentUserId { get; set; }
    }
}
