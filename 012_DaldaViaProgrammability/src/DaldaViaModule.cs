/*
 * Framework module whose construction registers all types in its own assembly with the data model
 * programmability layer.
 */
namespace DaldaVia.Programmability {
    using DaldaVia.Common.Modularity;

    [FrameworkModuleMetadata(InvariantFriendlyName = "DaldaViaModule", Type = typeof(DaldaViaModule))]
    public class DaldaViaModule : FrameworkModule {

        public DaldaViaModule() {
            DaldaVia.UI.Common.DataModel.Programmability.RegisterTypes(typeof(DaldaViaModule).Assembly);
        }


    }
}
