// Stand-in for DotNetNuke's localization service: only the two GetString members this library
// calls. It reads the resource file named by its virtual path (a culture file beside it first),
// so the typed classes can be run outside a DotNetNuke site.
using System.Collections;
using System.IO;
using System.Resources;
using System.Web.Hosting;
using System.Xml;

namespace DotNetNuke.Services.Localization
{
	public class Localization
	{
		public static string GetString(string name, string resourceFile)
		{
			return ReadString(HostingEnvironment.MapPath(resourceFile), name);
		}

		/// <summary>
		/// Looks in the culture file beside the resource file ("X.fr-FR.resx" for "X.resx") first,
		/// then in the resource file itself.
		/// </summary>
		public static string GetString(string name, string resourceFile, string language)
		{
			string path = HostingEnvironment.MapPath(resourceFile);
			string culturePath = Path.Combine(Path.GetDirectoryName(path),
				Path.GetFileNameWithoutExtension(path) + "." + language + Path.GetExtension(path));

			return ReadString(culturePath, name) ?? ReadString(path, name);
		}

		/// <summary>
		/// A .resx file is read as XML, with or without resheader entries; anything else as a
		/// compiled .resources file. A missing file or key gives null.
		/// </summary>
		private static string ReadString(string path, string name)
		{
			if (!File.Exists(path))
				return null;

			if (Path.GetExtension(path).ToLowerInvariant() == ".resx")
			{
				var document = new XmlDocument { XmlResolver = null };
				document.Load(path);
				foreach (XmlElement data in document.DocumentElement.SelectNodes("data"))
					if (data.GetAttribute("name") == name)
						return data["value"] != null ? data["value"].InnerText : null;

				return null;
			}

			using (var reader = new ResourceReader(path))
			{
				foreach (DictionaryEntry entry in reader)
					if ((string)entry.Key == name)
						return entry.Value as string;
			}

			return null;
		}
	}
}
