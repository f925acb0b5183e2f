#pragma warning disable 1591
using System;

namespace Alsalio.Update
{
    /// <summary>
    /// What the update server answered, and whether its file has been downloaded. An empty Error
    /// means the check worked.
    /// </summary>
    public struct UPDATEINFO
    {
        public bool Available;
        public string Version;
        public DateTime Date;
        public string filename;
        public string Details;
        public string Error;
        public bool filedownloaded;

        /// <summary>
        /// Strings start empty rather than null and Date at DateTime.MinValue, so a fresh value
        /// reads as no update and no error.
        /// </summary>
        public UPDATEINFO(bool empty)
        {
            Available = false;
            Version = filename = Details = Error = "";
            Date = DateTime.MinValue;
            filedownloaded = false;
        }
    }
}
#pragma warning restore 1591
