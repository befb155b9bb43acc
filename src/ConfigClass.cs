/*
 * Reads and updates connection strings kept as add elements in an XML configuration file.
 * GetConfigValue loads whatever file path it is given. SaveConfig always edits the running
 * application's own configuration file and writes it back.
 */
using System;
using System.Xml;

namespace LinePrint.Logic
{
    /// <summary>
    /// 应用程序配置文件操作类
    /// </summary>
    public class ConfigClass
    {
        /// <summary>
        /// Loads the whole file on every call. An unmatched key returns an empty string rather than
        /// null, so callers cannot tell a missing entry from an empty one.
        /// </summary>
        public string GetConfigValue(string path, string appKey)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(path);
            XmlNode xNode;
            XmlElement xElem1;
            xNode = xmldoc.SelectSingleNode("//connectionStrings");

            // The leading // makes this XPath search the whole document, not only below
            // connectionStrings, so the first add element anywhere with that name is used.
            xElem1 = (XmlElement)xNode.SelectSingleNode("//add[@name=\"" + appKey + "\"]");
            if (xElem1 != null)
                return xElem1.GetAttribute("connectionString");
            else
                //没有取到信息，返回空串
                return "";
        }

        /// <summary>
        /// 更新连接字符串
        /// </summary>
        /// <param name="ConnenctionString">新的连接字符串</param>
        /// <param name="strKey">连接字符串名称</param>
        public string SaveConfig(string ConnenctionString, string strKey)
        {
            // The result is yes on success; any exception, such as a missing or malformed file, is
            // caught and its message returned instead.
            string ret = "yes";
            try
            {
                XmlDocument doc = new XmlDocument();
                //获取配置文件的绝对路径
                string strFileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                //加载指定路径的配置文件
                doc.Load(strFileName);
                //获取configuration/connectionString.../add 结点列表
                XmlNodeList nodes = doc.GetElementsByTagName("add");

                //遍历所有结点
                for (int i = 0; i < nodes.Count; i++)
                {
                    //获取name属性
                    XmlAttribute att = nodes[i].Attributes["name"];
                    // Only the first add element whose name matches is changed, because of the
                    // break; with no match the file is still saved unchanged.
                    if (att != null && att.Value == strKey)
                    {
                        //获取connectionString属性
                        att = nodes[i].Attributes["connectionString"];
                        att.Value = ConnenctionString;
                        break;
                    }
                }
                //保存到配置文件中
                doc.Save(strFileName);
            }
            catch (Exception ex)
            {
                ret = ex.Message;
            }
            return ret;
        }
    }

}
