/*
 * Pairs a module entity with the connection it came from. FriendlyName is evaluated on each read
 * from the module's optional SYS_UIModuleInvariantFriendlyName expression in that connection's
 * data context environment.
 */
using System;
using DaldaVia.UI.Common;
using DaldaVia.Data;
using DaldaVia.Windows.Controls;
using DaldaVia.Data.Security;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    public class ObjectExplorerModuleViewModel
    {
        #region constructors
        
        public ObjectExplorerModuleViewModel(DataContextConnection dataContextConnection,
            EntityObject module)
        {
            this.Module = module;

            this.DataContextConnection = dataContextConnection;
        }

        #endregion

        #region properties
        
        public EntityObject Module { get; private set; }

        /// <summary>
        /// Gets the data context connection relevant for this viewmodel.
        /// </summary>
        public DataContextConnection DataContextConnection { get; private set; }


        /// <summary>
        /// Nothing is cached, so each read evaluates the expression again; the as cast turns a
        /// non-string result into null.
        /// </summary>
        public string FriendlyName => Data.DataModel.ExpressionCompiler.EvaluateOptionalExpression(this.Module, "SYS_UIModuleInvariantFriendlyName", this.DataContextConnection.DataContext.Environment) as string;

        #endregion

    }


}
