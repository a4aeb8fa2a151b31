using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using SqlServer;
using Xunit;

namespace EksportPOSNet.Tests
{
    /// <summary>
    /// Tests that run the jobs share the folders beside the program, which the library clears.
    /// </summary>
    [CollectionDefinition("Katalogi programu", DisableParallelization = true)]
    public class KatalogiProgramu { }

    /// <summary>
    /// The SQL Server stand-in, started in-process on a free port from a fresh copy of the seed,
    /// with a folder of its own for the test's files.
    /// </summary>
    public sealed class Centrala : IDisposable
    {
        public readonly string Katalog;
        private readonly SerwerTds _serwer;

        public Centrala()
        {
            Katalog = Path.Combine(Path.GetTempPath(), "EksportPOSNet.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Katalog);
            SerwerTds.UtworzBaze(PlikBazy, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "baza.sql")));
            _serwer = new SerwerTds(0, PlikBazy);
            _serwer.Start();
        }

        public string PlikBazy
        {
            get { return Path.Combine(Katalog, "centrala.db3"); }
        }

        public string Serwer
        {
            get { return "127.0.0.1," + _serwer.Port; }
        }

        public List<object[]> Zapytanie(string sql, params object[] wartosci)
        {
            return Zapytanie(PlikBazy, sql, wartosci);
        }

        /// <summary>
        /// Rows of a query on an SQLite file; the values are bound as @p0, @p1, ...
        /// </summary>
        public static List<object[]> Zapytanie(string plik, string sql, params object[] wartosci)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + plik + ";Version=3;"))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();
                for (int i = 0; i < wartosci.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, wartosci[i]);
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    List<object[]> wiersze = new List<object[]>();
                    while (r.Read())
                        wiersze.Add(Enumerable.Range(0, r.FieldCount).Select(r.GetValue).ToArray());
                    return wiersze;
                }
            }
        }

        /// <summary>
        /// Opens an archive, whose every entry must be encrypted, with the library's password into a
        /// new folder and returns the folder.
        /// </summary>
        public string Rozpakuj(string plikZip)
        {
            using (ZipFile zip = new ZipFile(plikZip))
                Assert.All(zip.Cast<ZipEntry>(), e => Assert.True(e.IsCrypted, e.Name));
            string cel = Path.Combine(Katalog, Path.GetFileNameWithoutExtension(plikZip) + "_" + Guid.NewGuid().ToString("N"));
            new FastZip() { Password = "1" }.ExtractZip(plikZip, cel, null);
            return cel;
        }

        public void Dispose()
        {
            _serwer.Dispose();
            try
            {
                Directory.Delete(Katalog, true);
            }
            catch (IOException) { }
        }
    }
}
