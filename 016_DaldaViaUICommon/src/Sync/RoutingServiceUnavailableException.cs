/*
 * Exception type with only a parameterless constructor, adding nothing to Exception.
 */
using System;

namespace DaldaVia.UI.Common.Sync
{
	public class RoutingServiceUnavailableException : Exception
	{
		public RoutingServiceUnavailableException() : base() {}
	}
}
