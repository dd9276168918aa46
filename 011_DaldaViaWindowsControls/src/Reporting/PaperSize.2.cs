/*
 * Holds a paper format's name with its width and height.
 */
namespace DaldaVia.Windows.Controls.Reporting
{
    public class PaperSize
    {
        public string PaperName { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
    }
}
