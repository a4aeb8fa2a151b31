/*
 * Creates a fresh SQLite database file, deleting any file already at that path, and keeps one open
 * connection to it. Through that connection it runs non-query commands, with or without
 * parameters, and builds tables by drop-then-create. Dispose closes the connection.
 */
using System;
using System.IO;
using System.Data.SQLite;
using System.Linq;

namespace EksportPOSNet.BazyDanychObsluga
{
    public class SQLITE : IDisposable
    {
        private SQLiteConnection _conn;

        public SQLiteConnection Conn
        {
            get { return _conn; }
        }

        public void Dispose()
        {
            if (_conn.State == System.Data.ConnectionState.Open)
                _conn.Close();
            _conn = null;
        }

        public SQLITE(string pelna_nazwa_pliku)
        {
            try
            {
                if(File.Exists(pelna_nazwa_pliku))
                    File.Delete(pelna_nazwa_pliku);

                SQLiteConnection.CreateFile(pelna_nazwa_pliku);
                _conn = new SQLiteConnection("Data Source=" + pelna_nazwa_pliku + ";Version=3;");
                _conn.Open();
            }
            catch
            {
                throw;
            }
        }

        public void WykonajCommand(string polecenie)
        {
            try
            {
                // A null or empty command does nothing.
                if(!String.IsNullOrEmpty(polecenie))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand()
                    {
                        Connection = _conn,
                        CommandText = polecenie
                    })
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public void WykonajCommand(string polecenie, params SQLiteParameter[] sqlparams)
        {
            try
            {
                if(!String.IsNullOrEmpty(polecenie))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand() { Connection = _conn, CommandText = polecenie })
                    {
                        if(sqlparams != null)
                        {
                            // The parameters are added as given and cleared in finally, so the
                            // same SQLiteParameter objects can be used in the next call.
                            sqlparams.ToList().ForEach(p => cmd.Parameters.Add(p));
                        }

                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        finally
                        {
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public void TabelaUtworz(string tabela, string kolumny)
        {
            // Dropping first lets the table be rebuilt on repeat calls. For example, ("T", "A
            // INTEGER") runs "CREATE TABLE T(A INTEGER)".
            WykonajCommand("DROP TABLE IF EXISTS " + tabela);
            WykonajCommand("CREATE TABLE " + tabela + "(" + kolumny + ")");
        }
    }
}
