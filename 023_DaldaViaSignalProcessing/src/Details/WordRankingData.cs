/*
 * Detail that stores RankedWord entries built from word, ranking and time triples, in insertion
 * order with duplicates kept, and enumerates them through the list's enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.Data;

namespace DaldaVia.SignalProcessing.Details
{
    public class WordRankingData : Detail, IEnumerable<RankedWord>
    {
        private List<RankedWord> rankingData = new List<RankedWord>();

        public void Add(string word, double ranking, TimeSpan time)
        {
            rankingData.Add(new RankedWord { Word = word, Ranking = ranking, Time = time });
        }

        public IEnumerator<RankedWord> GetEnumerator()
        {
            return rankingData.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return rankingData.GetEnumerator();
        }
    }
}
