namespace ObvaTro
{
    /// <summary>
    /// Where the encrypted tables were deciphered. Those tables are not shipped and this decodes
    /// nothing: there is no cipher here, and the result is always empty, which the table loaders
    /// treat as a failed load.
    /// </summary>
    public static class AesEncryptor
    {
        public static string DecryptString(string text)
        {
            return string.Empty;
        }
    }
}
