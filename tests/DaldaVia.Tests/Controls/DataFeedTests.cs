using System;
using System.Globalization;
using System.Threading;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Windows.Controls.ModelEntityControls;
using Xunit;

namespace DaldaVia.Tests.Controls
{
    /// <summary>
    /// The data feed address a list copies for its filter values (NamedList's copy data feed). The controls' assembly
    /// is only loaded in an application domain of its own (see ReportDefinitionTests).
    /// </summary>
    public class DataFeedTests
    {
        [Fact]
        public void FilterValuesBecomeODataLiterals()
        {
            var domain = AppDomain.CreateDomain("DataFeed", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var runner = (FeedRunner)domain.CreateInstanceAndUnwrap(typeof(FeedRunner).Assembly.FullName, typeof(FeedRunner).FullName);
                Assert.Equal("OData.svc/Customers?Name='O''Neil'&Rate=1.5F", runner.Address());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs in the feed domain: builds the address under a German culture.
        /// </summary>
        public class FeedRunner : MarshalByRefObject
        {
            public string Address()
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                return ODataUriEncoder.BuildQueryString("Customers", new[] { new QueryParameter("Name", "O'Neil"), new QueryParameter("Rate", 1.5f), new QueryParameter("Region", null) });
            }
        }
    }
}
