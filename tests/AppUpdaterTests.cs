/*
 * Runs the updater against files in a per-test temporary folder. Update lists are written as small
 * AutoUpdater XML files, the server copy is fetched through a file URI into a down folder, and
 * CheckForUpdate compares it with a local list. Dispose removes the folder and everything under
 * it.
 */
using System;
using System.Collections;
using System.IO;
using moreYun;
using Xunit;

public class AppUpdaterTests : IDisposable
{
	/// <summary>
	/// The trailing separator lets every path be built by plain concatenation.
	/// </summary>
	private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

	public AppUpdaterTests()
	{
		Directory.CreateDirectory(folder + "server");
	}

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}

	private string List(string name, string files)
	{
		File.WriteAllText(folder + name, "<AutoUpdater><Url>x</Url><Application applicationId=\"moreYun\" /><Files>" + files + "</Files></AutoUpdater>");
		return folder + name;
	}

	[Fact]
	public void CheckForUpdateCountsTheNewerAndTheMissingFiles()
	{
		List("server/UpdateList.xml", "<File Name=\"a.dll\" Ver=\"1.0.10.0\" /><File Name=\"b.dll\" Ver=\"1.0.0.0\" /><File Name=\"c.dll\" Ver=\"1.0.0.0\" /><File Name=\"d.dll\" Ver=\"0.9.0.0\" />");
		string local = List("local.xml", "<File Name=\"a.dll\" Ver=\"1.0.9.0\" /><File Name=\"b.dll\" Ver=\"1.0.0.0\" /><File Name=\"d.dll\" Ver=\"1.0.0.0\" />");
		AppUpdater updater = new AppUpdater();
		updater.UpdaterUrl = new Uri(folder + "server/UpdateList.xml").AbsoluteUri;
		updater.DownAutoUpdateFile(folder + "down" + Path.DirectorySeparatorChar);
		Hashtable updateFileList;
		Assert.Equal(2, updater.CheckForUpdate(folder + "down/UpdateList.xml", local, out updateFileList));
		Assert.Equal("1.0.10.0", updateFileList["a.dll"]);
		Assert.Equal("1.0.0.0", updateFileList["c.dll"]);
	}

	[Fact]
	public void AFailedDownloadOrAMissingListThrows()
	{
		AppUpdater updater = new AppUpdater();
		updater.UpdaterUrl = new Uri(folder + "server/none.xml").AbsoluteUri;
		Assert.ThrowsAny<Exception>(() => updater.DownAutoUpdateFile(folder + "down" + Path.DirectorySeparatorChar));
		Assert.ThrowsAny<Exception>(() => new XmlFiles(folder + "none.xml"));
	}
}
