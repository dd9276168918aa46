/*
 * Contract exposing a Strings member typed only as object.
 */
namespace DaldaVia.UI.Common {
    public interface IResourceHolder {
        object Strings { get; }
    }
}
