/*
 * Each option gets its own two-valued enum, so calls read GoToLogin.True rather than a bare bool.
 */
namespace TaldaRio
{
    /// <summary>
    /// Named flags of TalsavikConnection.ForceDisconnect
    /// </summary>
    public class DisconnectionFlag
    {
        public enum GoToLogin { False, True }
        public enum ClearToken { False, True }
        public enum SfsOnly { False, True }
        public enum Silent { False, True }
    }
}
