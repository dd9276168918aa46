/*
 * Plain settable holder for AM and PM designator strings.
 */
namespace DaldaVia.UI.Common.Culture
{
    public class CustomCultureInfo
    {
        public string AMDesignator
        {
            get;
            set;
        }

        public string PMDesignator
        {
            get;
            set;
        }
    }
}
