// Stand-in for the maker's MjLib License (its licence service): always refuses, with no registered name and no valid expiration date.
using System;

namespace MjLib
{
    public class License
    {
        //---------------------------------------------------------------------
        public License()
        {
        }

        public string RegisterName
        {
            get { return string.Empty; }
        }

        public DateTime ExpirationDate
        {
            get { return DateTime.MinValue; }
        }
    }
}
