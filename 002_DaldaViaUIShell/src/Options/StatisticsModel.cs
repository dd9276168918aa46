/*
 * Read-only statistics model for the options dialog. The constructor fills the storage location
 * and update feed address synchronously and starts an asynchronous count query whose result later
 * sets ChunkCount. Version strings are computed on each read. Save stores nothing and asks for no
 * restart.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Reactive.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Options;
using Environment = System.Environment;

namespace DaldaVia.UI.Shell.Options
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class StatisticsModel : OptionPageModel
    {
        private string storageLocation;
        private decimal chunkCount;

        public StatisticsModel()
        {
            this.RefreshData();
        }

        public string StorageLocation
        {
            get
            {
                return this.storageLocation;
            }

            private set
            {
                this.storageLocation = value;
                this.OnPropertyChanged("StorageLocation");
            }
        }

        public decimal ChunkCount
        {
            get
            {
                return this.chunkCount;
            }

            private set
            {
                this.chunkCount = value;
                this.OnPropertyChanged("ChunkCount");
            }
        }

        public string ProgramVersion
        {
            get
            {
                // Reads the version of the assembly that contains this class, not the version of
                // the entry executable.
                return typeof(StatisticsModel).Assembly.GetName().Version.ToString();
            }
        }

        public string NETRuntimeVersion
        {
            get
            {
                return Environment.Version.ToString();
            }
        }

        public string OSVersion
        {
            get
            {
                return Environment.OSVersion.ToString();
            }
        }

        /// <summary>
        /// Neither this property nor HasUpdateFeedURI raises PropertyChanged; both are set before
        /// any binding, in the constructor.
        /// </summary>
        public string UpdateFeedURI { get; set; }

        /// <summary>
        /// Null, empty or whitespace-only values count as no feed address.
        /// </summary>
        public bool HasUpdateFeedURI => !string.IsNullOrWhiteSpace(this.UpdateFeedURI);

        public override bool Save()
        {
            return false;
        }

        private void RefreshData()
        {
            this.StorageLocation = DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename;

            // ChunkCount stays 0 until the continuation runs. If the query fails, t.Result
            // rethrows inside the continuation and ChunkCount keeps its value.
            DataContextConnections.Default.DataContext.SelectSingleAsync("From C In Chunk Select New With { .Summe = Count() }").ToTask()
                .ContinueWith(t => this.ChunkCount = (decimal)t.Result.GetMember("Summe"))
                .DebugWriteExceptions();

            // An absent appSettings key gives null, so HasUpdateFeedURI reads false.
            this.UpdateFeedURI = ConfigurationManager.AppSettings["Squirrel:UpdateUrl"];
        }
    }
}
