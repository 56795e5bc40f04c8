using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace DateCollection.Common
{
    public static class SecurityUtil
    {
        /// <summary>
        /// encrypt the content for the current user
        /// </summary>
        public static byte[] EncryptDataBytes(string content)
        {
            try
            {
                return ProtectedData.Protect(Encoding.UTF8.GetBytes(content), null, DataProtectionScope.CurrentUser);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_ENCRYPT + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// decrypt a base64 file written from EncryptDataBytes: "" when the file is missing, null when it cannot be decrypted
        /// </summary>
        public static string DecryptDataBytes(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return Constants.STATUS_BLANK;
            }

            try
            {
                byte[] data = Convert.FromBase64String(File.ReadAllText(fileName));
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_DECRYPT + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// the library exists and is signed with the same key as this assembly
        /// </summary>
        public static bool VerifyExternalLib(FileInfo file)
        {
            try
            {
                string path = file.FullName.Replace('\\', Path.DirectorySeparatorChar);
                if (!File.Exists(path))
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FILE_NOT_EXIST + path);
                    return false;
                }

                return SameKey(AssemblyName.GetAssemblyName(path));
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_VERIFY_LIB + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// the calling application is signed with the same key as this assembly
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool VerifyApplicationSign()
        {
            return SameKey(Assembly.GetCallingAssembly().GetName());
        }

        private static bool SameKey(AssemblyName name)
        {
            byte[] token = name.GetPublicKeyToken();
            byte[] own = typeof(SecurityUtil).Assembly.GetName().GetPublicKeyToken();
            return token != null && token.Length > 0 && token.SequenceEqual(own);
        }
    }
}
