/*
 * Pairs a name with a SignalTrack; ContentProperty lets the track be written as XAML content.
 */
using System.Windows.Markup;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Source")]
    public class NamedSignalTrack {
        public string Name { get; set; }

        public SignalTrack Source { get; set; }
    }
}
