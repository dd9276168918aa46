namespace DaldaVia.Common
{
    /// <summary>
    /// A weak reference with a typed target.
    /// </summary>
    public class WeakReference<T> : System.WeakReference
        where T : class
    {
        public WeakReference(T target)
            : base(target)
        {
        }

        public new T Target
        {
            get { return (T)base.Target; }
        }
    }
}
