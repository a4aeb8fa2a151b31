/*
 * Keeps shared date formats, a file-name template and file names as static members.
 */
using System.Linq;

namespace EksportPOSNet
{
    internal abstract class Stale
    {
        public const string FORMAT_DATA_CZAS = "yyyyMMdd_HHmmssfff";
        /// <summary>
        /// In .NET format strings ':' is the culture's time separator, so colons appear only under
        /// cultures such as the invariant one.
        /// </summary>
        public const string FORMAT_DATA_CZAS_SEPAR = "yyyy.MM.dd HH:mm:ss.fff";
        public const string FORMAT_DATA = "yyyyMMdd";

        /// <summary>
        /// string.Format fills {0} and {1}. The .ics ending repeats ZIP_EXT but is not built from
        /// it.
        /// </summary>
        public const string NAZWA_ZIP = "ICE_{0}_{1}.ics";

        public const int PLIK_ROZMIAR_MNOZNIK = 1024;

        public static int[] MtxLogin = "LOGIN_PLACEHOLDER".Select(c => (int)c).ToArray();
        public static int[] MtxPass = "PASSWORD_PLACEHOLDER".Select(c => (int)c).ToArray();

        public static string NAZWA_PLIKU_BAZY_SQLITE = "posDB.db3";
        public static string ROZSZERZENIE_PLIKU_BAZY_SQLITE = ".db3";
        public static string NAZWA_PLIKU_INFO = "INFO.xml";
        public static string ZIP_EXT = ".ics";
    }
}
