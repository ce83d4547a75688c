using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Elnerex.MmPlayerExport.Utilities
{
    /// <summary>
    /// Error display and the transformation service's URI.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Displays an error as a dialog box.
        /// </summary>
        /// <param name="exception">Exception object (contains the error message).</param>
        public static void HandleError(Exception exception)
        {
            MessageBox.Show(null, exception.Message, MmPlayerExport.ErrorMessageCaption,
               MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Builds the transformation service's URI: the base URI with the source- and target-format parameters,
        /// whose names and format URIs are read from the registry.
        /// </summary>
        public static string BuildUri(string baseUri, Format source, Format target)
        {
            return baseUri + "?" + ReadSetting(Constants.SourceFormatParameterKeyName, Constants.DefaultSourceFormatParameter)
                + "=" + Uri.EscapeDataString(FormatUri(source))
                + "&" + ReadSetting(Constants.TargetFormatParameterKeyName, Constants.DefaultTargetFormatParameter)
                + "=" + Uri.EscapeDataString(FormatUri(target));
        }

        private static string FormatUri(Format format)
        {
            switch (format)
            {
                case Format.Xmmap:
                    return ReadSetting(Constants.XmmapUriKeyName, Constants.DefaultXmmapUri);
                case Format.Pdf:
                    return ReadSetting(Constants.PdfUriKeyName, Constants.DefaultPdfUri);
                default:
                    return ReadSetting(Constants.SwfUriKeyName, Constants.DefaultSwfUri);
            }
        }

        private static string ReadSetting(string keyName, string defaultValue)
        {
            return RegistryUtils.InitializeRegistryValue(keyName, defaultValue, RegistryValueKind.String).ToString();
        }
    }
}
