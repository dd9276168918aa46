using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell
{
	/// <summary>
	/// Shared part, so OnStartup merges this one instance under the key
	/// "DaldaVia.UI.Shell.Resources".
	/// </summary>
	[Export(typeof(IResourceHolder))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class ResourceHolder : IResourceHolder
	{
		private static readonly Resources Resources = new Resources();

		public object Strings
		{
			get
			{
				return Resources;
			}
		}
	}
}
