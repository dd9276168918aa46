using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data
{
    /// <summary>
    /// Executes a action method.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="entity">The entity, on which the action is executed.</param>
    /// <param name="inputSet">The results of the query.</param>
    /// <param name="parameter">The action parameter.</param>
    /// <param name="fetchModifications">The flag if the modifications should be fetched.</param>
    /// <returns>The results of the executed action.</returns>
    internal delegate ActionResult ExecuteAction(ModelAction action, IEnumerable<EntityObject> inputSet, ModelEntityBase entity, EntityObject parameter, bool fetchModifications);
    
    /// <summary>
    /// Returns the Model.
    /// </summary>
    /// <returns>The Data Model.</returns>
    internal delegate Model GetModel();

    /// <summary>
    /// Gets the result of a script function.
    /// </summary>
    /// <param name="listName">Name of the list.</param>
    /// <param name="methodName">Name of the method.</param>
    /// <param name="queryParameters">The query parameters.</param>
    /// <returns>Result Items.</returns>
    internal delegate ICollection<EntityObject> GetScriptResultByListName(string listName, string methodName, IEnumerable<QueryParameter> queryParameters);
}
