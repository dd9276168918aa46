/*
 * Pairs a name with a Detail; ContentProperty lets the detail be written as XAML content.
 */
using System.Windows.Markup;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Source")]
    public class NamedDetail {
        public string Name { get; set; }

        public Detail Source { get; set; }
    }
}
