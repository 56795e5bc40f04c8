// Signs DataConfig.json with Program.snk: the last line becomes the base64 RSA-SHA256 signature of the text before it.
// Run from the repository root: csharp -s Common/sign-config.csx [config file] [key file]
using System.IO;
using System.Security.Cryptography;
using System.Text;
string config = Args.Length > 0 ? Args[0] : "Common/DataConfig.json";
var rsa = new RSACryptoServiceProvider();
rsa.ImportCspBlob(File.ReadAllBytes(Args.Length > 1 ? Args[1] : "Program.snk"));
string text = File.ReadAllText(config).TrimEnd();
if (!text.EndsWith("}")) text = text.Remove(text.LastIndexOf(Environment.NewLine));
File.WriteAllText(config, text + Environment.NewLine + Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(text), "SHA256")));
