// Stands in for the Facebook SDK (login and sharing): every login and share answers success.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public static class FB
    {
        public static bool IsLoggedIn;

        /// <summary>What has been shared, in order.</summary>
        public static List<string> Shared = new List<string>();

        public static void LogIn(Action onSuccess)
        {
            IsLoggedIn = true;
            onSuccess();
        }

        public static void Share(string content, Action onSuccess)
        {
            Shared.Add(content);
            onSuccess();
        }
    }
}
