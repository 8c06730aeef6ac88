/*
 * Resource manager whose GetString overloads skip the embedded resources and ask DotNetNuke's
 * Localization for the key under the stored virtual path, passing the culture name when one is
 * given; members not overridden keep the base behavior for the given type.
 */
using System.Globalization;
using DotNetNuke.Services.Localization;

namespace IxraNo.DotNetNukeResXBuildProvider
{
	public class DecoratedHybridResourceManager : System.Resources.ResourceManager
	{
		public string VirtualPath { get; set; }

		public DecoratedHybridResourceManager(System.Type type, string virtualPath)
			: base(type)
		{
			this.VirtualPath = virtualPath;
		}

		public override string GetString(string name)
		{
			return Localization.GetString(name, this.VirtualPath);
		}

		public override string GetString(string name, CultureInfo culture)
		{
			return culture != null
				? Localization.GetString(name, this.VirtualPath, culture.Name)
				: Localization.GetString(name, this.VirtualPath);
		}
	}
}
