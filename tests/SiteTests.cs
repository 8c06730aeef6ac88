using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace IxraNo.DotNetNukeResXBuildProvider.Tests
{
	/// <summary>
	/// Requests the example site's page as served by ./test.sh: EXAMPLE_URL is the example itself,
	/// BROKEN_URL a copy of it with a malformed .resx in App_Code.
	/// </summary>
	public class SiteTests
	{
		[Fact]
		public void TypedClassesLookUpStringsOfTheResXFiles()
		{
			string[] lines = Get("EXAMPLE_URL").Split('\n');

			Assert.Contains("Greeting: Hello", lines);
			Assert.Contains("Farewell: Goodbye", lines);
			Assert.Contains("fr-FR Greeting: Bonjour", lines);
			Assert.Contains("fr-FR Farewell: Goodbye", lines);
			Assert.Contains("Portal 3 Greeting: Hello from portal 3", lines);
			Assert.Equal(
				new[] { "Resources.Errors", "Resources.Linked", "Resources.Portal3.SharedResources", "Resources.SharedResources" },
				lines.Where(line => line.StartsWith("Type: ")).Select(line => line.Substring(6)).OrderBy(name => name));
		}

		[Fact]
		public void TypedClassLooksUpStringsOfTheResourcesFile()
		{
			Assert.Contains("Errors Title: Something went wrong\n", Get("EXAMPLE_URL"));
		}

		[Fact]
		public void MalformedResXFailsWithTheParsersException()
		{
			string page = Get("BROKEN_URL");

			Assert.Contains("<h1>System.Xml.XmlException</h1>", page);
			Assert.Contains("Line 4, position 3.", page);
			Assert.DoesNotContain("System.ArgumentException", page);
		}

		/// <summary>
		/// Waits while the site starts (nginx answers 502 until the FastCGI server listens), then
		/// returns the page, or the error page when the site fails.
		/// </summary>
		private static string Get(string variable)
		{
			string url = Environment.GetEnvironmentVariable(variable);
			for (int attempt = 0; ; attempt++)
			{
				try
				{
					using (var client = new WebClient())
						return client.DownloadString(url);
				}
				catch (WebException exception) when (attempt < 120 && (exception.Response == null
					|| ((HttpWebResponse)exception.Response).StatusCode == HttpStatusCode.BadGateway))
				{
					Thread.Sleep(1000);
				}
				catch (WebException exception) when (exception.Response != null)
				{
					using (var reader = new StreamReader(exception.Response.GetResponseStream()))
						return reader.ReadToEnd();
				}
			}
		}
	}
}
