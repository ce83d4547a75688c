// Stand-in for MindManager's Options: the transformation-service URL ("url;key") is the registry setting
// HKCU\Software\Elnerex\MindManager\8\Settings\TransformationServiceUrl.
using Microsoft.Win32;

namespace Elnerex.MindManager.Interop
{
    public partial class Options
    {
        public string GetTransformationServiceUrl()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Elnerex\MindManager\8\Settings"))
            {
                return key == null ? string.Empty : (string)key.GetValue("TransformationServiceUrl", string.Empty);
            }
        }
    }
}
