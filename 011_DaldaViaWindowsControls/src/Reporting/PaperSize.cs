/*
 * Plain data holder for a named paper size with decimal width and height.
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
