using System;
using Microsoft.Win32;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Registers a file extension for the current user under HKCU\Software\Classes: the
    /// extension names the program id and its Open With list, and the program id holds the
    /// description, the icon and the open command.
    /// </summary>
    public class AF_FileAssociator
    {
        private readonly string extension;

        public AF_FileAssociator(string extension)
        {
            this.extension = extension;
        }

        /// <summary>
        /// An icon or application that is not valid (see ProgramIcon.IsValid and
        /// ExecApplication.IsValid) is left out. Explorer is told that associations changed.
        /// </summary>
        public void Create(string progId, string description, ProgramIcon icon, ExecApplication application, OpenWithList openWithList)
        {
            using (RegistryKey classes = Registry.CurrentUser.CreateSubKey(@"Software\Classes"))
            {
                using (RegistryKey extensionKey = classes.CreateSubKey(extension))
                {
                    extensionKey.SetValue("", progId);
                    using (RegistryKey openWithKey = extensionKey.CreateSubKey("OpenWithList"))
                    {
                        foreach (string program in openWithList.List)
                        {
                            openWithKey.CreateSubKey(program).Close();
                        }
                    }
                }

                using (RegistryKey progIdKey = classes.CreateSubKey(progId))
                {
                    progIdKey.SetValue("", description);
                    if (icon.IsValid)
                    {
                        using (RegistryKey iconKey = progIdKey.CreateSubKey("DefaultIcon"))
                        {
                            iconKey.SetValue("", icon.IconPath);
                        }
                    }
                    if (application.IsValid)
                    {
                        using (RegistryKey commandKey = progIdKey.CreateSubKey(@"shell\open\command"))
                        {
                            commandKey.SetValue("", "\"" + application.Path + "\" \"%1\"");
                        }
                    }
                }
            }
            // SHCNE_ASSOCCHANGED
            App.SHChangeNotify(0x8000000, 0, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
