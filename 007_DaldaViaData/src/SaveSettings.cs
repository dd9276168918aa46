/*
 * Options for a save: whether triggers are skipped (off by default) and whether permission checks
 * are bypassed.
 */
namespace DaldaVia.Data
{
    public class SaveSettings
    {
        public SaveSettings()
        {
            SkipTriggerExecution = false;
        }

        public bool SkipTriggerExecution { get; set; }
        public bool IgnorePermissions { get; set; }
    }
}
