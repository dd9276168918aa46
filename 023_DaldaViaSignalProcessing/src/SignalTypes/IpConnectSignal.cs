/*
 * Duration signal describing a network connection by interface, host, DNS suffix, gateway, DHCP
 * server, network name and optional network Guid. A display name is chosen from those values.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class IpConnectSignal : DurationSignal
	{
		public IpConnectSignal(DateTime beginTime, DateTime endTime, string interfaceName, string hostName, string dnsSuffix, string gatewayName, string dhcpServerName, string networkName, Guid? networkId) : base(beginTime, endTime)
		{
			this.InterfaceName = interfaceName;
			this.HostName = hostName;
			this.DNSSuffix = dnsSuffix;
			this.GatewayName = gatewayName;
			this.DHCPServerName = dhcpServerName;
			this.NetworkName = networkName;
			this.NetworkId = networkId;
		}

		public string InterfaceName { get; private set; }

		public string HostName { get; private set; }

		public string DNSSuffix { get; private set; }

		public string GatewayName { get; private set; }

		public string DHCPServerName { get; private set; }

		public string NetworkName { get; private set; }

		public Guid? NetworkId { get; private set; }

		/// <summary>
		/// Returns the first non-empty of NetworkName, DNSSuffix and HostName. With NetworkName
		/// empty and DNSSuffix "corp.local", the suffix is returned; with all three empty, the
		/// result is string.Empty.
		/// </summary>
		public string RelevantName
		{
			get
			{
				if (!string.IsNullOrEmpty(this.NetworkName))
				{
					return this.NetworkName;
				}
				if (!string.IsNullOrEmpty(this.DNSSuffix))
				{
					return this.DNSSuffix;
				}
				if (!string.IsNullOrEmpty(this.HostName))
				{
					return this.HostName;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Copies every field onto the new span, so a clipped connection keeps all its details.
		/// </summary>
		public override DurationSignal CloneForDuration(DateTime newBeginTime, DateTime newEndTime)
		{
			return new IpConnectSignal(newBeginTime, newEndTime, this.InterfaceName, this.HostName, this.DNSSuffix, this.GatewayName, this.DHCPServerName, this.NetworkName, this.NetworkId);
		}
	}
}
