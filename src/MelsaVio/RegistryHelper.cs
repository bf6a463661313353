using Microsoft.Win32;

namespace MelsaVio
{
    /// <summary>
    /// Settings kept in the user's registry under HKCU\IDE.RegistryPath\&lt;folder&gt;.
    /// </summary>
    public static class RegistryHelper
    {
        static string KeyPath(TelvoTixRegistryFolder folder) => IDE.RegistryPath + folder.ToString();

        /// <summary>
        /// Returns defaultValue when the value is missing or the registry cannot be read.
        /// </summary>
        public static string GetSetting(TelvoTixRegistryFolder folder, string key, string defaultValue)
        {
            try
            {
                using var regKey = Registry.CurrentUser.OpenSubKey(KeyPath(folder));
                return regKey?.GetValue(key) as string ?? defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static void SaveString(TelvoTixRegistryFolder folder, string key, string value)
        {
            try
            {
                using var regKey = Registry.CurrentUser.CreateSubKey(KeyPath(folder));
                regKey?.SetValue(key, value, RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Debugger.WriteOutputLine((MessageType.ERROR, $"Could not save setting {key}: {e.Message}"));
            }
        }
    }
}
