/*
 * Mutable record linking a dependent model entity to a dependency hierarchy; the constructor
 * creates a fresh hierarchy, while ParentDependencyHierarchy stays null and HierarchyLevel zero
 * until set.
 */
using DaldaVia.Data.Properties;

namespace DaldaVia.Data.DataModel
{
    public class Dependency
    {
        public Dependency(ModelEntityBase dependentModelEntity)
        {
            DependencyHierarchy = new DependencyHierarchy();
            DependentModelEntity = dependentModelEntity;
        }

        #region Properties

        public ModelEntityBase DependentModelEntity { get; set; }
        public DependencyHierarchy DependencyHierarchy { get; set; }
        public DependencyHierarchy ParentDependencyHierarchy { get; set; }
        public int HierarchyLevel { get; set; }
        #endregion
    }
}
