namespace IXVEVO.Displays.DisplayHandler.Factory
{
    using Log;
    using MonitorDetails;
    using VCPCodes;

    /// <summary>
    ///     Creates the shared instances of the display handler.
    /// </summary>
    public static class CreatorFactory
    {
        /// <summary>
        /// Static fields are initialised in declaration order. This one must stay first, or the
        /// instances below get a null logger.
        /// </summary>
        public static readonly ILogger loggerInstance = new FileLogger();

        public static readonly DisplayEnumerator DisplayEnumeratorInstance = new DisplayEnumerator(loggerInstance);

        public static readonly VcpCodeDataHandler vcpCodeDataHandlerInstance = new VcpCodeDataHandler(loggerInstance);

        public static readonly EdidParser EdidParserInstance = new EdidParser(loggerInstance);

        public static readonly EdidReader EdidReaderInstance = new EdidReader(loggerInstance);

        public static readonly CapabilityParser CapabilityParserInstance = new CapabilityParser(loggerInstance);

        /// <summary>
        ///     Gets the VCP code generator of a legacy or non legacy monitor.
        /// </summary>
        public static IVcpCodeGenerator GetVcpCodeGenerator(bool isLegacy)
        {
            // A new generator is created on every call; nothing is cached.
            return isLegacy ? new LegacyVcpCodeGenerator() : new NonLegacyVcpCodeGenerator();
        }
    }
}
