using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.Reports
{
    /// <summary>
    /// A named action offered by a list view.
    /// </summary>
    [DataContract]
    public class ViewAction : NamedDynamicObject
    {
    }
}
