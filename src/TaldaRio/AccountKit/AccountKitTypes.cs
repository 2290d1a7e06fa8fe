namespace TaldaRio.AccountKit
{
    public enum LoginType
    {
        PhoneNumber,
        EmailAddress
    }

    /// <summary>
    /// The authorization code AccountKit grants for a verified email or phone
    /// </summary>
    public struct AuthCode
    {
        public readonly string Code;

        public AuthCode(string code)
        {
            Code = code;
        }
    }
}
