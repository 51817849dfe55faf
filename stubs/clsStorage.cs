// Stand-in for ryCommon.clsStorage, the maker's own settings library, which is not served.
// Written from what LiveUpdate calls: a file's root element holds sections, a section holds
// items, an item holds attributes. A path or an http URL loads.
using System.IO;
using System.Net;
using System.Xml;

namespace ryCommon
{
    public class clsStorage
    {
        private XmlDocument doc = new XmlDocument();
        private XmlElement node;

        /// <summary>
        /// 读取文件或网址，成功返回1，读不到返回0并留下空文档
        /// </summary>
        public int LoadFromFile(string path)
        {
            try
            {
                using (Stream s = path.Contains("://") ? WebRequest.Create(path).GetResponse().GetResponseStream() : File.OpenRead(path))
                {
                    doc.Load(s);
                }
                return 1;
            }
            catch
            {
                doc = new XmlDocument();
                return 0;
            }
        }

        public void LoadFromXMLText(string xml)
        {
            doc.LoadXml(xml);
        }

        /// <summary>
        /// 选择节点，不存在时不选
        /// </summary>
        public void SelectNode(string section, string item)
        {
            node = doc.DocumentElement == null ? null : doc.DocumentElement.SelectSingleNode(section + "/" + item) as XmlElement;
        }

        /// <summary>
        /// 选择节点，不存在时创建
        /// </summary>
        public void SelectNode2(string section, string item)
        {
            if (doc.DocumentElement == null)
            {
                doc.AppendChild(doc.CreateElement("root"));
            }
            node = Child(Child(doc.DocumentElement, section), item);
        }

        private XmlElement Child(XmlElement parent, string name)
        {
            XmlElement child = parent[name];
            if (child == null)
            {
                child = (XmlElement)parent.AppendChild(doc.CreateElement(name));
            }
            return child;
        }

        public string GetAttrValue(string name, string defValue)
        {
            return node != null && node.HasAttribute(name) ? node.GetAttribute(name) : defValue;
        }

        public void SetAttrValue(string name, string value)
        {
            node.SetAttribute(name, value);
        }

        public void SaveToFile(string path)
        {
            using (Stream s = File.Create(path))
            {
                doc.Save(s);
            }
        }
    }
}
