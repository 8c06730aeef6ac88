/*
 * Derives the names the build needs from a resource file's virtual path: namespace, class name,
 * culture, optional portal number and embedded stream name. The constructor matches the file name
 * against a pattern that allows a culture token. If that token is not a culture, it matches again
 * with a pattern that has none. Namespace and type name are then cleaned into identifiers, while
 * EmbeddedName and IsLocal are computed on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace IxraNo.DotNetNukeResXBuildProvider
{
	public class ResourcePathMetadata
	{
		private CultureInfo culture;
		private string embeddedName;
		private bool? isLocal;

		/// <summary>
		/// The namespace group is lazy, so the fewest leading tokens are tried first: for
		/// A.B.Foo.resx this pattern yields namespace A, typeName B and culture Foo.
		/// </summary>
		public static string PatternWithCulture { 
			get {
				return @"
						(^
							(?<namespace>			
								(?:[^\.]*\.)*?		(?# One or more sets of tokens followed by a period)
								[^\.]*				(?# Followed by a final token)
							)
							\.						(?# ... and a final period, not included in capture)
						)??							(?# Zero or one namespace captures, but as few as possible - non-greedy)
						(?:(?<typeName>[^\.]*(?:\.(?:ascx|aspx))?)\.)	(?# Typename token including ascx or aspx extension)
						(?:(?<culture>[^\.]*)\.)?	(?# Capture potential culture name)
						(?:Portal-(?<portal>\d+)\.)?(?# Optionally capture portalId)
						(?:resx|resources)
					$";
			}
		}

		public static string PatternWithoutCulture {
			get {
				return @"
						(^
							(?<namespace>
								(?:[^\.]*\.)*?		(?# One or more sets of tokens followed by a period)
								[^\.]*				(?# Followed by a final token)
							)
							\.						(?# ... and a final period, not included in capture)
						)??							(?# Zero or one namespace captures, but as few as possible - non-greedy)
						(?:(?<typeName>[^\.]*(?:\.(?:ascx|aspx))?)\.)	(?# Typename token including ascx or aspx token)
						(?:Portal-(?<portal>\d+)\.)?(?# Optionally capture portalId)
						(?:resx|resources)
					$";
			}
		}

		public ResourcePathMetadata(string virtualPath)
		{
			int portalId;
			
			var fileName = Path.GetFileName(virtualPath);

			// First, bet that our resource filepath follows a common/expected pattern
			var match = Regex.Match(fileName, PatternWithCulture,
				RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

			// Every name must end in ".resx" or ".resources" with at least a type token; anything
			// else is rejected here.
			if (!match.Success)
				throw new ArgumentException(
					string.Format(CultureInfo.InvariantCulture, "VirtualPath \"{0}\" could not be parsed.", virtualPath),
					"virtualPath");

			
			// If the culture token is not a recognized culture, parse the file name again without a culture	
			if (!Extensions.TryGetCulture(match.Groups["culture"].Value, out this.culture))
				match = Regex.Match(fileName, PatternWithoutCulture,
					RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);

			// VirtualPath and PortalId must be set before FormatNamespace runs, because it reads
			// IsLocal, which is computed from VirtualPath, and PortalId.
			this.VirtualPath = virtualPath;
			// A Portal-3 token gives PortalId 3; without a portal token TryParse fails and
			// PortalId is null.
			this.PortalId = Int32.TryParse(match.Groups["portal"].Value, out portalId) ? portalId : (int?)null;
			// For A.B.Foo.resx the second parse gives namespace A.B and type Foo, so Namespace
			// becomes Resources.A.B; local files get no Resources prefix.
			this.Namespace = MakeValidName(this.FormatNamespace(match.Groups["namespace"].Value));
			this.TypeName = MakeValidName(match.Groups["typeName"].Value);
		}

		public string VirtualPath { get; private set; }

		public string Namespace { get; private set; }

		public string TypeName { get; private set; }

		public int? PortalId { get; private set; }
		
		public CultureInfo Culture
		{
			get
			{
				return this.culture;
			}
		}

		/// <summary>
		/// Joins the namespace when it is not empty, the type name, a non-invariant culture name
		/// and resources, then lowercases the result: View.ascx.fr-FR.resx gives
		/// view.ascx.fr-fr.resources.
		/// </summary>
		public string EmbeddedName
		{
			get
			{
				if (embeddedName == null)
				{
					var tokens = new List<string>(4);
					if (!String.IsNullOrEmpty(this.Namespace))
						tokens.Add(Namespace);
					tokens.Add(TypeName);
					if (this.Culture != null && !this.Culture.Equals(CultureInfo.InvariantCulture))
						tokens.Add(this.culture.Name);
					tokens.Add("resources");

					this.embeddedName = String.Join(".", tokens.ToArray()).ToLowerInvariant();
				}

				return this.embeddedName;
			}
		}

		public bool IsLocal
		{
			get
			{
				// Matches ascx or aspx anywhere in the whole path, case-sensitively, not only in
				// the file name.
				if (!this.isLocal.HasValue)
					this.isLocal = Regex.IsMatch(this.VirtualPath, @"ascx|aspx");

				return this.isLocal.Value;
			}
		}

		public string QualifiedTypeName
		{

			get
			{
				// Since the namespace can be an empty string (though not null), we must check for is-null-or-empty
				return String.IsNullOrEmpty(this.Namespace)
					? this.TypeName
					: String.Format(CultureInfo.InvariantCulture, "{0}.{1}", this.Namespace, this.TypeName); 
			}
		}

		/// <summary>
		/// Adds the Resources prefix only for non-local files, and turns a portal number into a
		/// trailing PortalN token, as in Resources.A.B.Portal3.
		/// </summary>
		private string FormatNamespace(string baseNamespace)
		{
			var tokens = new List<string>(4);
			if (!this.IsLocal) 
				tokens.Add("Resources");
			if (!String.IsNullOrEmpty(baseNamespace))
				tokens.Add(baseNamespace);
			if (this.PortalId.HasValue)
				tokens.Add("Portal" + this.PortalId.ToString());

			return String.Join(".", tokens.ToArray());
		}

		/// <summary>
		/// Replaces a leading run of digits and every character other than ASCII letters, digits
		/// and dots with an underscore, then strips leading underscores, so 1Foo-Bar becomes
		/// Foo_Bar.
		/// </summary>
		public static string MakeValidName(string name)
		{
			return Regex.Replace(name.Trim(), @"(?:^[0-9]*)|[^a-zA-Z0-9.]", "_").TrimStart('_'); 
		}
	}
}
