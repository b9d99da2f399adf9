// Stand-in for the maker's MjLib RecentListUtil: a recent-entries list saved as one '|'-separated string.
using System;
using System.Collections.Generic;

namespace MjLib
{
    public static class RecentListUtil
    {
        private const char SEPARATOR = '|';

        //---------------------------------------------------------------------
        public static List<string> LoadList(string text)
        {
            if (string.IsNullOrEmpty(text)) return new List<string>();
            return new List<string>(text.Split(new[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries));
        }

        //---------------------------------------------------------------------
        public static string GetString(List<string> list)
        {
            if (list == null) return string.Empty;
            return string.Join(SEPARATOR.ToString(), list);
        }
    }
}
