// Stand-in for AutoUpdate.exe, the separate updater program that moreYun starts: run beside
// moreYun.exe, it fetches the server's UpdateList.xml with the program's AppUpdater (its source
// compiled in, so that moreYun.exe is not loaded and can be replaced), downloads the newer
// files from the server's Url into its folder and writes the server's list over the local one.
using System;
using System.Collections;
using System.IO;
using System.Net;
using moreYun;

static class AutoUpdate
{
	static int Main()
	{
		string folder = AppDomain.CurrentDomain.BaseDirectory;
		string localList = Path.Combine(folder, "UpdateList.xml");
		XmlFiles localXmlFiles = new XmlFiles(localList);
		string url = localXmlFiles.GetNodeValue("//Url");
		AppUpdater updater = new AppUpdater();
		updater.UpdaterUrl = url + "/UpdateList.xml";
		string tempPath = Path.Combine(Path.GetTempPath(), "_" + localXmlFiles.FindNode("//Application").Attributes["applicationId"].Value + "_y_x_m_") + Path.DirectorySeparatorChar;
		updater.DownAutoUpdateFile(tempPath);
		Hashtable updateFileList;
		updater.CheckForUpdate(tempPath + "UpdateList.xml", localList, out updateFileList);
		using (WebClient wc = new WebClient())
		{
			foreach (DictionaryEntry file in updateFileList)
			{
				Console.WriteLine("更新 " + file.Key + " " + file.Value);
				wc.DownloadFile(url + "/" + file.Key, Path.Combine(folder, (string)file.Key));
			}
		}
		File.Copy(tempPath + "UpdateList.xml", localList, true);
		Console.WriteLine("更新完成: " + updateFileList.Count);
		return 0;
	}
}
