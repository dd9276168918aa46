/*
 * A provider registered by name in DynamicTypeProvider.TypeNameProviders.
 */
namespace DaldaVia.Data.Extensibility
{
    public interface ITypeNameProvider
    {
    }
}
