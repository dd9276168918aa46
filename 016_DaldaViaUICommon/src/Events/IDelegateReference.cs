using System;

namespace DaldaVia.UI.Common.Events
{
	/// <summary>
	/// Contract to be fulfilled by objects that hold a <see cref="Target"/> delegate.
	/// </summary>
	public interface IDelegateReference
	{
		/// <summary>
		/// Gets the <see cref="Delegate"/> referenced by this <see cref="IDelegateReference"/>.
		/// </summary>
		Delegate Target { get; }
	}
}
