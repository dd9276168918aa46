namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Static class to create <see cref="ImportServiceClient"/> instances.
    /// </summary>
    public static class ImportServiceClientFactory
    {
        /// <summary>
        /// Creates an <see cref="ImportServiceClient"/> that operates with an existing data context.
        /// </summary>
        /// <param name="existingDataContext">Existing data context to use.</param>
        public static ImportServiceClientLocal Create(DataContext existingDataContext, DataContextSettings dataContextSettings)
        {
            return new ImportServiceClientLocal(existingDataContext, dataContextSettings);
        }
    }
}
