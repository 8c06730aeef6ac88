using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.Xml;

namespace IxraNo.DotNetNukeResXBuildProvider
{
	/// <summary>
	/// Falls back to a rebuilt document with the four standard resheader entries when the strict
	/// reader rejects a file for lacking them.
	/// </summary>
	internal class TolerantResXResourceReader : IResourceReader
	{
		private Stream InputStream { get; set; }

		private ResXResourceReader StrictReader { get; set; }

		public TolerantResXResourceReader(Stream inputStream)
		{
			this.InputStream = inputStream;
			this.StrictReader = new ResXResourceReader(inputStream);
		}

		private ResXResourceReader GenerateTolerantReader()
		{
			var document = new XmlDocument();
			// External entities and DTDs in resource files are not resolved.
			document.XmlResolver = null;

			// Grab what's on the input stream
			InputStream.Seek(0, SeekOrigin.Begin);
			document.Load(InputStream);

			// Add in the missing schema elements; this isn't schema-valid, but the strict
			// reader doesn't seem to mind
			document.DocumentElement.AppendChild(CreateResHeader(document, "resmimetype", "text/microsoft-resx"));
			document.DocumentElement.AppendChild(CreateResHeader(document, "version", "2.0"));
			document.DocumentElement.AppendChild(CreateResHeader(document, "reader",
				"System.Resources.ResXResourceReader, System.Windows.Forms, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));
			document.DocumentElement.AppendChild(CreateResHeader(document, "writer", 
				"System.Resources.ResXResourceWriter, System.Windows.Forms, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));

			// The rebuilt reader replaces the strict one, so it takes over the strict reader's
			// BasePath and UseResXDataNodes.
			return new ResXResourceReader(new StringReader(document.OuterXml))
			{
				BasePath = this.BasePath,
				UseResXDataNodes = this.UseResXDataNodes
			};
		}

		private XmlElement CreateResHeader(XmlDocument document, string name, string value)
		{
			XmlElement resheader = document.CreateElement("resheader");
			XmlElement element = document.CreateElement("value");
			XmlAttribute attribute = document.CreateAttribute("name");
			attribute.Value = name;
			element.AppendChild(document.CreateTextNode(value));
			resheader.Attributes.Append(attribute);
			resheader.AppendChild(element);

			return resheader;
		}

		/// <summary>
		/// The message text is the only sign of this failure; the part matched is shared by the
		/// .NET Framework's text ("Cannot find valid ...") and Mono's ("Could not find valid ...").
		/// </summary>
		private bool IsMissingResheaderException(ArgumentException exception)
		{
			// Ick.  The only way we can tell if the resheader element is missing.
			return !String.IsNullOrEmpty(exception.Message) && exception.Message.Contains(
				"find valid \"resheader\" tags");
		}

		#region Delegated members
		public bool UseResXDataNodes
		{
			get { return this.StrictReader.UseResXDataNodes; }
			set { this.StrictReader.UseResXDataNodes = value; }
		}

		public string BasePath
		{
			get { return this.StrictReader.BasePath; }
			set { this.StrictReader.BasePath = value; }
		}

		public void Close()
		{
			this.StrictReader.Close();
		}

		/// <summary>
		/// The strict reader only parses on first enumeration, so the missing-header failure
		/// surfaces here rather than in the constructor.
		/// </summary>
		public IDictionaryEnumerator GetEnumerator()
		{
			try
			{
				return this.StrictReader.GetEnumerator();
			}
			catch (ArgumentException exception)
			{
				if (IsMissingResheaderException(exception))
				{
					this.StrictReader = GenerateTolerantReader();
					return this.StrictReader.GetEnumerator();
				}

				throw;
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			try
			{
				return this.StrictReader.GetEnumerator();
			}
			catch (ArgumentException exception)
			{
				if (IsMissingResheaderException(exception))
				{
					this.StrictReader = GenerateTolerantReader();
					return ((IEnumerable)this.StrictReader).GetEnumerator();
				}

				throw;
			}
		}

		public void Dispose()
		{
			((IDisposable)this.StrictReader).Dispose();
		}
		#endregion
	}
}
