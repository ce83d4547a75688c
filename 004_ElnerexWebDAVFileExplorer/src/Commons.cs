using System;
using System.Text;
using System.Windows;
using System.IO;
using Microsoft.Win32;

using Elnerex.MindManager.Interop;
using System.ComponentModel;
using System.Xml;


namespace Elnerex.WebDAVFileExplorer
{
    /// <summary>
    /// Static helpers for topics marked with the FEBT_URI attribute namespace, plus size, date and
    /// link formatting.
    /// </summary>
    internal class Commons
    {

        /// <summary>
        /// Namespace for both the marker and the "Type" attribute. GetFetchType, SetFetchType and
        /// MakeFileExplorerBTopic must all use this same value.
        /// </summary>
        internal static string FEBT_URI = "http://elnerex.com/2007/WebDAV/FileExplorer";
        internal static string FEBTFoldervariation_URI = "elnerex.com/2007/WebDAV/FileExplorer/FolderVariation";
        internal static string FEBTFilevariation_URI = "elnerex.com/2007/WebDAV/FileExplorer/FileVariation";


        /// <summary>
        /// Gets fetch type of an input Topic type
        /// </summary>
        /// <param name="aTopic"></param>
        /// <returns></returns>
        internal static string GetFetchType(Topic aTopic)
        {
            // The walk starts at the topic itself, so its own Type wins over any ancestor's. The
            // loop exits only by returning, so the topic or an ancestor must carry the FEBT_URI
            // namespace.
            Topic lTopic = aTopic;
            while (true)
            {
                if (lTopic.get_HasAttributesNamespace(FEBT_URI))
                {
                    return lTopic.GetAttributes(FEBT_URI).GetAttributeValue("Type");
                }
                else
                {
                    lTopic = lTopic.ParentTopic;
                }
            }
        }

        /// <summary>
        /// Delete subtopics for an input Topic type
        /// </summary>
        /// <param name="pTopic"></param>
        internal static void DeleteSubTopics(Topic pTopic)
        {
            foreach (Topic lChildSubTopic in pTopic.AllSubTopics)
            {
                lChildSubTopic.Delete();
            }
        }

        /// <summary>
        /// Make selected Topic as FileExplorerBTopic
        /// </summary>
        /// <param name="Topic"></param>
        internal static void MakeFileExplorerBTopic(ref Topic pTopic)
        {
            // The marker is added only when the namespace is absent, so an existing Type value is
            // left untouched.
            if (!pTopic.get_HasAttributesNamespace(FEBT_URI))
            {
                ICustomAttributes lCustomAttribute = pTopic.get_Attributes(FEBT_URI);
                lCustomAttribute.SetAttributeValue("IsFileExplorerTopic", "Y");
            }

        }

        /// <summary>
        /// Check whether the given path is a directory and return a bool status
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        internal static bool DirectoryExists(string pPath)
        {
            // Checks the local file system only; a path naming a file returns false.
            System.IO.DirectoryInfo lDir;
            lDir = new System.IO.DirectoryInfo(pPath);
            if (lDir.Exists)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Set Defined fetch type to custom attribute
        /// </summary>
        /// <param name="pTopic"></param>
        /// <param name="pFetchType"></param>
        internal static void SetFetchType(ref Topic pTopic, string pFetchType)
        {
            // Writes the key that GetFetchType reads. Descendants without the namespace inherit
            // this value through GetFetchType.
            pTopic.GetAttributes(FEBT_URI).SetAttributeValue("Type", pFetchType);


        }

        /// <summary>
        /// Must be assigned before any GetResourceString call, because the backing field starts
        /// null and GetString would then throw.
        /// </summary>
        public static System.Resources.ResourceManager ResourceObject
        {
            get { return resource; }
            set { resource = value; }
        }

        private static System.Resources.ResourceManager resource;

        /// <summary>
        /// Get Resource Strings corresponding to a particular key
        /// </summary>
        /// <param name="pStringName"></param>
        /// <returns></returns>
        internal static string GetResourceString(string pStringName)
        {
            return resource.GetString(pStringName);
        }

        /// <summary>
        /// Check whether the current topic has File explorer attribute and return a bool status
        /// </summary>
        /// <param name="pTopic"></param>
        /// <returns></returns>
        internal static bool IsFileExplorerBusinessTopic(Topic pTopic)
        {
            if (pTopic.get_HasAttributesNamespace(FEBT_URI))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// input is size of the file in bytes. this is converted to Kilobyte
        /// </summary>
        /// <param name="psize"></param>
        /// <returns></returns>
        internal static string GetFileSizeinKB(string psize)
        {
            // Empty input gives 0 KB and exactly 1024 gives 1 KB. Values from 1025 to 1048574 go
            // to RoundKB, and 1048575 and up go to RoundMB. Values from 1 to 1023, and negative
            // values, stay in bytes. Example: 1536 gives 1.5 KB and 1048575 gives 1 MB.
            if (psize == "" || psize == string.Empty) return "0 " + GetResourceString("KiloByte");
            try
            {
                // Non-numeric text, or text out of the Int64 range, throws here. The catch then
                // returns the input with the Bytes label appended.
                long lFilesize = Convert.ToInt64(psize);
                if (lFilesize == 0)
                {
                    return "0  " + GetResourceString("KiloByte");
                }
                else if (lFilesize == 1024)
                {
                    return Math.Round(Convert.ToDecimal(lFilesize / 1024), 1, MidpointRounding.AwayFromZero) + " " + GetResourceString("KiloByte");
                }
                else if (lFilesize > 1024 && lFilesize < 1048575)
                {
                    decimal lKbsize = RoundKB(lFilesize);
                    return lKbsize.ToString() + " " + GetResourceString("KiloByte");
                }
                else if (lFilesize >= 1048575)
                {

                    return RoundMB(lFilesize).ToString() + " " + GetResourceString("MegaByte");
                }
                else
                {
                    return lFilesize + " " + GetResourceString("Bytes");
                }

            }
            catch
            {
                return (psize + GetResourceString("Bytes"));
            }

        }

        /// <summary>
        /// Rounding off the filesize in MB. Conversion is same for MAC OS AND WINDOWS
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        internal static decimal RoundMB(long size)
        {

            float lDecsize = ((size / 1048576f));

            //get the decimal part of the number

            decimal lIntpart = System.Math.Truncate(Convert.ToDecimal(lDecsize));

            // Fractional part of the MB value. For example, 1048577 bytes is about 1.0000019 MB,
            // giving a fraction of 0.0000019.
            float lFracpart = size / 1048576f - (float)System.Math.Truncate(System.Math.Floor(size / 1048576f));

            // A fraction above 0 but below .009 becomes the integer part plus 0.1, so a size just
            // over a whole MB never shows as that whole number: 1048577 bytes gives 1.1. Otherwise
            // the value is rounded to one place with midpoints away from zero: 1572864 bytes gives
            // 1.5.
            if ((lFracpart > 0) && (lFracpart < .009))
            {
                return (lIntpart + Convert.ToDecimal(System.Math.Pow(10, -1)));

            }
            else
            {
                return Convert.ToDecimal(Math.Round(lDecsize, 1, MidpointRounding.AwayFromZero));
            }

        }

        /// <summary>
        /// Rounding off the filesize in kb. Rounding rules differ for MAC OS AND windows
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        internal static decimal RoundKB(long size)
        {


            float lDecsize = ((size / 1024f));

            //get the decimal part of the number

            decimal lIntpart = System.Math.Truncate(Convert.ToDecimal(lDecsize));

            float lFracpart = size / 1024f - (float)System.Math.Truncate((float)System.Math.Floor(Convert.ToDecimal(size) / 1024));

            // Same rule as RoundMB, on a 1024 base. 1025 bytes is about 1.00098 KB; its fraction
            // is below .009, so it shows as 1.1. 1536 bytes gives 1.5.
            if ((lFracpart > 0) && (lFracpart < .009))
            {
                return (lIntpart + Convert.ToDecimal(System.Math.Pow(10, -1)));

            }
            else
            {
                return Math.Round(Convert.ToDecimal(lDecsize), 1, MidpointRounding.AwayFromZero);
            }

        }

        /// <summary>
        /// Make the text of the topic read-only
        /// </summary>
        /// <param name="pTopic"></param>
        internal static void MakeTopicReadOnly(Topic pTopic)
        {
            System.Xml.XmlDocument lParsedTopicXml = new System.Xml.XmlDocument();
            // Edits a parsed copy of the topic XML, and the topic itself changes only when the
            // whole document is written back in the last step.
            lParsedTopicXml.LoadXml(pTopic.Xml);
            System.Xml.XmlNamespaceManager lXmlNS = new XmlNamespaceManager(lParsedTopicXml.NameTable);
            lXmlNS.AddNamespace("ap", "http://schemas.elnerex.com/MindManager/Application/2003");
            // The prefix only needs to match this mapping, because XPath matches by namespace URI.
            // The topic XML must contain ap:Text; otherwise the node is null and the following
            // lines throw.
            XmlNode lTextTagInTopicXml = lParsedTopicXml.SelectSingleNode("ap:Topic/ap:Text", lXmlNS);
            XmlAttribute lReadOnlyAttributeToTopicXml = lParsedTopicXml.CreateAttribute("ReadOnly");
            lReadOnlyAttributeToTopicXml.Value = "true";
            // Removing first leaves exactly one ReadOnly attribute when this is called again.
            lTextTagInTopicXml.Attributes.RemoveNamedItem("ReadOnly");
            lTextTagInTopicXml.Attributes.Append(lReadOnlyAttributeToTopicXml);
            pTopic.Xml = lParsedTopicXml.OuterXml;
        }
        /// <summary>
        /// Verifies whether the user has changed the hyperlink and fetches the live url accordingly
        /// </summary>
        /// <param name="pSelectedTopic"></param>
        /// <returns>Returns true only if the vital properties are clean</returns>
        internal static bool VerifyFileExplorerAttributes(Topic pSelectedTopic)
        {
            try
            {
                // Any failure here, such as a missing "url" property, lands in the catch and
                // returns false.
                string lCurrentURL = pSelectedTopic.DataContainer.CustomProperties.GetCustomPropertyValue(("url")).ToString();


                // The stored "url" property is the reference. A missing or differing hyperlink is
                // replaced by an absolute one built from it, and false is returned. True means the
                // hyperlink already matched exactly, compared case-sensitively.
                if (pSelectedTopic.HasHyperlink)
                {
                    if (lCurrentURL != pSelectedTopic.Hyperlink.Address)
                    {
                        pSelectedTopic.Hyperlink.Delete();
                        pSelectedTopic.CreateHyperlink(lCurrentURL).Absolute = true;
                        return false;
                    }
                }
                else
                {
                    pSelectedTopic.CreateHyperlink(lCurrentURL).Absolute = true;
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Check whether the given hyperlink is a http protocol
        /// </summary>
        /// <param name="pHyperlink"></param>
        /// <returns></returns>
        internal static bool IsHTTPLink(String pHyperlink)
        {

            // Case-insensitive prefix test, so "https" and any other text starting with "http"
            // count. Null input throws.
            if (pHyperlink.ToLower().StartsWith("http"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// returns local lst time value and a daylight savings factor(if applicable) for the date that is passed.
        /// </summary>
        /// <param name="pTime"></param>
        /// <returns></returns>
        internal static string GetLocalDSTRelatedTime(DateTime pTime)
        {
            DateTime lDateToday = System.DateTime.Now;
            // Shifts back one hour only when now is outside daylight saving time and pTime is
            // inside it; the reverse case is left unchanged. Example: a summer time of 14:00
            // viewed in winter shows as 13:00.
            if ((!lDateToday.IsDaylightSavingTime()) && (pTime.IsDaylightSavingTime()))
            {
                return pTime.AddHours(-1).ToShortDateString() + " " + pTime.AddHours(-1).ToShortTimeString();
            }

            return pTime.ToShortDateString() + " " + pTime.ToShortTimeString();

        }

        /// <summary>
        /// Get folder link from tha given url
        /// </summary>
        /// <param name="pHyperlink"></param>
        /// <returns></returns>
        internal static string GetFolderlinkfromHyperlink(string pHyperlink)
        {
            // Keeps everything up to the last '/', decodes only %20, then strips trailing slashes:
            // "a/b%20c/file.txt" gives "a/b c". Input without '/' gives an empty string.
            string lFolderlink = pHyperlink.Substring(0, pHyperlink.LastIndexOf("/") + 1).Replace("%20", " ");
            return lFolderlink.TrimEnd(new char[] { '/' });
        }

        /// <summary>
        /// Gets formatted time string from timestamp string
        /// </summary>
        /// <param name="timestring"></param>
        /// <returns></returns>
        internal static string GetTimeString(string timestring)
        {
            string lTimestring;
            try
            {
                //converting string value to date format and splitting into date and time parts. 
                DateTime ldt = Convert.ToDateTime(timestring);
                // Text that Convert.ToDateTime cannot parse is returned unchanged by the catch.
                lTimestring = ldt.ToShortDateString() + " " + Convert.ToDateTime(timestring).ToShortTimeString();
            }
            catch (Exception)
            {
                lTimestring = timestring;
            }
            return lTimestring;
        }

        /// <summary>
        /// Get title link from tha given url
        /// </summary>
        /// <param name="pHyperlink"></param>
        /// <returns></returns>
        internal static string GetFilenamefromHyperlink(string pHyperlink)
        {
            // A trailing '/' is dropped once before the last segment is taken: "a/b/" gives "b"
            // and "a/b.txt" gives "b.txt". Input without '/' is returned whole, and empty input
            // throws.
            if (pHyperlink.Substring(pHyperlink.Length - 1) == "/")
            {
                string lTemp = pHyperlink.Substring(0, pHyperlink.Length - 1);
                return lTemp.Substring(lTemp.LastIndexOf("/") + 1, lTemp.Length - lTemp.LastIndexOf("/") - 1);
            }
            else
            {
                return pHyperlink.Substring(pHyperlink.LastIndexOf("/") + 1, pHyperlink.Length - pHyperlink.LastIndexOf("/") - 1);
            }
        }

    }
}
