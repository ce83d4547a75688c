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
        /// <param name="baseUri">The transformation service's base URI.</param>
        /// <param name="source">The format sent to the service.</param>
        /// <param name="target">The format the service returns.</param>
        /// <returns>The URI to post the map to.</returns>
        public static string BuildUri(string baseUri, Format source, Format target)
        {
            return baseUri + "?" + ReadSetting(Constants.SourceFormatParameterKeyName, Constants.DefaultSourceFormatParameter)
                + "=" + Uri.EscapeDataString(FormatUri(source))
                + "&" + ReadSetting(Constants.TargetFormatParameterKeyName, Constants.DefaultTargetFormatParameter)
                + "=" + Uri.EscapeDataString(FormatUri(target));
        }

        /// <summary>
        /// Reads a format's URI from the registry, writing its default when it is missing.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns>The format's URI.</returns>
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

        /// <summary>
        /// Reads a setting from the registry, writing its default when it is missing.
        /// </summary>
        /// <param name="keyName">The setting's name.</param>
        /// <param name="defaultValue">The value written when the setting is missing.</param>
        /// <returns>The setting's value.</returns>
        private static string ReadSetting(string keyName, string defaultValue)
        {
            return RegistryUtils.InitializeRegistryValue(keyName, defaultValue, RegistryValueKind.String).ToString();
        }
    }
}
