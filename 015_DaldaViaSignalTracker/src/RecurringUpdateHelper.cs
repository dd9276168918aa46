/*
 * Keeps one entity object that is saved again on each Update, such as the lineage row whose end
 * time moves forward while recording runs.
 */
using DaldaVia.Data;

namespace DaldaVia.SignalTracker
{
    public class RecurringUpdateHelper
    {
        private readonly DataContext dataContext;

        public RecurringUpdateHelper(DataContext dataContext, EntityObject entityObject)
        {
            this.dataContext = dataContext;
            EntityObject = entityObject;
        }

        public EntityObject EntityObject { get; private set; }

        public void Update()
        {
            dataContext.SaveObject(EntityObject);
        }
    }
}
