using System;

namespace DaldaVia.UI.Common.Events
{
	/// <summary>
	/// Defines a subscription to an event.
	/// </summary>
	public interface IEventSubscription
	{
		/// <summary>
		/// Gets or sets the <see cref="SubscriptionToken"/> that identifies the subscription.
		/// </summary>
		SubscriptionToken SubscriptionToken { get; set; }

		/// <summary>
		/// Runs an action against the handler bound in this subcription.
		/// </summary>
		/// <returns></returns>
		Action<object[]> GetExecutionStrategy();
	}
}
