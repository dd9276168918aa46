using System;

namespace DaldaVia.SignalProcessing.Details
{
    /// <summary>
    /// One word with its ranking and the time spent on it.
    /// </summary>
    public class RankedWord
    {
        /// <summary>
        /// The word.
        /// </summary>
        public string Word { get; set; }

        /// <summary>
        /// The ranking.
        /// </summary>
        public double Ranking { get; set; }

        /// <summary>
        /// The tome the word was used (Browser tab time most of the time).
        /// </summary>
        public TimeSpan Time { get; set; }
    }
}
