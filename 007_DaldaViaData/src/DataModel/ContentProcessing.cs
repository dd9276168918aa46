/*
 * Lists how content is processed: unchanged, compressed, encrypted, or both.
 */
namespace DaldaVia.Data.DataModel
{
    public enum ContentProcessing
    {
        None,
        Compress,
        Encrypt,
        CompressAndEncrypt
    }
}
