namespace DaldaVia.UI.Common.Events
{
	/// <summary>
	/// Defines a class that manages publication and subscription to events.
	/// </summary>
	/// <remarks>
	/// The <see cref="IEventAggregator"/> allows loosely coupled message publication and subscription. 
	/// To arrange this, the <see cref="IEventAggregator"/> stores a reference to each instance of <see cref="EventBase"/> that is created, 
	/// so that all publishers and subscribers use the same instance. The <see cref="EventAggregator"/> is a loosely-typed collection 
	/// of events, with each event being strongly typed.
	/// </remarks>
	public interface IEventAggregator
	{
		/// <summary>
		/// Gets an instance of an event type.
		/// The returned instance is shared with all publishers and subscribers.
		/// </summary>
		/// <typeparam name="TEventType">The type of event to get.
		/// This must inherit from <see cref="EventBase"/>.</typeparam>
		/// <returns>A shared instance of an event object of type <typeparamref name="TEventType"/>.</returns>
		TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
	}

}
