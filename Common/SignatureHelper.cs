using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DateCollection.Common
{
    /// <summary>
    /// signed file: the text, a new line, then the base64 RSA-SHA256 signature of the text
    /// </summary>
    public class SignatureHelper
    {
        private readonly string content;
        private readonly string signature;

        /// <summary>
        /// Only the last new line splits the text, so the content may itself span lines. The file
        /// must use this platform's new line. With no new line at all, the content stays null and
        /// the signature is invalid.
        /// </summary>
        public SignatureHelper(string fileText)
        {
            int index = fileText.LastIndexOf(Environment.NewLine, StringComparison.Ordinal);
            if (index >= 0)
            {
                this.content = fileText.Remove(index);
                this.signature = fileText.Substring(index + Environment.NewLine.Length).Trim();
            }
        }

        /// <summary>
        /// verified with the public key of this assembly's strong name
        /// </summary>
        public bool ValidSignature
        {
            get
            {
                // Any failure, such as bad base64 or a missing signature, gives false rather than
                // an exception.
                try
                {
                    if (this.content == null)
                    {
                        return false;
                    }

                    using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                    {
                        // The first 12 bytes of the strong-name public key come before the key
                        // blob that ImportCspBlob reads.
                        rsa.ImportCspBlob(typeof(SignatureHelper).Assembly.GetName().GetPublicKey().Skip(12).ToArray());
                        return rsa.VerifyData(Encoding.UTF8.GetBytes(this.content), "SHA256", Convert.FromBase64String(this.signature));
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public string GetContent()
        {
            return this.content;
        }
    }
}
