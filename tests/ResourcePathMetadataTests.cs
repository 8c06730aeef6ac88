/*
 * Checks that ResourcePathMetadata splits a resource file's virtual path into namespace, type
 * name, culture, portal id, local flag, embedded resource name and qualified type name, and that
 * it cleans identifiers and refuses files that are neither .resx nor .resources.
 */
using System;
using Xunit;

namespace IxraNo.DotNetNukeResXBuildProvider.Tests
{
	public class ResourcePathMetadataTests
	{
		/// <summary>
		/// Expected values show the rules: culture and "Portal-N" segments leave the type name, a
		/// portal adds "PortalN" to the namespace, App_LocalResources files get no namespace, and
		/// embedded names are lower-cased.
		/// </summary>
		[Theory]
		[InlineData("/App_Code/SharedResources.resx", "Resources", "SharedResources", "", null, false, "resources.sharedresources.resources", "Resources.SharedResources")]
		[InlineData("/App_Code/Module.Shared.resx", "Resources.Module", "Shared", "", null, false, "resources.module.shared.resources", "Resources.Module.Shared")]
		[InlineData("/App_Code/Module.Shared.fr-FR.resx", "Resources.Module", "Shared", "fr-FR", null, false, "resources.module.shared.fr-fr.resources", "Resources.Module.Shared")]
		[InlineData("/App_Code/Module.Shared.Extra.resx", "Resources.Module.Shared", "Extra", "", null, false, "resources.module.shared.extra.resources", "Resources.Module.Shared.Extra")]
		[InlineData("/App_Code/SharedResources.Portal-3.resx", "Resources.Portal3", "SharedResources", "", 3, false, "resources.portal3.sharedresources.resources", "Resources.Portal3.SharedResources")]
		[InlineData("/App_Code/SharedResources.fr-FR.Portal-3.resx", "Resources.Portal3", "SharedResources", "fr-FR", 3, false, "resources.portal3.sharedresources.fr-fr.resources", "Resources.Portal3.SharedResources")]
		[InlineData("/DesktopModules/Module/App_LocalResources/View.ascx.fr-FR.resx", "", "View.ascx", "fr-FR", null, true, "view.ascx.fr-fr.resources", "View.ascx")]
		[InlineData("/App_Code/Errors.resources", "Resources", "Errors", "", null, false, "resources.errors.resources", "Resources.Errors")]
		public void DescribesResourcePaths(string virtualPath, string expectedNamespace, string typeName, string culture,
			int? portalId, bool isLocal, string embeddedName, string qualifiedTypeName)
		{
			var resource = new ResourcePathMetadata(virtualPath);

			Assert.Equal(expectedNamespace, resource.Namespace);
			Assert.Equal(typeName, resource.TypeName);
			// An empty expected name stands for a path without a culture segment.
			Assert.Equal(culture, resource.Culture.Name);
			Assert.Equal(portalId, resource.PortalId);
			Assert.Equal(isLocal, resource.IsLocal);
			Assert.Equal(embeddedName, resource.EmbeddedName);
			Assert.Equal(qualifiedTypeName, resource.QualifiedTypeName);
		}

		[Fact]
		public void MakesValidNamesAndRejectsOtherFiles()
		{
			// "3 my-file" is expected to become "my_file", losing the leading "3 " and turning the
			// hyphen into an underscore.
			Assert.Equal("my_file", ResourcePathMetadata.MakeValidName("3 my-file"));
			// Any other extension is expected to fail in the constructor.
			Assert.Throws<ArgumentException>(() => new ResourcePathMetadata("/App_Code/notes.txt"));
		}
	}
}
