using System;
using System.Text;

namespace AppStore.Helpers
{
    /// <summary>
    /// Salts the session token before it goes into a URL: after every fourth character of the
    /// token one random hexadecimal character is inserted, so the receiver drops every fifth
    /// character to get the token back.
    /// </summary>
    public static class TokenEncryptor
    {
        public static string InsertSalts(string token)
        {
            var salted = new StringBuilder();
            for (int i = 0; i < token.Length; i++)
            {
                salted.Append(token[i]);
                if (i % 4 == 3)
                {
                    salted.Append(Random.Shared.Next(16).ToString("x"));
                }
            }
            return salted.ToString();
        }
    }
}
