// Stands in for the Independentsoft.Webdav client library: PROPFIND over HttpWebRequest with the session's credentials.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Independentsoft.Webdav
{
    public class WebdavSession
    {
        public WebdavSession(NetworkCredential credential)
        {
            Credential = credential;
        }

        public NetworkCredential Credential { get; }
    }

    public class PropertyName
    {
        public PropertyName(string name, string ns)
        {
            Name = name;
            Namespace = ns;
        }

        public string Name { get; }
        public string Namespace { get; }
    }

    public static class DavProperty
    {
        public static readonly PropertyName DisplayName = new PropertyName("displayname", "DAV:");
        public static readonly PropertyName ResourceType = new PropertyName("resourcetype", "DAV:");
        public static readonly PropertyName GetContentLength = new PropertyName("getcontentlength", "DAV:");
        public static readonly PropertyName GetLastModified = new PropertyName("getlastmodified", "DAV:");
        public static readonly PropertyName CreationDate = new PropertyName("creationdate", "DAV:");
    }

    public class Property
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string Value { get; set; }
    }

    public class PropertyCollection : List<Property>
    {
        public Property this[PropertyName name]
        {
            get { return Find(p => p.Name == name.Name && p.Namespace == name.Namespace); }
        }
    }

    public class ResourceInfo
    {
        public string Address { get; set; }
        public PropertyCollection Properties { get; } = new PropertyCollection();
    }

    public class Resource
    {
        private readonly WebdavSession m_session;

        public Resource(WebdavSession session)
        {
            m_session = session;
        }

        /// <summary>The resource at url and its members (PROPFIND, Depth 1).</summary>
        public ResourceInfo[] List(string url, PropertyName[] names)
        {
            var prop = new StringBuilder("<D:prop>");
            foreach (PropertyName name in names)
            {
                prop.AppendFormat("<x:{0} xmlns:x=\"{1}\"/>", name.Name, name.Namespace);
            }
            return Propfind(url, "1", prop.Append("</D:prop>").ToString()).ToArray();
        }

        /// <summary>All properties of the resource at url (PROPFIND allprop, Depth 0).</summary>
        public Property[] GetProperties(string url)
        {
            List<ResourceInfo> found = Propfind(url, "0", "<D:allprop/>");
            return found.Count == 0 ? new Property[0] : found[0].Properties.ToArray();
        }

        private List<ResourceInfo> Propfind(string url, string depth, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "PROPFIND";
            request.Headers["Depth"] = depth;
            request.ContentType = "text/xml; charset=utf-8";
            if (m_session.Credential != null)
            {
                request.Credentials = m_session.Credential;
            }
            byte[] content = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><D:propfind xmlns:D=\"DAV:\">" + body + "</D:propfind>");
            request.ContentLength = content.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(content, 0, content.Length);
            }
            var xml = new XmlDocument();
            using (var response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                xml.Load(stream);
            }
            var ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("D", "DAV:");
            var result = new List<ResourceInfo>();
            foreach (XmlNode node in xml.SelectNodes("/D:multistatus/D:response", ns))
            {
                var uri = new Uri(request.RequestUri, node.SelectSingleNode("D:href", ns).InnerText);
                var info = new ResourceInfo { Address = Uri.UnescapeDataString(uri.AbsoluteUri).TrimEnd('/') };
                foreach (XmlNode propstat in node.SelectNodes("D:propstat", ns))
                {
                    XmlNode status = propstat.SelectSingleNode("D:status", ns);
                    if (status != null && status.InnerText.IndexOf(" 200 ") < 0)
                    {
                        continue;
                    }
                    foreach (XmlNode p in propstat.SelectNodes("D:prop/*", ns))
                    {
                        info.Properties.Add(new Property { Name = p.LocalName, Namespace = p.NamespaceURI, Value = p.FirstChild is XmlElement ? p.FirstChild.LocalName : p.InnerText });
                    }
                }
                result.Add(info);
            }
            return result;
        }
    }
}
