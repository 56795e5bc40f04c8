/*
 * Creates a directory, as a lock-guarded singleton. When the current process runs as an
 * Administrator, the directory gets an ACL that grants Administrators full control and Users
 * read-and-execute, and it is marked hidden through the Win32 SetFileAttributes call. Otherwise it
 * is created with default security. Failures go to Trace, not to Logger. Logger's constructor
 * calls this method before Logger.Instance is assigned, so logging through Logger here would
 * construct another Logger.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DateCollection.Common
{
    public class CreatePermissionFolder
    {
        private static CreatePermissionFolder inst;
        private static readonly object locker = new object();

        /// <summary>
        /// These are Win32 file-attribute flags. HIDDEN + DIRECTORY gives 0x12, the
        /// hidden-directory attribute passed to SetFileAttributes.
        /// </summary>
        private const int HIDDEN = 2;
        private const int DIRECTORY = 0x10;

        [DllImport("kernel32.dll")]
        static extern bool SetFileAttributes(string path, int fileAttributes);

        private CreatePermissionFolder()
        {
        }

        public static CreatePermissionFolder Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (inst == null)
                {
                    lock (locker)
                    {
                        if (inst == null)
                        {
                            inst = new CreatePermissionFolder();
                        }
                    }
                }

                return inst;
            }
        }

        public void CreateHiddenFolderWithAdminPermission(string folderPath)
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);

                // Only an administrator may apply a custom ACL and the hidden attribute. Other
                // callers fall through to a plain CreateDirectory.
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    try
                    {
                        DirectorySecurity dirSecurity = new DirectorySecurity();

                        // Both rules inherit to subfolders and files (ContainerInherit |
                        // ObjectInherit), so everything created later inside the folder gets the
                        // same access.
                        dirSecurity.AddAccessRule(new FileSystemAccessRule(Constants.ADMINS, FileSystemRights.FullControl,
                            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
                            AccessControlType.Allow));

                        dirSecurity.AddAccessRule(new FileSystemAccessRule(Constants.USERS, FileSystemRights.ReadAndExecute,
                            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
                            AccessControlType.Allow));

                        Directory.CreateDirectory(folderPath, dirSecurity);
                        // SetFileAttributes returns false on failure. The folder still exists
                        // then, only it is not hidden.
                        if (!SetFileAttributes(folderPath, HIDDEN + DIRECTORY))
                        {
                            Trace.WriteLine(Constants.SET_ATTR_FAILED);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(Constants.FAILED_TO_CREATE_DIR + folderPath + Constants.FOR_DIR + ex.Message);
                    }
                }
                else
                {
                    // Exceptions from this call are not caught, unlike in the administrator
                    // branch, so they reach the caller.
                    Directory.CreateDirectory(folderPath);
                }
            }
        }
    }
}
