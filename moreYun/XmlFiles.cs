/*
 * Loads an XML file into an XmlDocument when constructed, then offers XPath lookups that return
 * the first matching node, its text or its children.
 */
using System.Xml;
namespace moreYun
{
	public class XmlFiles : XmlDocument {
		private string _xmlFileName;

		public string XmlFileName
		{
			get
			{
				return this._xmlFileName;
			}
			set
			{
				this._xmlFileName = value;
			}
		}

		public XmlFiles(string xmlFile)
		{
			this.XmlFileName = xmlFile;
			// Load throws when the file is missing or not well-formed; CheckUpdate catches this.
			this.Load(xmlFile);
		}


		public XmlNode FindNode(string xPath)
		{
			// Returns null when nothing matches.
			XmlNode node = this.SelectSingleNode(xPath);
			return node;
		}

		/// <summary>
		/// 获取指定节点的值
		/// </summary>
		/// <param name="xPath"></param>
		/// <returns></returns>
		public string GetNodeValue(string xPath)
		{
			XmlNode node = this.SelectSingleNode(xPath);
			// With no match, node is null and reading InnerText throws NullReferenceException.
			return node.InnerText;
		}

		/// <summary>
		/// 名称获取子节点列表
		/// </summary>
		/// <param name="xPath">父节点名称</param>
		/// <returns></returns>
		public XmlNodeList GetNodeList(string xPath)
		{
			// The same null rule applies: with no match, reading ChildNodes throws.
			XmlNodeList nodelist = this.SelectSingleNode(xPath).ChildNodes;
			return nodelist;
		}
	}
}
