/*
 * Turns a resource file handed over by the ASP.NET build into an embedded .resources stream and,
 * for some files, a strongly typed accessor class. GenerateCode parses the virtual path into
 * Resource and opens the file with the reader the subclass supplies. It copies every entry into
 * the embedded stream, then reuses the same reader to build the class, which Adapt rewires to a
 * DotNetNuke-aware resource manager. Both private steps read Resource, so they work only after
 * GenerateCode has set it.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Resources.Tools;
using System.Security.Permissions;
using System.Web.Compilation;
using System.Xml;
using System.Xml.Schema;

namespace IxraNo.DotNetNukeResXBuildProvider
{
	public abstract class BaseResourcesBuildProvider : BuildProvider
	{
		/// <summary>
		/// Set to true in the constructor; a subclass can clear it to get only the embedded
		/// resource.
		/// </summary>
		protected bool GenerateStronglyTypedClasses { get; set; }

		protected ResourcePathMetadata Resource { get; set; }

		protected BaseResourcesBuildProvider()
		{
			this.GenerateStronglyTypedClasses = true;
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public override void GenerateCode(AssemblyBuilder assemblyBuilder)
		{
			// Parsing runs outside the try below, so an unparsable name surfaces as its own
			// ArgumentException and does not pass through DereferenceException.
			this.Resource = new ResourcePathMetadata(this.VirtualPath);

			using (Stream inputStream = this.OpenStream())
			using (IResourceReader reader = this.GetResourceReader(inputStream))
			{
				try
				{
					// Generate source into a .resources file (that'll later be embedded in the assembly) 
					this.GenerateResourceFile(assemblyBuilder, reader); 
				}
				catch (ArgumentException exception)
				{
					throw DereferenceException(exception);
				}

				// Only invariant-culture files whose path does not mention ascx or aspx get a
				// class; culture-specific and local files contribute only their embedded
				// resources.
				if (this.Resource.Culture.Equals(CultureInfo.InvariantCulture) 
					&& !this.Resource.IsLocal
					&& this.GenerateStronglyTypedClasses)
					this.GenerateStronglyTypedClass(assemblyBuilder, reader);
			}
		}

		private void GenerateResourceFile(AssemblyBuilder assemblyBuilder, IResourceReader reader)
		{
			// The stream name comes from Resource.EmbeddedName, so A.B.Foo.resx is stored as
			// resources.a.b.foo.resources.
			using (Stream embeddedResourceStream = assemblyBuilder.CreateEmbeddedResource(this, this.Resource.EmbeddedName))
			{
				using (var resourceWriter = new ResourceWriter(embeddedResourceStream))
				{
					foreach (DictionaryEntry resource in reader)
						resourceWriter.AddResource(resource.Key.ToString(), resource.Value);
				}
			}
		}

		private void GenerateStronglyTypedClass(AssemblyBuilder assemblyBuilder, IResourceReader reader)
		{
			string[] issues;

			IDictionary resourceList = GetResourceList(reader);

			CodeCompileUnit code = StronglyTypedResourceBuilder.Create(
				resourceList,
				this.Resource.TypeName,
				this.Resource.Namespace,
				assemblyBuilder.CodeDomProvider,
				false,
				out issues);

			assemblyBuilder.AddCodeCompileUnit(this, code.Adapt(this.Resource));
		}

		private static IDictionary GetResourceList(IResourceReader reader)
		{
			// ToDictionary throws ArgumentException if the reader yields the same key twice.
			return reader.Cast<DictionaryEntry>().ToDictionary(
				entry => entry.Key,
				entry => entry.Value);
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected abstract IResourceReader GetResourceReader(Stream inputStream);

		/// <summary>
		/// Returns the XML parse or schema error carried inside an ArgumentException so the build
		/// reports the parser's own error; any other exception comes back unchanged for the caller
		/// to throw.
		/// </summary>
		private static Exception DereferenceException(Exception exception)
		{
			// If we encouter a more specifically-derived parser exception, use that instead
			return exception.InnerException != null && (
				exception.InnerException is XmlException ||
				exception.InnerException is XmlSchemaException)
				?  exception.InnerException
				: exception;
		}
	}
}
