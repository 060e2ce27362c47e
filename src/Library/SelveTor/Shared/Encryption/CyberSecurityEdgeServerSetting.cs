namespace Library.SelveTor.Shared.Encryption
{
    /// <summary>
    /// Whether guest requests of protected journeys go through the bot-protected edge server
    /// (protected client id and sensor data). On in this build.
    /// </summary>
    public static class CyberSecurityEdgeServerSetting
    {
        public static bool IsEnabled { get; set; } = true;
    }
}
