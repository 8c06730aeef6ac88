/*
 * Gives the base provider a standard ResourceReader, so compiled .resources files go through the
 * same embedding and class generation.
 */
using System.IO;
using System.Resources;
using System.Security.Permissions;

namespace IxraNo.DotNetNukeResXBuildProvider
{
	public class ResourcesBuildProvider : BaseResourcesBuildProvider
	{
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override IResourceReader GetResourceReader(Stream inputStream)
		{
			return new ResourceReader(inputStream);
		}
	}
}
