using System;

namespace Elnerex.MmPlayerExport.Utilities
{
    /// <summary>
    /// Contains project level constants.
    /// </summary>
    class Constants
    {
        /// <summary>
        /// Add-in Display Name.
        /// </summary>
        public const string AddInDisplayName = "Player Export";

        /// <summary>
        /// Add-in component name.
        /// </summary>
        public const string AddInComponentName = "Elnerex.MmPlayerExport";

        /// <summary>
        /// Add-in Version.
        /// </summary>
        public const string AddInVersion = "1";

        /// <summary>
        /// Add-in ProgID.
        /// </summary>
        public const string AddInProgId = AddInComponentName + "." + AddInVersion;

        /// <summary>
        /// File extension for SWF format.
        /// </summary>
        public const string FileExtensionSwf = "swf";

        /// <summary>
        /// File extension for PDF format.
        /// </summary>
        public const string FileExtensionPdf = "pdf";

        /// <summary>
        /// The Registry subkey root for the PlayerExport add-in.
        /// </summary>
        public const string PlayerExportSubKey = @"Software\Elnerex\MindManager\8\AddIns\" + AddInProgId;
        
        //Registry Keys

        /// <summary>
        /// The name of the registry key that specifies the URI parameter name locator for the XMMap format.
        /// </summary>
        public const string SourceFormatParameterKeyName = @"SourceFormatParameter";

        /// <summary>
        /// The name of the registry key that specifies the URI parameter name locator for the Player-specific formats that are not XMMap.
        /// </summary>
        public const string TargetFormatParameterKeyName = @"TargetFormatParameter";

        /// <summary>
        /// The name of the registry key that specifies the URI locator for Mmap format namespaces identifier.
        /// </summary>
        public const string MmapUriKeyName = @"MmapUri";

        /// <summary>
        /// The name of the registry key that specifies the URI locator for XMmap format namespaces identifier.
        /// </summary>
        public const string XmmapUriKeyName = @"XmmapUri";

        /// <summary>
        /// The name of the registry key that specifies the URI locator for CanonicalXml format namespaces identifier.
        /// </summary>
        public const string CanonicalXmlUriKeyName = @"CanonicalXmlUri";

        /// <summary>
        /// The name of the registry key that specifies the URI locator for SWF format namespaces identifier.
        /// </summary>
        public const string SwfUriKeyName = @"SwfUri";

        /// <summary>
        /// The name of the registry key that specifies the URI locator for PDF format namespaces identifier.
        /// </summary>
        public const string PdfUriKeyName = @"PdfUri";

        //Code assist registry key defaults

        /// <summary>
        /// The default key for the query string parameter that indicates
        /// the source format producing the transform.
        /// </summary>
        public const string DefaultSourceFormatParameter = @"sourceFormat";

        /// <summary>
        /// The default key for the query string parameter that indicates
        /// the desired "final" (output) format for the transform.
        /// </summary>
        public const string DefaultTargetFormatParameter = @"targetFormat";

        /// <summary>
        /// The default namespace identifier for the Mmap file format.
        /// </summary>
        public const string DefaultMmapUri = @"http://schemas.elnerex.com/Denali/Mmap";

        /// <summary>
        /// The default namespace identifier for the XMmap file format.
        /// </summary>
        public const string DefaultXmmapUri = @"http://schemas.elnerex.com/Denali/Xmmap";

        /// <summary>
        /// The default namespace identifier for the Canonical XML file format.
        /// </summary>
        public const string DefaultCanonicalXmlUri = @"http://schemas.elnerex.com/Denali/CanonicalXml";

        /// <summary>
        /// The default namespace identifier for the SWF file format.
        /// </summary>
        public const string DefaultSwfUri = @"http://schemas.elnerex.com/Denali/Swf";

        /// <summary>
        /// The default namespace identifier for the PDF file format.
        /// </summary>
        public const string DefaultPdfUri = @"http://schemas.elnerex.com/Denali/Pdf";
    }
}
