namespace NordaRio.Utility
{
    /// <summary>
    /// USB vendor and product ID, each kept as a four-digit hex string such as "1532" and "00FD".
    /// Two instances are equal when both strings are, so a VidPid built from a device event matches
    /// the constants in Common.
    /// </summary>
    public class VidPid
    {
        public string strVID { get; }
        public string strPID { get; }

        public VidPid(string vid, string pid)
        {
            strVID = vid;
            strPID = pid;
        }

        public override bool Equals(object obj)
        {
            VidPid other = obj as VidPid;
            return other != null && strVID == other.strVID && strPID == other.strPID;
        }

        public override int GetHashCode()
        {
            return (strVID + ":" + strPID).GetHashCode();
        }

        public static bool operator ==(VidPid a, VidPid b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(VidPid a, VidPid b)
        {
            return !(a == b);
        }
    }
}
