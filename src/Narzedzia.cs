/*
 * Small static helpers for building text from character codes, quoting reader values, handling
 * folder paths and hashing files.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;

namespace EksportPOSNet
{
    using global::EksportPOSNet.Klasy;
    class Narzedzia
    {
        /// <summary>
        /// Each integer becomes the character with that code, so {65, 66} gives "AB".
        /// </summary>
        public static string MtxToStr(int[] matryca)
        {
            string wynik = "";
            foreach (int znak in matryca)
                wynik = wynik + ((Char)znak).ToString();
            return wynik;
        }
        /// <summary>
        /// DBNull gives Null. Non-numeric columns are quoted with inner quotes doubled, and numeric
        /// ones have commas replaced by dots.
        /// </summary>
        public static string ValueToStr(SqlDataReader rdr, KOLUMNA K)
        {
            if(rdr[K.SQLNazwaKolumny] == DBNull.Value)
                return "Null";
            string wynik = rdr[K.SQLNazwaKolumny].ToString();
            return (!K.IsNumeric) ? "'" + wynik.Replace("'", "''") + "'" : (wynik).Replace(",", ".");
        }
        public static string ZIPPass()
        {
            return "1";
        }
        public static string IncludeTrailingBackslash(String katalog)
        {
            return (katalog.EndsWith(@"\")) ? katalog : katalog + @"\";
        }
        /// <summary>
        /// Reads the whole file into memory and returns its MD5 as 32 uppercase hex characters
        /// without dashes.
        /// </summary>
        public static string MD5FromPath(string sciezka_pliku)
        {
            byte[] md5 = MD5.Create().ComputeHash(File.ReadAllBytes(sciezka_pliku));
            return BitConverter.ToString(md5).Replace("-", "");
        }
        public static bool SprawdzDLL(out string komunikat)
        {
            bool wynik = false;
            komunikat = "";
            return wynik;
        }
    }
}
