using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace DateCollection.Common
{
    /// <summary>
    /// DPAPI with CurrentUser scope and no entropy: any process of the same Windows user can
    /// decrypt the data, and other users cannot.
    /// </summary>
    public static class SecurityUtil
    {
        /// <summary>
        /// encrypt the content for the current user
        /// </summary>
        public static byte[] EncryptDataBytes(string content)
        {
            try
            {
                // A null content makes GetBytes throw, so the result is null.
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
                // Expects the base64 text that FileUtil.WriteStatusFile writes. Bad base64, or
                // data from another user, ends in the catch with null.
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
                // On Windows the separator is already '\\', so the path is unchanged.
                string path = file.FullName.Replace('\\', Path.DirectorySeparatorChar);
                if (!File.Exists(path))
                {
                    Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FILE_NOT_EXIST + path);
                    return false;
                }

                // GetAssemblyName throws for a file that is not a managed assembly, and that
                // returns false below.
                return SameKey(AssemblyName.GetAssemblyName(path), path);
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
            Assembly caller = Assembly.GetCallingAssembly();
            return SameKey(caller.GetName(), caller.Location);
        }

        private static bool SameKey(AssemblyName name, string path)
        {
            // An unsigned assembly has an empty token and is rejected. The cheap token comparison
            // runs before the full signature check.
            byte[] token = name.GetPublicKeyToken();
            byte[] own = typeof(SecurityUtil).Assembly.GetName().GetPublicKeyToken();
            return token != null && token.Length > 0 && token.SequenceEqual(own) && ValidStrongName(path);
        }

        /// <summary>
        /// the strong-name signature of the file is valid for the public key of this assembly (ECMA-335 II.6.2.1.3):
        /// SHA-1 over the PE headers (checksum and certificate table entry as zeros) and the raw data of the sections
        /// without the signature blob, so the Authenticode data, which lies after the sections, is not hashed
        /// </summary>
        private static bool ValidStrongName(string path)
        {
            try
            {
                byte[] pe = File.ReadAllBytes(path);
                // e_lfanew at 0x3C points to "PE\0\0". The COFF header follows it, with
                // NumberOfSections at +6 and SizeOfOptionalHeader at +20, and the optional header
                // starts at +24.
                int header = BitConverter.ToInt32(pe, 0x3C);
                int sections = BitConverter.ToUInt16(pe, header + 6);
                int optional = header + 24;
                // Magic 0x20B (PE32+) puts the data directories 112 bytes into the optional
                // header, and PE32 puts them at 96.
                int directories = optional + (BitConverter.ToUInt16(pe, optional) == 0x20B ? 112 : 96);
                int sectionTable = optional + BitConverter.ToUInt16(pe, header + 20);

                // file offset of an RVA, through the section table
                int ToOffset(int rva)
                {
                    for (int i = 0; i < sections; i++)
                    {
                        // Each section header is 40 bytes: VirtualAddress at 12, SizeOfRawData at
                        // 16, PointerToRawData at 20.
                        int section = sectionTable + 40 * i;
                        int address = BitConverter.ToInt32(pe, section + 12);
                        if (rva >= address && rva < address + BitConverter.ToInt32(pe, section + 16))
                        {
                            return rva - address + BitConverter.ToInt32(pe, section + 20);
                        }
                    }

                    throw new BadImageFormatException("RVA outside the sections: " + rva);
                }

                // the CLI header is data directory 14, the signature blob its StrongNameSignature entry
                int cli = ToOffset(BitConverter.ToInt32(pe, directories + 14 * 8));
                // In the CLI header, the StrongNameSignature RVA is at offset 32 and its size at
                // 36.
                int signature = ToOffset(BitConverter.ToInt32(pe, cli + 32));
                int signatureSize = BitConverter.ToInt32(pe, cli + 36);

                using (SHA1 sha1 = SHA1.Create())
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    // Hashes every byte from the start of the file through the end of the section
                    // table.
                    byte[] headers = pe.Take(sectionTable + 40 * sections).ToArray();
                    // CheckSum is at offset 64 in both PE32 and PE32+.
                    Array.Clear(headers, optional + 64, 4);
                    // Directory 4 is the certificate table, so its RVA and size are zeroed.
                    Array.Clear(headers, directories + 4 * 8, 8);
                    sha1.TransformBlock(headers, 0, headers.Length, null, 0);
                    for (int i = 0; i < sections; i++)
                    {
                        int start = BitConverter.ToInt32(pe, sectionTable + 40 * i + 20);
                        int end = start + BitConverter.ToInt32(pe, sectionTable + 40 * i + 16);
                        // Hashes up to the signature blob, then resumes right after it.
                        if (signature >= start && signature < end)
                        {
                            sha1.TransformBlock(pe, start, signature - start, null, 0);
                            start = signature + signatureSize;
                        }

                        sha1.TransformBlock(pe, start, end - start, null, 0);
                    }

                    sha1.TransformFinalBlock(new byte[0], 0, 0);

                    // the stored signature is little-endian
                    byte[] stored = pe.Skip(signature).Take(signatureSize).Reverse().ToArray();
                    // The public key starts with a 12-byte header (signature algorithm, hash
                    // algorithm, blob length). The CSP public key blob follows it.
                    rsa.ImportCspBlob(typeof(SecurityUtil).Assembly.GetName().GetPublicKey().Skip(12).ToArray());
                    if (rsa.VerifyHash(sha1.Hash, CryptoConfig.MapNameToOID("SHA1"), stored))
                    {
                        return true;
                    }
                }

                // Reached only when the hash does not verify. Exceptions return false from the
                // catch instead.
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_VERIFY_LIB + Constants.INVALID_STRONG_NAME + path);
                return false;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog(ErrorLevel.Error, Constants.FAILED_TO_VERIFY_LIB + ex.Message);
                return false;
            }
        }
    }
}
