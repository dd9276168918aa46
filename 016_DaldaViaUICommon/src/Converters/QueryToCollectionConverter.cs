/*
 * Turns a Selector and a "query;connectionName" parameter into an ObservableCollection that starts
 * empty and fills when an asynchronous select on the chosen data context finishes. Each call
 * stores its collection, selector and connection under a fresh Guid, which travels as the async
 * state. The completion callback ends the select and hands the results to the dispatcher captured
 * at construction. That dispatched work adds the items, preselects the item whose ObjectUuid
 * matches the selector's Tag, and drops the Guid's entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Converters
{
    public class QueryToCollectionConverter : IValueConverter
    {
        private Dispatcher dispatcher;
        private Dictionary<Guid, ObservableCollection<EntityObject>> resultLists = new Dictionary<Guid, ObservableCollection<EntityObject>>();
        private Dictionary<Guid, Selector> controls = new Dictionary<Guid, Selector>();
        private Dictionary<Guid, DataContextConnection> dataContexts = new Dictionary<Guid, DataContextConnection>();

        public QueryToCollectionConverter()
        {
            // Results are posted to this dispatcher, so the collection and selector are changed on
            // the thread that created the converter.
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Selector selector = value as Selector;
            var parameters = parameter.ToString().Split(';');
            string queryPath = parameters[0];
            var connection = DataContextConnections.Default;
            if (parameters.Count() > 1)
                connection = DataContextConnections.Current.FirstOrDefault(d => d.Name == parameters[1]);
                
            if (queryPath == null)
                throw new ArgumentException("The provided value is null or not of type string.", "parameter");
            if (selector == null)
                throw new ArgumentException("The provided value is null or not of type string.", "value");

            Guid resultListId = Guid.NewGuid();
            var resultListCollection = new ObservableCollection<EntityObject>();
            resultLists.Add(resultListId, resultListCollection);
            this.controls.Add(resultListId, selector);
            // The callback reads this dictionary before dispatching, so access to it is locked.
            lock (dataContexts)
                dataContexts.Add(resultListId, connection);

            // The Guid passed here comes back through AsyncState.State in DataSelectedFinished.
            connection.DataContext.BeginSelect(queryPath, DataSelectedFinished, resultListId);

            return resultListCollection;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private void DataSelectedFinished(IAsyncResult asyncResult)
        {
            Guid resultListId = (Guid)((AsyncState)asyncResult.AsyncState).State;
            object state;
            DataContextConnection connection;
            lock (this.dataContexts)
                connection = this.dataContexts[resultListId];
            var items = connection.DataContext.EndSelect(asyncResult, out state);

            this.dispatcher.BeginInvoke(new Action(() =>
            {
                var collection = resultLists[resultListId];
                foreach (var item in items)
                {
                    collection.Add(item);
                }

                if (controls[resultListId].Tag != null)
                {
                    // Tag must parse as a Guid; with no matching ObjectUuid the selection is left
                    // unchanged.
                    var item = collection.FirstOrDefault(e => e.ObjectUuid == new Guid(controls[resultListId].Tag.ToString()));
                    if (item != null)
                        controls[resultListId].SelectedItem = item;
                }

                // Each Convert adds one entry per dictionary, so removing them here keeps the
                // dictionaries from growing.
                resultLists.Remove(resultListId);
                controls.Remove(resultListId);
                lock (dataContexts)
                    dataContexts.Remove(resultListId);
            }));
        }
    }
}
