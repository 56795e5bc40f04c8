using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using DateCollection.Common;

/// <summary>
/// DataConfig.json beside DateCollection.Common.dll, signed with Program.snk as Common/sign-config.csx does.
/// </summary>
internal static class TestConfig
{
    /// <summary>
    /// Five levels up from the test output folder is the repository root, which holds
    /// DataConfig.json and Program.snk.
    /// </summary>
    private static readonly string Root = Path.Combine(Path.GetDirectoryName(typeof(TestConfig).Assembly.Location), "../../../../..");
    public static readonly string ConfigFile = Path.GetDirectoryName(typeof(Logger).Assembly.Location) + Constants.DATA_CONFIG_FILENAME;
    public static readonly string ShippedText = File.ReadAllText(Path.Combine(Root, "Common/DataConfig.json"));
    /// <summary>
    /// The shipped file is the JSON, a line break, then the signature, as Sign builds it. Cutting
    /// at the last line break leaves exactly the signed JSON.
    /// </summary>
    public static readonly string ShippedJson = ShippedText.Remove(ShippedText.LastIndexOf(Environment.NewLine));
    public const string LogDir = "C:\\ProgramData\\IXVEVO\\TelemetryDataCollector/Logs";

    /// <summary>writes the file (null: none) and drops the loaded config and logger</summary>
    public static void Use(string fileText)
    {
        if (fileText == null) File.Delete(ConfigFile); else File.WriteAllText(ConfigFile, fileText);
        // The private static singleton fields are cleared by reflection so that the next Instance
        // reloads the file. The field names must match the classes.
        foreach (var (type, field) in new[] { (typeof(ConfigurationManager), "Inst"), (typeof(DataConfigManager), "inst"), (typeof(Logger), "Inst") })
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public static string Sign(string json)
    {
        var rsa = new RSACryptoServiceProvider();
        rsa.ImportCspBlob(File.ReadAllBytes(Path.Combine(Root, "Program.snk")));
        // The signature covers the UTF-8 bytes of the JSON exactly, so any later change, even in
        // whitespace, fails the check.
        return json + Environment.NewLine + Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(json), "SHA256"));
    }

    /// <summary>fresh logger writing to its own file for the client; returns that file</summary>
    public static string NewLog(string clientID)
    {
        Logger.Instance.SetClientID(clientID);
        string file = Path.Combine(LogDir, Constants.DATA_COLLECTION_LOG_MAC_PRE + clientID + Constants.LOG_FILE_EXTENSION);
        // The old file is deleted so a test reads only lines written after this call.
        if (File.Exists(file)) File.Delete(file);
        return file;
    }
}
