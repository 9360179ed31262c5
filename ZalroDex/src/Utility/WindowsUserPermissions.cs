using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ZalroDex.Utility
{
    /// <summary>
    /// The rights the menu needs on its configuration folder, which every user of the machine
    /// must be able to write (the menu may run under another account than the installer).
    /// </summary>
    public static class WindowsUserPermissions
    {
        /// <summary>
        /// True when the process runs with administrator rights.
        /// </summary>
        public static bool IsAdministrator()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Gives the local Users group modify rights on the folder, inherited by its files and
        /// sub-folders.
        /// </summary>
        public static void GrantAccess(string dir)
        {
            var directoryInfo = new DirectoryInfo(dir);
            var security = directoryInfo.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            directoryInfo.SetAccessControl(security);
        }
    }
}
