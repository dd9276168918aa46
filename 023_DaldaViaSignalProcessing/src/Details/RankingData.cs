/*
 * Detail that collects entity and score pairs in a list, keeping insertion order and allowing the
 * same entity more than once. Both enumerators return the list's own enumerator, so adding while
 * enumerating throws.
 */
using System.Collections;
using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.Data;

namespace DaldaVia.SignalProcessing.Details
{
    public class RankingData : Detail, IEnumerable<KeyValuePair<EntityObject, double>>
    {
        private List<KeyValuePair<EntityObject, double>> rankingData = new List<KeyValuePair<EntityObject, double>>();

        public void Add(EntityObject entityObject, double value)
        {
            rankingData.Add(new KeyValuePair<EntityObject, double>(entityObject, value));
        }

        public IEnumerator<KeyValuePair<EntityObject, double>> GetEnumerator()
        {
            return rankingData.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return rankingData.GetEnumerator();
        }
    }
}
