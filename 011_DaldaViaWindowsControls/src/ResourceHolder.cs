namespace DaldaVia.Windows.Controls
{
	using System.ComponentModel.Composition;
	using DaldaVia.UI.Common;
	using DaldaVia.Windows.Controls.Properties;

	/// <summary>
	/// The ressource holder.
	/// </summary>
	[Export(typeof(IResourceHolder))]
	[PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
	public class ResourceHolder : IResourceHolder
	{
		/// <summary>
		/// The resources to localize.
		/// </summary>
		private static readonly Resources Resources = new Resources();

		/// <summary>
		/// Gets the strings.
		/// </summary>
		/// <value>The strings.</value>
		public object Strings
		{
			get
			{
				// One shared instance is exported, and every consumer binds its localized strings
				// to the same static Resources object.
				return Resources;
			}
		}
	}
}
