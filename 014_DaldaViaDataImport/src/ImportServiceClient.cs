using System;
using System.Collections.Generic;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Base class that handles communication with data import service.
    /// </summary>
    public abstract class ImportServiceClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportServiceClient"/> class.
        /// </summary>
        /// <param name="dataContext">Data context to use.</param>
        public ImportServiceClient(DataContext dataContext)
        {
            DataContext = dataContext;
        }

        /// <summary>
        /// Data context to use.
        /// </summary>
        protected DataContext DataContext { get; private set; }

        /// <summary>
        /// Imports data into data model.
        /// </summary>
        /// <param name="importDefinition">Import book definition to use.</param>
        /// <param name="sourceData">Source data (package) to import.</param>
        /// <param name="sourceFileName">File name of source data package (if not given a time stamp is used).</param>
        /// <param name="saveOnSuccess">Whether or not to save the data after successful import.</param>
        /// <param name="importTaskId">Import state object guid that is used to communicate the import progess.</param>
        /// <param name="definitionId">GUID of the import definition this import process uses. Only consumed by the CSV import.</param>
        /// <param name="definitionName">Name of the import definition by which this import process was started.</param>
        public abstract void Import(string importDefinition, byte[] sourceData, string sourceFileName, bool saveOnSuccess, Guid importTaskId, Guid? definitionId, string definitionName);

        /// <summary>
        /// Restores previewed source data from source.
        /// </summary>
        /// <param name="sourceProvider">Source provider (used to determine how to deserialize the data).</param>
        /// <param name="sourceData">Source data (stored, previously loaded with <see cref="LoadPreviewData(string, byte[], int, Dictionary{string, int}, int)"/> to deserialize).</param>
        /// <returns>Observable containing the deserialized source data.</returns>
        public abstract IObservable<PreviewWorkbook> LoadPreviewData(string sourceProvider, byte[] sourceData, int sampleSize, Dictionary<string, int> headerRowPositions = null, int defaultHeaderRowNumber = 1);

        /// <summary>
        /// Stores source data that was loaded with <see cref="LoadPreviewData(string, byte[], int, Dictionary{string, int}, int)"/> modified by the user.
        /// </summary>
        /// <param name="sourceProvider">Source provider that was used to load the source data.</param>
        /// <param name="previewWorkbook">Preview data to store (can be loaded again via <see cref="LoadPreviewData(string, byte[], int, Dictionary{string, int}, int)"/>).</param>
        /// <returns>Observable containing the raw (encoded) source data.</returns>
        public abstract IObservable<byte[]> SavePreviewData(string sourceProvider, PreviewWorkbook previewWorkbook);
    }
}
