/*
 * Holds a delegate either strongly or as a weak reference to its target plus its method and
 * delegate type. Target rebuilds a callable delegate on demand. A weakly held delegate does not
 * keep its target object alive, so once that object is collected, Target returns null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// Class used to hold a reference to a delegate
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class DelegateReference : IDelegateReference
    {
        /// <summary>
        /// Set only when the reference is kept alive; otherwise it is null, which tells Target to
        /// rebuild the delegate.
        /// </summary>
        private readonly Delegate @delegate;
        private readonly WeakReference weakReference;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateReference"/> class.
        /// </summary>
        /// <param name="delegate">The original delegate.</param>
        /// <param name="keepReferenceAlive">If <c>false</c> hold a <see cref="WeakReference"/> to the <paramref name="delegate"/>.</param>
        /// <remarks>
        /// This class does not create a reference to <paramref name="delegate"/> if it references a static method or
        /// if <paramref name="keepReferenceAlive"/> is set to <c>false</c>.
        /// </remarks>
        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException("delegate");
            }

            if (keepReferenceAlive)
            {
                this.@delegate = @delegate;
            }
            else
            {
                // Only the target is held weakly; the method and delegate type are stored strongly
                // so that an equivalent delegate can be recreated later.
                weakReference = new WeakReference(@delegate.Target);
                method = @delegate.Method;
                delegateType = @delegate.GetType();
            }

        }

        public Delegate Target
        {
            get
            {
                if (@delegate != null)
                    return @delegate;
                return TryGetDelegate();
            }
        }

        private Delegate TryGetDelegate()
        {
            // A static method has no target, so the delegate is recreated with a null target and
            // never expires.
            if (method.IsStatic)
            {
                return Delegate.CreateDelegate(delegateType, null, method);
            }

            object target = weakReference.Target;

            if (target != null)
            {
                return Delegate.CreateDelegate(delegateType, target, method);
            }

            // The target has been collected, so no delegate can be rebuilt.
            return null;
        }

    }
}
