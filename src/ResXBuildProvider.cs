using System.IO;
using System.Resources;
using System.Security.Permissions;
using System.Web.Hosting;

namespace IxraNo.DotNetNukeResXBuildProvider
{
	public class ResXBuildProvider : BaseResourcesBuildProvider
	{
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override IResourceReader GetResourceReader(Stream inputStream)
		{
			// Wraps the standard reader so files without resheader entries still load.
			return new TolerantResXResourceReader(inputStream)
			{
				// We deactivate auto-generation of ResXDataNode types as this will cause conflicts at GAC install time
				UseResXDataNodes = false,
				// This ensures that linked content, including media, resolves correctly (though it may nonetheless be broken in Design View)
				BasePath = Path.GetDirectoryName(HostingEnvironment.MapPath(this.VirtualPath))
			};
		}
	}
}
