using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;

namespace moreYun
{
	/// <summary>
	/// Fetches the update server's UpdateList.xml and compares it with the local one.
	/// </summary>
	public class AppUpdater
	{
		/// <summary>
		/// The server's UpdateList.xml: the Url node of the local list with "/UpdateList.xml".
		/// </summary>
		public string UpdaterUrl { get; set; }

		/// <summary>
		/// Downloads UpdaterUrl to downPath + "UpdateList.xml", creating the folder. Throws when the
		/// download fails.
		/// </summary>
		public void DownAutoUpdateFile(string downPath)
		{
			Directory.CreateDirectory(downPath);
			using (WebClient wc = new WebClient())
			{
				wc.DownloadFile(UpdaterUrl, downPath + "UpdateList.xml");
			}
		}

		/// <summary>
		/// Returns how many files the server's list gives a newer version than the local list, or
		/// that the local list lacks; updateFileList holds each such file's name and new version.
		/// </summary>
		public int CheckForUpdate(string serverXmlFile, string localXmlFile, out Hashtable updateFileList)
		{
			updateFileList = new Hashtable();
			XmlFiles serverXmlFiles = new XmlFiles(serverXmlFile);
			XmlFiles localXmlFiles = new XmlFiles(localXmlFile);
			foreach (XmlNode file in serverXmlFiles.GetNodeList("//Files"))
			{
				string name = file.Attributes["Name"].Value;
				string ver = file.Attributes["Ver"].Value;
				XmlNode local = localXmlFiles.FindNode("//Files/File[@Name='" + name + "']");
				if (local == null || new Version(ver) > new Version(local.Attributes["Ver"].Value))
					updateFileList.Add(name, ver);
			}
			return updateFileList.Count;
		}
	}
}
