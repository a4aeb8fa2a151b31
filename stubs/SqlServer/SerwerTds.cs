// Stand-in for Microsoft SQL Server: the TDS 7.4 side (pre-login, login, SQL batch, RPC and
// transaction manager requests). Each TDS session has its own SQLite connection (BazaSqlite).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    /// <summary>
    /// Accepts TDS connections on the loopback address only. Each connection gets a background
    /// thread and a SesjaTds, which reads whole messages in order, answers each with one tabular
    /// response and keeps one BazaSqlite until the client goes away. Zapis builds the little-endian
    /// token stream that Wyslij cuts into packets, and Czytnik parses RPC parameter values. Unlike
    /// SQL Server, it checks no credentials, offers no encryption and sends no reply to message
    /// types it does not handle, such as attention.
    /// </summary>
    public class SerwerTds : IDisposable
    {
        private readonly TcpListener _nasluch;
        private readonly string _plikBazy;
        private readonly List<TcpClient> _klienci = new List<TcpClient>();

        public SerwerTds(int port, string plikBazy)
        {
            _plikBazy = plikBazy;
            _nasluch = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)_nasluch.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Makes the database file anew from a seed script.
        /// </summary>
        public static void UtworzBaze(string plikBazy, string skrypt)
        {
            if (File.Exists(plikBazy))
                File.Delete(plikBazy);
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + plikBazy + ";Version=3;"))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(skrypt, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        public void Start()
        {
            _nasluch.Start();
            new Thread(Nasluchuj) { IsBackground = true }.Start();
        }

        private void Nasluchuj()
        {
            while (true)
            {
                TcpClient klient;
                try
                {
                    klient = _nasluch.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_klienci)
                    _klienci.Add(klient);
                new Thread(() => new SesjaTds(klient, _plikBazy).Obsluz()) { IsBackground = true }.Start();
            }
        }

        public void Dispose()
        {
            _nasluch.Stop();
            lock (_klienci)
                _klienci.ForEach(k => k.Close());
        }
    }

    internal class SesjaTds
    {
        // Message types (packet header) and tokens of TDS.
        private const byte PAKIET_WYNIK = 0x04, PAKIET_BATCH = 0x01, PAKIET_RPC = 0x03,
                           PAKIET_LOGIN7 = 0x10, PAKIET_TM = 0x0E, PAKIET_PRELOGIN = 0x12;
        private const byte TOKEN_DONE = 0xFD, TOKEN_DONEPROC = 0xFE, TOKEN_DONEINPROC = 0xFF;
        private const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10;
        private static readonly byte[] KOLACJA = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpClient _klient;
        private readonly NetworkStream _strumien;
        private readonly string _plikBazy;
        private BazaSqlite _baza;
        private int _rozmiarPakietu = 4096;
        private long _licznikTransakcji;
        private byte[] _transakcja;
        private byte _nrPakietu;

        public SesjaTds(TcpClient klient, string plikBazy)
        {
            _klient = klient;
            _strumien = klient.GetStream();
            _plikBazy = plikBazy;
        }

        public void Obsluz()
        {
            try
            {
                using (_klient)
                using (_baza = new BazaSqlite(_plikBazy))
                {
                    while (true)
                    {
                        byte typ;
                        byte[] dane = CzytajKomunikat(out typ);
                        if (dane == null)
                            return;
                        switch (typ)
                        {
                            case PAKIET_PRELOGIN: Prelogin(); break;
                            case PAKIET_LOGIN7: Login(dane); break;
                            case PAKIET_BATCH: Batch(dane); break;
                            case PAKIET_RPC: Rpc(dane); break;
                            case PAKIET_TM: Transakcja(dane); break;
                        }
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
        }

        #region Pakiety

        private byte[] CzytajKomunikat(out byte typ)
        {
            typ = 0;
            MemoryStream ms = new MemoryStream();
            while (true)
            {
                byte[] naglowek = CzytajDokladnie(8);
                if (naglowek == null)
                    return null;
                typ = naglowek[0];
                byte[] tresc = CzytajDokladnie(((naglowek[2] << 8) | naglowek[3]) - 8);
                if (tresc == null)
                    return null;
                ms.Write(tresc, 0, tresc.Length);
                if ((naglowek[1] & 0x01) != 0)
                    return ms.ToArray();
            }
        }

        private byte[] CzytajDokladnie(int ile)
        {
            byte[] bufor = new byte[ile];
            int odczytano = 0;
            while (odczytano < ile)
            {
                int n = _strumien.Read(bufor, odczytano, ile - odczytano);
                if (n <= 0)
                    return null;
                odczytano += n;
            }
            return bufor;
        }

        /// <summary>
        /// Sends a tabular response split into packets no larger than the negotiated size.
        /// </summary>
        private void Wyslij(Zapis zapis)
        {
            byte[] dane = zapis.ToArray();
            int porcja = _rozmiarPakietu - 8, poz = 0;
            do
            {
                int dl = Math.Min(porcja, dane.Length - poz);
                bool ostatni = poz + dl >= dane.Length;
                byte[] pakiet = new byte[dl + 8];
                pakiet[0] = PAKIET_WYNIK;
                pakiet[1] = (byte)(ostatni ? 0x01 : 0x00);
                pakiet[2] = (byte)((dl + 8) >> 8);
                pakiet[3] = (byte)(dl + 8);
                pakiet[6] = ++_nrPakietu;
                Buffer.BlockCopy(dane, poz, pakiet, 8, dl);
                _strumien.Write(pakiet, 0, pakiet.Length);
                poz += dl;
            } while (poz < dane.Length);
        }

        #endregion

        #region Logowanie

        private void Prelogin()
        {
            // Options: VERSION, ENCRYPTION (2 = not supported, so no TLS), INSTOPT, THREADID, MARS.
            byte[][] opcje =
            {
                new byte[] { 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[] { 0x00, 0x00, 0x00, 0x00 },
                new byte[] { 0x00 }
            };
            Zapis z = new Zapis();
            int poz = opcje.Length * 5 + 1;
            for (int i = 0; i < opcje.Length; i++)
            {
                z.Bajt((byte)i);
                z.U16BE(poz);
                z.U16BE(opcje[i].Length);
                poz += opcje[i].Length;
            }
            z.Bajt(0xFF);
            foreach (byte[] o in opcje)
                z.Bajty(o);
            Wyslij(z);
        }

        private void Login(byte[] d)
        {
            // User name and password are never read, so every login succeeds, and the database the
            // client names is echoed back without any check, whereas SQL Server rejects a bad
            // login or an unknown database.
            int rozmiar = BitConverter.ToInt32(d, 8);
            string baza = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
            if (rozmiar < 512 || rozmiar > 32767)
                rozmiar = 4096;

            Zapis z = new Zapis();
            EnvChange(z, 1, Zapis.BVarchar(baza), Zapis.BVarchar("master"));
            EnvChange(z, 7, new byte[] { 5 }.Concat(KOLACJA).ToArray(), new byte[] { 0 });
            Zapis ack = new Zapis();
            ack.Bajt(1);
            ack.Bajty(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.Bajty(Zapis.BVarchar("SqlServer"));
            ack.Bajty(new byte[] { 0x0F, 0x00, 0x07, 0xD0 });
            z.Bajt(0xAD);
            z.U16(ack.Dlugosc);
            z.Bajty(ack.ToArray());
            EnvChange(z, 4, Zapis.BVarchar(rozmiar.ToString()), Zapis.BVarchar("4096"));
            Done(z, TOKEN_DONE, 0, 0, 0);
            Wyslij(z);
            _rozmiarPakietu = rozmiar;
        }

        private static void EnvChange(Zapis z, byte typ, byte[] nowa, byte[] stara)
        {
            z.Bajt(0xE3);
            z.U16(1 + nowa.Length + stara.Length);
            z.Bajt(typ);
            z.Bajty(nowa);
            z.Bajty(stara);
        }

        #endregion

        #region Żądania

        private void Batch(byte[] d)
        {
            int poz = BitConverter.ToInt32(d, 0);
            string sql = Encoding.Unicode.GetString(d, poz, d.Length - poz);
            Zapis z = new Zapis();
            try
            {
                List<Wynik> wyniki = _baza.WykonajTekst(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
                foreach (Wynik w in wyniki)
                    WynikDoTokenow(z, w, TOKEN_DONE);
                Done(z, TOKEN_DONE, 0, 0, 0);
            }
            catch (Exception ex)
            {
                // The error reply replaces everything built so far, so results of statements that
                // ran before the failing one are not sent, whereas SQL Server still returns them.
                z = Blad(ex, TOKEN_DONE);
            }
            Wyslij(z);
        }

        private void Rpc(byte[] d)
        {
            int poz = BitConverter.ToInt32(d, 0);
            int dlNazwy = BitConverter.ToUInt16(d, poz);
            poz += 2;
            string nazwa;
            if (dlNazwy == 0xFFFF)
            {
                int idProcedury = BitConverter.ToUInt16(d, poz);
                poz += 2;
                // Only procedure ID 10, sp_executesql, is known; any other ID becomes a name such
                // as #13, which is looked up in PROCEDURY like any other name.
                nazwa = idProcedury == 10 ? "sp_executesql" : "#" + idProcedury;
            }
            else
            {
                nazwa = Encoding.Unicode.GetString(d, poz, dlNazwy * 2);
                poz += dlNazwy * 2;
            }
            poz += 2; // option flags

            List<Parametr> parametry = new List<Parametr>();
            Zapis z = new Zapis();
            try
            {
                while (poz < d.Length && d[poz] != 0x80 && d[poz] != 0xFF)
                {
                    Parametr p = new Parametr();
                    int dl = d[poz++];
                    p.Nazwa = Encoding.Unicode.GetString(d, poz, dl * 2);
                    poz += dl * 2;
                    byte status = d[poz++];
                    p.Wyjsciowy = (status & 0x01) != 0;
                    p.Wartosc = Czytnik.Wartosc(d, ref poz);
                    if ((status & 0x02) != 0 || p.Wartosc == null)
                        p.Wartosc = DBNull.Value;
                    parametry.Add(p);
                }

                List<Wynik> wyniki;
                if (nazwa.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || nazwa.EndsWith(".sp_executesql", StringComparison.OrdinalIgnoreCase))
                    wyniki = _baza.WykonajTekst(parametry[0].Wartosc.ToString(), Slownik(parametry.Skip(2)));
                else
                    wyniki = _baza.WykonajProcedure(nazwa, Slownik(parametry));

                // A result row named after the output parameters (without @) carries their values.
                List<Parametr> wyjsciowe = parametry.Where(p => p.Wyjsciowy).ToList();
                Wynik wiersz = wyjsciowe.Count == 0 ? null : wyniki.LastOrDefault(w => w.Kolumny != null && w.Wiersze.Count > 0
                                 && w.Kolumny.All(k => wyjsciowe.Any(p => p.Nazwa.TrimStart('@').Equals(k, StringComparison.OrdinalIgnoreCase))));
                foreach (Wynik w in wyniki.Where(w => w != wiersz))
                    WynikDoTokenow(z, w, TOKEN_DONEINPROC);

                z.Bajt(0x79);
                // The return status is always 0, whatever the procedure's rows do.
                z.I32(0);
                for (int i = 0; i < parametry.Count; i++)
                {
                    if (!parametry[i].Wyjsciowy)
                        continue;
                    object wartosc = parametry[i].Wartosc;
                    int k = wiersz == null ? -1 : Array.FindIndex(wiersz.Kolumny, n => n.Equals(parametry[i].Nazwa.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                    if (k >= 0)
                        wartosc = wiersz.Wiersze[0][k];
                    wartosc = BazaSqlite.DoSqlite(wartosc);
                    // Output values are typed from the value itself, so a NULL output comes back
                    // as nvarchar, whereas SQL Server returns the parameter's declared type.
                    TypKolumny typ = Wynik.TypWartosci(new[] { wartosc });
                    z.Bajt(0xAC);
                    z.U16(i);
                    z.Bajty(Zapis.BVarchar(parametry[i].Nazwa));
                    z.Bajt(0x01);
                    z.I32(0);
                    z.U16(0x0001);
                    TypInfo(z, typ);
                    WartoscKolumny(z, typ, wartosc);
                }
                Done(z, TOKEN_DONEPROC, 0, 0, 0);
            }
            catch (Exception ex)
            {
                z = Blad(ex, TOKEN_DONEPROC);
            }
            Wyslij(z);
        }

        private static Dictionary<string, object> Slownik(IEnumerable<Parametr> parametry)
        {
            Dictionary<string, object> s = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Parametr p in parametry)
                s[p.Nazwa.StartsWith("@") ? p.Nazwa : "@" + p.Nazwa] = p.Wartosc;
            return s;
        }

        /// <summary>
        /// Transaction manager: begin (5), commit (7) and rollback (8) on the session's SQLite
        /// connection, answered with the transaction descriptor ENVCHANGE the client waits for.
        /// </summary>
        private void Transakcja(byte[] d)
        {
            int typ = BitConverter.ToUInt16(d, BitConverter.ToInt32(d, 0));
            Zapis z = new Zapis();
            try
            {
                if (typ == 5)
                {
                    _baza.WykonajTekst("BEGIN", null);
                    _transakcja = BitConverter.GetBytes(++_licznikTransakcji);
                    EnvChange(z, 8, new byte[] { 8 }.Concat(_transakcja).ToArray(), new byte[] { 0 });
                }
                else if (typ == 7 || typ == 8)
                {
                    if (typ == 7)
                        _baza.WykonajTekst("COMMIT", null);
                    else
                        _baza.Wycofaj();
                    EnvChange(z, (byte)(typ == 7 ? 9 : 10), new byte[] { 0 }, new byte[] { 8 }.Concat(_transakcja ?? new byte[8]).ToArray());
                    _transakcja = null;
                }
                Done(z, TOKEN_DONE, 0, 0, 0);
            }
            catch (Exception ex)
            {
                z = Blad(ex, TOKEN_DONE);
            }
            Wyslij(z);
        }

        #endregion

        #region Tokeny wyników

        private static Zapis Done(Zapis z, byte token, ushort status, ushort polecenie, long wierszy)
        {
            z.Bajt(token);
            z.U16(status);
            z.U16(polecenie);
            z.I64(wierszy);
            return z;
        }

        /// <summary>
        /// An error goes back as an ERROR token (class 16) and a final DONE with the error flag.
        /// </summary>
        private static Zapis Blad(Exception ex, byte tokenDone)
        {
            string tekst = ex is SQLiteException ? ((SQLiteException)ex).Message : ex.Message;
            Zapis b = new Zapis();
            b.I32(ex is BrakProcedury ? 2812 : 50000);
            b.Bajt(1);
            b.Bajt(16);
            b.U16(tekst.Length);
            b.Bajty(Encoding.Unicode.GetBytes(tekst));
            b.Bajty(Zapis.BVarchar("SqlServer"));
            b.Bajty(Zapis.BVarchar(""));
            b.I32(1);
            Zapis z = new Zapis();
            z.Bajt(0xAA);
            z.U16(b.Dlugosc);
            z.Bajty(b.ToArray());
            return Done(z, tokenDone, DONE_ERROR, 0, 0);
        }

        private void WynikDoTokenow(Zapis z, Wynik w, byte tokenDone)
        {
            if (w.Kolumny == null)
            {
                // Every rowless statement, DDL included, gets the same command code and a row
                // count, where SQL Server sends each statement's own command and gives a count
                // only where one applies.
                Done(z, tokenDone, DONE_MORE | DONE_COUNT, 0xC3, w.Zmienione);
                return;
            }
            TypKolumny[] typy = Enumerable.Range(0, w.Kolumny.Length).Select(i => Wynik.TypWartosci(w.Wiersze.Select(r => r[i]))).ToArray();
            z.Bajt(0x81);
            z.U16(w.Kolumny.Length);
            for (int i = 0; i < w.Kolumny.Length; i++)
            {
                z.I32(0);
                z.U16(0x0001);
                TypInfo(z, typy[i]);
                z.Bajty(Zapis.BVarchar(w.Kolumny[i]));
            }
            foreach (object[] wiersz in w.Wiersze)
            {
                z.Bajt(0xD1);
                for (int i = 0; i < typy.Length; i++)
                    WartoscKolumny(z, typy[i], wiersz[i]);
            }
            Done(z, tokenDone, DONE_MORE | DONE_COUNT, 0xC1, w.Wiersze.Count);
        }

        private static void TypInfo(Zapis z, TypKolumny typ)
        {
            switch (typ)
            {
                case TypKolumny.Int: z.Bajt(0x26); z.Bajt(4); break;
                case TypKolumny.BigInt: z.Bajt(0x26); z.Bajt(8); break;
                case TypKolumny.Float: z.Bajt(0x6D); z.Bajt(8); break;
                case TypKolumny.Binary: z.Bajt(0xA5); z.U16(0xFFFF); break;
                // Text always goes out as nvarchar(max) with one fixed collation, and blobs as
                // varbinary(max), instead of the declared lengths SQL Server reports.
                default: z.Bajt(0xE7); z.U16(0xFFFF); z.Bajty(KOLACJA); break;
            }
        }

        private static void WartoscKolumny(Zapis z, TypKolumny typ, object v)
        {
            bool pusta = v == null || v is DBNull;
            switch (typ)
            {
                case TypKolumny.Int:
                    z.Bajt((byte)(pusta ? 0 : 4));
                    if (!pusta) z.I32((int)Convert.ToInt64(v));
                    break;
                case TypKolumny.BigInt:
                    z.Bajt((byte)(pusta ? 0 : 8));
                    if (!pusta) z.I64(Convert.ToInt64(v));
                    break;
                case TypKolumny.Float:
                    z.Bajt((byte)(pusta ? 0 : 8));
                    if (!pusta) z.Bajty(BitConverter.GetBytes(Convert.ToDouble(v)));
                    break;
                default:
                    // PLP: total length, one chunk, terminator.
                    if (pusta)
                    {
                        z.I64(-1);
                        break;
                    }
                    byte[] dane = typ == TypKolumny.Binary ? (byte[])v : Encoding.Unicode.GetBytes(Wynik.Tekst(v));
                    z.I64(dane.Length);
                    if (dane.Length > 0)
                    {
                        z.I32(dane.Length);
                        z.Bajty(dane);
                    }
                    z.I32(0);
                    break;
            }
        }

        #endregion

        private class Parametr
        {
            public string Nazwa;
            public bool Wyjsciowy;
            public object Wartosc;
        }
    }

    /// <summary>
    /// Little-endian writer of TDS tokens.
    /// </summary>
    internal class Zapis
    {
        private readonly MemoryStream _ms = new MemoryStream();

        public int Dlugosc { get { return (int)_ms.Length; } }
        public byte[] ToArray() { return _ms.ToArray(); }
        public void Bajt(byte b) { _ms.WriteByte(b); }
        public void Bajty(byte[] b) { _ms.Write(b, 0, b.Length); }
        public void U16(int v) { Bajty(BitConverter.GetBytes((ushort)v)); }
        public void U16BE(int v) { Bajt((byte)(v >> 8)); Bajt((byte)v); }
        public void I32(int v) { Bajty(BitConverter.GetBytes(v)); }
        public void I64(long v) { Bajty(BitConverter.GetBytes(v)); }

        public static byte[] BVarchar(string s)
        {
            return new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
        }
    }

    /// <summary>
    /// Reads one TYPE_INFO and the value after it, as SqlClient sends RPC parameters.
    /// </summary>
    internal static class Czytnik
    {
        public static object Wartosc(byte[] d, ref int p)
        {
            byte typ = d[p++];
            switch (typ)
            {
                case 0x26: // INTN
                case 0x6D: // FLTN
                case 0x24: // GUID
                    {
                        p++;
                        int dl = d[p++];
                        int poz = p;
                        p += dl;
                        if (dl == 0) return DBNull.Value;
                        if (typ == 0x24) return new Guid(d.Skip(poz).Take(16).ToArray());
                        if (typ == 0x6D) return dl == 4 ? (double)BitConverter.ToSingle(d, poz) : BitConverter.ToDouble(d, poz);
                        return dl == 1 ? d[poz] : dl == 2 ? BitConverter.ToInt16(d, poz) : dl == 4 ? BitConverter.ToInt32(d, poz) : BitConverter.ToInt64(d, poz);
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        byte skala = d[p + 2];
                        p += 3;
                        int dl = d[p++];
                        int poz = p;
                        p += dl;
                        if (dl == 0) return DBNull.Value;
                        int[] czesci = new int[4];
                        for (int i = 0; i < dl - 1 && i < 12; i++)
                            czesci[i / 4] |= d[poz + 1 + i] << (8 * (i % 4));
                        return new decimal(czesci[0], czesci[1], czesci[2], d[poz] == 0, skala);
                    }
                case 0xE7: // NVARCHAR
                case 0xA7: // BIGVARCHAR
                case 0xA5: // BIGVARBINARY
                    {
                        int max = BitConverter.ToUInt16(d, p);
                        p += 2;
                        bool tekst = typ != 0xA5;
                        if (tekst)
                            p += 5;
                        byte[] dane;
                        if (max == 0xFFFF)
                            dane = Plp(d, ref p);
                        else
                        {
                            int dl = BitConverter.ToUInt16(d, p);
                            p += 2;
                            dane = dl == 0xFFFF ? null : d.Skip(p).Take(dl).ToArray();
                            if (dane != null) p += dl;
                        }
                        if (dane == null) return DBNull.Value;
                        if (!tekst) return dane;
                        // varchar values are decoded with code page 1252 whatever collation the
                        // client sent, since the five collation bytes are skipped above, while SQL
                        // Server uses that collation's code page.
                        return (typ == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(dane);
                    }
                default:
                    // Other types, such as bit or datetime, are refused and come back as error
                    // 50000, though SQL Server accepts them.
                    throw new NotSupportedException("Typ parametru TDS 0x" + typ.ToString("X2") + " nie jest obsługiwany");
            }
        }

        private static byte[] Plp(byte[] d, ref int p)
        {
            ulong dl = BitConverter.ToUInt64(d, p);
            p += 8;
            if (dl == ulong.MaxValue) return null;
            MemoryStream ms = new MemoryStream();
            while (true)
            {
                int porcja = BitConverter.ToInt32(d, p);
                p += 4;
                if (porcja == 0) return ms.ToArray();
                ms.Write(d, p, porcja);
                p += porcja;
            }
        }
    }
}
