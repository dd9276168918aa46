using System;
using System.Xaml;

namespace DaldaVia.Data.DataModel
{
	/// <summary>
	/// XAML services for serializing DaldaVia.Data.DataModels.
	/// </summary>
	public static class DaldaViaXamlServices
	{
		/// <summary>
		/// Saves an instance to string.
		/// </summary>
		/// <returns>The XAML document content</returns>
		/// <param name="instance">The instance to be serialized</param>
		public static string Save(object instance)
		{
			// The namespace rewrite below is a plain text replace over the whole document, so any
			// attribute value equal to that URI is rewritten as well.
			var xaml = XamlServices.Save(instance);

			// Rename xmlns of DaldaVia.Data to local assembly (fix reload in test data import and export)
			xaml = xaml.Replace("=\"http://www.daldavia.example/2009/ui/data\"", "=\"clr-namespace:DaldaVia.Data.DataModel.View;assembly=DaldaVia.Data\"");

			// The result names the assembly DaldaVia.Data directly, so the output only reloads
			// where that assembly can be resolved.
			return xaml;
		}
	}

}
