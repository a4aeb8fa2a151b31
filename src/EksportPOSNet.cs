/*
 * Exports per-store point-of-sale data from a SQL Server database into SQLite files, packs each
 * file into an encrypted ZIP, and records or copies the archives; it also builds a quick-key
 * button package for one store. WykonajEksportBazy parses the XML request, checks the required
 * native modules, opens the SQL connection, calls BLOKADA_DODAJ and prepares the session and ZIP
 * folders. It then calls WykonajEksportDlaPunktu for each selected store, which fills a SQLite
 * file inside one transaction and passes it to ZakonczIArchiwizujEksport. The request, the
 * connection and both folders are instance state, so WykonajEksportBazy must set them before any
 * per-store call. EksportPOSKlawiszeSS runs on its own and reports each stage to a stored
 * procedure under a new session id.
 */
namespace EksportPOSNet
{
    using global::EksportPOSNet.BazaDanych;
    using global::EksportPOSNet.BazyDanychObsluga;
    using global::EksportPOSNet.Klasy;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web.Script.Serialization;

    public class EksportPOSNet
    {
        /// <summary>
        /// Shared connection wrapper, assigned by WykonajEksportBazy or EksportPOSKlawiszeSS; the
        /// private helpers use it and work only after one of those entry methods has set it.
        /// </summary>
        private SQL sql;
        /// <summary>
        /// Replaced by the parsed request in WykonajEksportBazy; the per-store and archive methods
        /// read flags such as TRYB_SERWISOWY, POLOZENIE_PLIKU and FOLDER_PLIKU_LOCAL from it.
        /// </summary>
        private EksportNetRequest REQ = new EksportNetRequest();
        /// <summary>
        /// Working folder for this export under the SESJE base, named by ID_EKSPORTU; the SQLite
        /// file and the info file are written here and zipped from here.
        /// </summary>
        private string KatalogSesji;
        /// <summary>
        /// Folder under the ZIPY base, named by ID_EKSPORTU, where each store's archive is created
        /// before it is stored or copied.
        /// </summary>
        private string KatalogZIP;

        /// <summary>
        /// Returns 0 on success and 1 on any exception. In either case the outer finally sets
        /// xml_out to the serialized response, and on failure KOMUNIKAT carries the message.
        /// </summary>
        public int WykonajEksportBazy(string xml_in, ref string xml_out)
        {
            // Becomes the connection's application name; for example, user id 7 and name ADM give
            // "7:ADM.EksportPOSNet".
            string loginFormat = "{0}:{1}.EksportPOSNet";
            EksportNetResponse RESP = new EksportNetResponse();
            try
            {
                try
                {
                    // These checks run before the request is parsed. The SQLite interop library
                    // may sit in either the x86 or the x64 subfolder, and the error is raised only
                    // when both are missing.
                    if (!KatalogTool.CzyPlikIstnieje("dznets.dll", true)) throw new Exception("Brak modułu: dznets.dll ");
                    if (!KatalogTool.CzyPlikIstnieje("dznscore.dll", true)) throw new Exception("Brak modułu: dznscore.dll");
                    if ((!KatalogTool.CzyPlikIstnieje(@"x86\SQLite.Interop.dll", true)) & (!KatalogTool.CzyPlikIstnieje(@"x64\SQLite.Interop.dll", true))) throw new Exception("Brak modułu: SQLite.Interop.dll");
                    // An exception from parsing or from CzyPoprawny is caught below and reported
                    // with result 1, before any connection or folder has been touched.
                    this.REQ = (EksportNetRequest)ObslugaXML.XMLToOBJ(xml_in, typeof(EksportNetRequest));
                    this.REQ.CzyPoprawny();

                    this.KatalogSesji = KatalogTool.PelnaSciezka(Katalogi.SESJE) + @"\" + this.REQ.ID_EKSPORTU;
                    this.KatalogZIP = KatalogTool.PelnaSciezka(Katalogi.ZIPY) + @"\" + this.REQ.ID_EKSPORTU;

                    this.sql = new SQL(this.REQ.SERVER, this.REQ.BAZA, Narzedzia.MtxToStr(Stale.MtxLogin), Narzedzia.MtxToStr(Stale.MtxPass), String.Format(loginFormat, this.REQ.ID_UZYTKOWNIKA, this.REQ.NAZWA_UZYTKOWNIKA));
                    // The inner finally calls BLOKADA_USUN and disconnects whenever sql was
                    // created, even if a later step throws.
                    this.sql.BLOKADA_DODAJ();

                    // Both base folders are emptied of everything left from earlier runs before
                    // this export's own subfolders are created.
                    KatalogTool.UsunZawartoscKatalogu(KatalogTool.PelnaSciezka(Katalogi.SESJE));
                    KatalogTool.UsunZawartoscKatalogu(KatalogTool.PelnaSciezka(Katalogi.ZIPY));

                    KatalogTool.UtworzKatalog(this.KatalogSesji);
                    KatalogTool.UtworzKatalog(this.KatalogZIP);

                    // A non-empty local folder gets one timestamped subfolder per run, so the
                    // archives of every store in this run are copied into the same place.
                    if (this.REQ.FOLDER_PLIKU_LOCAL != "")
                        this.REQ.FOLDER_PLIKU_LOCAL = Path.Combine(this.REQ.FOLDER_PLIKU_LOCAL, "Eksport_POS_" + DateTime.Now.ToString(Stale.FORMAT_DATA_CZAS));

                    // Stores come from the automatic database list when AUTOMATYCZNY is "T", from
                    // all active points when WSZYSTKIE_PS is "T", and otherwise from the request.
                    // An exception for one store ends the loop, so the stores after it are not
                    // exported.
                    if (this.REQ.AUTOMATYCZNY == "T")
                    {
                        foreach (SKLEP punkt in this.sql.ListaSklepowDlaEksportuAuto())
                        {
                            WykonajEksportDlaPunktu(punkt);
                        }
                    }
                    else
                    {
                        if (this.REQ.WSZYSTKIE_PS == "T")
                        { // Aktywne sklepy wszystkie
                            foreach (SKLEP punkt in this.sql.ListaCzynnychPunktow())
                            {
                                WykonajEksportDlaPunktu(punkt);
                            }
                        }
                        else
                        { // Wybrane sklepy
                            // The sort compares the ID_SKLEPU strings, so "10" comes before "9".
                            this.REQ.Sklepy.Sort((p1, p2) => p1.ID_SKLEPU.CompareTo(p2.ID_SKLEPU));

                            foreach (SKLEP punkt in this.REQ.Sklepy)
                            {
                                WykonajEksportDlaPunktu(punkt);
                            }
                        }
                    }
                    RESP.WYNIK = 0;
                    return 0;
                }
                finally
                {
                    // This runs before the catch below, so BLOKADA_USUN and the disconnect happen
                    // before the error is written into the response.
                    if (this.sql != null)
                    {
                        this.sql.BLOKADA_USUN();
                        this.sql.Disconnect();
                    }
                    KatalogTool.UsunZawartoscKatalogu(KatalogTool.PelnaSciezka(Katalogi.SESJE));
                }
            }
            catch (Exception ex)
            {
                RESP.KOMUNIKAT = ex.Message;
                RESP.WYNIK = 1;
                return 1;
            }
            finally
            {
                // The outer finally empties both base folders on every path, so an archive
                // survives only where it was saved to the database or copied to the local folder.
                KatalogTool.UsunZawartoscKatalogu(KatalogTool.PelnaSciezka(Katalogi.SESJE));
                KatalogTool.UsunZawartoscKatalogu(KatalogTool.PelnaSciezka(Katalogi.ZIPY));
                // Serialized last, so the response carries whatever WYNIK and KOMUNIKAT either
                // path has set.
                xml_out = ObslugaXML.OBJToXML(RESP);
            }
        }


        /// <summary>
        /// Builds and archives one store's SQLite file. Any failure is rethrown, wrapped with the
        /// store id and the last section reached, and that stops the whole export.
        /// </summary>
        private void WykonajEksportDlaPunktu(SKLEP sklep)
        {
            // Passed by ref into each Eksport_ step, which can update it so the error message
            // names where the failure occurred; it stays empty if the failure comes before the id
            // lookup finishes.
            string sekcja = "";
            try
            {
                // Every store shares one session folder, so the previous store's files are removed
                // first.
                KatalogTool.UsunZawartoscKatalogu(this.KatalogSesji);

                String nazwa_pliku_bazy_sqlite = Path.Combine(this.KatalogSesji, Stale.NAZWA_PLIKU_BAZY_SQLITE);

                // ID_SKLEPU_ALT must be a GUID string; otherwise the Guid constructor throws and
                // this store fails.
                SqlParameter id_sklepu_alt = new SqlParameter("@ID_SKLEPU_ALT", new Guid(sklep.ID_SKLEPU_ALT));
                object result_id_sklepu = sql.OdczytajWartosc("SELECT ID_SKLEPU FROM SKLEPY WHERE ID_SKLEPU_ALT=@ID_SKLEPU_ALT", new SqlParameter[] { id_sklepu_alt });
                // A found row overwrites ID_SKLEPU, which the error message and the ZIP name then
                // use; with no row, the request's own value is kept.
                if (result_id_sklepu != null)
                    sklep.ID_SKLEPU = result_id_sklepu.ToString();
                sekcja = "ROZPOCZECIE";

                // The temporary tables are created and filled for this store before any SQLite
                // work starts; the finally below drops them whether the export succeeds or fails.
                sql.CommandWykonaj(Resources.GetString("SQLCreateTMPTables"));
                sql.TMPTowaryUzup(id_sklepu_alt);
                try
                {
                    // The SQLite file is created in the session folder and disposed before
                    // ZakonczIArchiwizujEksport hashes and zips it.
                    using (SQLITE sqlite = new SQLITE(nazwa_pliku_bazy_sqlite))
                    {
                        DataConvert odczytaj = new DataConvert(sql, sqlite) { IdSklepuAlt = new Guid(sklep.ID_SKLEPU_ALT) };

                        // Every SQLite write below happens while this transaction is open; any
                        // exception rolls it back and is rethrown to the outer catch.
                        using (System.Data.SQLite.SQLiteTransaction t = sqlite.Conn.BeginTransaction())
                        {
                            try
                            {
                                // The creation script must run before the Eksport_ steps that
                                // write into this SQLite file.
                                sqlite.WykonajCommand(Resources.GetString("SQLiteCreateDatabase"));

                                odczytaj.Eksport_ConfigData(ref sekcja);

                                odczytaj.Eksport_Towary(ref sekcja);
                                odczytaj.Eksport_Ceny(ref sekcja);
                                odczytaj.Eksport_Komunikaty(ref sekcja);
                                odczytaj.Eksport_OperacjeKasowe(ref sekcja);
                                odczytaj.Eksport_Jednostki(ref sekcja);
                                odczytaj.Eksport_FormyPlatnosci(ref sekcja);
                                odczytaj.Eksport_StawkiVAT(ref sekcja);

                                odczytaj.Eksport_Uzytkownicy(ref sekcja);

                                odczytaj.Eksport_ZakupyLaczone(ref sekcja);
                                odczytaj.Eksport_KartyStalegoKlienta(ref sekcja);
                                odczytaj.Eksport_ZakupyWgList(ref sekcja);
                                odczytaj.Eksport_Wielopaki(ref sekcja);
                                odczytaj.Eksport_KodyPromo(ref sekcja);
                                odczytaj.Eksport_AkcjeKodyNagrody(ref sekcja);
                                odczytaj.Eksport_ProduktyTowarzyszace(ref sekcja);

                                // OZNACZ_WYEKSPORTOWANE_DANE runs only when TRYB_SERWISOWY is
                                // exactly "N". The archive step tests for "T" instead, so an empty
                                // value records the export without running this procedure.
                                if (this.REQ.TRYB_SERWISOWY == "N")
                                {
                                    sql.WykonajProcedureSQLParamTrans(SQLProceduryEksportu.OZNACZ_WYEKSPORTOWANE_DANE, null);
                                }

                                // Commit comes after the marking procedure, so a failure there
                                // leaves the SQLite transaction uncommitted.
                                t.Commit();
                            }
                            catch
                            {
                                t.Rollback();
                                throw;
                            }
                        }
                    }

                    // Archiving runs after commit and disposal; if it throws, the finally still
                    // drops the temporary tables and empties both folders.
                    ZakonczIArchiwizujEksport(sklep, nazwa_pliku_bazy_sqlite);
                }
                finally
                {

                    // If the drop throws, its exception replaces any exception raised above.
                    sql.CommandWykonaj(Resources.GetString("SQLDropTMPTables"));

                    KatalogTool.UsunZawartoscKatalogu(this.KatalogSesji);
                    KatalogTool.UsunZawartoscKatalogu(this.KatalogZIP);
                }
            }
            catch (Exception ex)
            {
                // For store 12 failing in ROZPOCZECIE, the text starts "Błąd podczas eksportu bazy
                // dla punktu: 12; sekcja: ROZPOCZECIE" and is followed by the original message
                // and, when present, the inner message. Only the messages are carried into the new
                // exception.
                String msg = "Błąd podczas eksportu bazy dla punktu: " + sklep.ID_SKLEPU + "; sekcja: " + sekcja + Environment.NewLine + ex.Message;
                msg += ex.InnerException == null ? "" : (!string.IsNullOrEmpty(ex.InnerException.Message) ? Environment.NewLine + ex.InnerException.Message : "");
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Returns a Guid as its string form and passes every other value, including null and
        /// DBNull, through unchanged.
        /// </summary>
        private object CastWartoscKolumny(object wartosc)
        {
            if (wartosc != null && wartosc != DBNull.Value && wartosc.GetType() == typeof(Guid))
                return wartosc.ToString();
            else
                return wartosc;
        }

        /// <summary>
        /// Packs the session folder into an encrypted ZIP, records it in the database unless in
        /// service mode, and may copy it to the local folder. Errors are rethrown with the prefix
        /// "[Archiwizacja bazy]".
        /// </summary>
        private void ZakonczIArchiwizujEksport(SKLEP sk, String nazwa_pliku_bazy_sqlite)
        {
            try
            {
                // The archive name comes from the NAZWA_ZIP format, filled with the store id and
                // the current timestamp.
                String nazwa_pliku_zip_ics = Path.Combine(this.KatalogZIP, String.Format(Stale.NAZWA_ZIP, sk.ID_SKLEPU.ToString(), DateTime.Now.ToString(Stale.FORMAT_DATA_CZAS)));

                // CRC is the MD5 of the finished SQLite file. WERSJA starts as "1" but is replaced
                // in both branches below.
                INFO info = new INFO()
                {
                    ID_POS = sk.ID_SKLEPU,
                    WYKONAL = this.REQ.NAZWA_UZYTKOWNIKA,
                    DATA = DateTime.Now.ToString(Stale.FORMAT_DATA_CZAS_SEPAR),
                    WERSJA = "1",
                    CRC = Narzedzia.MD5FromPath(nazwa_pliku_bazy_sqlite)
                };
                // Directory names are left out here, so the archive entries are flat; the archive
                // password comes from Narzedzia.ZIPPass.
                CDZipSNET ZIP = new CDZipSNET()
                {
                    ZIPFile = nazwa_pliku_zip_ics,
                    AllQuiet = false,
                    EncryptFlag = true,
                    EncryptCode = Narzedzia.ZIPPass(),
                    BackgroundProcessFlag = true,
                    UseEncodedBinary = false,
                    WaitSeconds = 0,// 0 - zakładany domyślnie
                    SEInfo = CDZipSNET.SEI.SEI_Nothing,
                    CompressionFactor = 9,
                    NoDirectoryEntriesFlag = true,
                    NoDirectoryNamesFlag = true

                };

                long id_dokumentu = 0;
                String aktualna_wersja = "";

                // Outside service mode, ZapiszEksport returns the document id and the current
                // version through its ref parameters. In service mode the id stays 0 and the
                // version is "0".
                if (REQ.TRYB_SERWISOWY != "T")
                {
                    this.sql.ZapiszEksport(this.REQ, sk.ID_SKLEPU_ALT, ZIP.ZIPFile, ref id_dokumentu, ref aktualna_wersja);
                    info.WERSJA = aktualna_wersja;
                }
                else
                {
                    info.WERSJA = "0";
                }
                // Written into the session folder in Windows-1250 before zipping, so the info file
                // goes into the archive beside the SQLite file.
                using (StreamWriter sw = new StreamWriter(Narzedzia.IncludeTrailingBackslash(this.KatalogSesji) + Stale.NAZWA_PLIKU_INFO, true, Encoding.GetEncoding("Windows-1250")))
                {
                    sw.Write(ObslugaXML.OBJToXML(info));
                }
                // ItemList must be set before ActionDZ is assigned to add the files, and ErrorCode
                // is checked right after.
                ZIP.ItemList = "\"" + Narzedzia.IncludeTrailingBackslash(this.KatalogSesji) + "*.*\"";
                ZIP.ActionDZ = CDZipSNET.DZACTION.DZACT_Add;
                if (ZIP.ErrorCode != CDZipSNET.DZERR.DZERR_NONE)
                {
                    throw new Exception("Błąd poczas kompresji pliku bazy: " + ZIP.ErrorCode.ToString());
                }

                // The database save and the local copy happen only when the archive file exists.
                if (File.Exists(ZIP.ZIPFile))
                {
                    // Every location other than "L" stores the file in the database against
                    // id_dokumentu, which is 0 in service mode.
                    if (this.REQ.POLOZENIE_PLIKU != "L") // L - lokalnie, T - TEMP baza, O - inna plikowa serw. sql
                        this.sql.ZapiszInfoPlik(id_dokumentu, ZIP.ZIPFile);

                    // The copy is made for every location except "S", and only when a local folder
                    // was given. File.Copy without overwrite throws if a file of that name is
                    // already there.
                    if (this.REQ.POLOZENIE_PLIKU != "S" && this.REQ.FOLDER_PLIKU_LOCAL != "") // S -  serw.sql, T - TEMP baza 
                    {
                        KatalogTool.UtworzKatalog(this.REQ.FOLDER_PLIKU_LOCAL);
                        File.Copy(ZIP.ZIPFile, this.REQ.FOLDER_PLIKU_LOCAL + @"\" + Path.GetFileName(ZIP.ZIPFile));
                    }
                }
            }
            catch (Exception ex)
            {
                String msg = "[Archiwizacja bazy] " + ex.Message;
                msg += ex.InnerException == null ? "" : (!string.IsNullOrEmpty(ex.InnerException.Message) ? Environment.NewLine + ex.InnerException.Message : "");
                throw new Exception(msg);
            }
        }
        #region POS_KLAWISZE_SS
        /// <summary>
        /// Returns 0 when a package was built and uploaded, -1 when the store has no keys, and 1 on
        /// error with the message in komunikat_out. Each stage is reported through
        /// EksportPOSKlawiszeSSModyf under one new session id.
        /// </summary>
        public int EksportPOSKlawiszeSS(String wejscie, ref String komunikat_out)
        {
            komunikat_out = "";
            EksportPOSNetParametry param = new EksportPOSNetParametry();
            String loginFormat = "{0}:{1}.EksportPOSNet";

            Guid id_sesji = Guid.NewGuid();
            Object id_sklepu_alt = null;

            // Each call works in its own folder named by a new GUID: Pliki holds the
            // configuration, its qskImg subfolder holds the images, and ZIP holds the archive.
            String katalog_tmp = KatalogTool.PelnaSciezka(Path.Combine("POSKlawiszeSS", id_sesji.ToString()));
            String katalog_pliki = Path.Combine(katalog_tmp, "Pliki");
            String katalog_pliki_qsk = Path.Combine(katalog_pliki, "qskImg");
            String katalog_zip = Path.Combine(katalog_tmp, "ZIP");

            try
            {
                // Removes session folders created more than two days before today; run on the
                // 10th, it deletes folders created on the 7th or earlier. Failures are swallowed,
                // so this cleanup cannot stop the export.
                String katalog_tmp_base = KatalogTool.PelnaSciezka("POSKlawiszeSS");
                if (Directory.Exists(katalog_tmp_base))
                {
                    Directory.GetDirectories(katalog_tmp_base).Where(dr => new DirectoryInfo(dr).CreationTime.Date < DateTime.Now.Date.AddDays(-2)).ToList().ForEach(d => Directory.Delete(d, true));
                }
            }
            catch { }
            try
            {
                param = ObslugaXML.XMLToOBJ<EksportPOSNetParametry>(wejscie);

                String serwer_sql = param.ZwrocWartosc("SERWER");
                String baza_sql = param.ZwrocWartosc("BAZA");
                String id_sklepu = param.ZwrocWartosc("ID_SKLEPU");
                String id_uzytkownika = param.ZwrocWartosc("UZYTKOWNIK_ID");
                String nazwa_uzytkownika = param.ZwrocWartosc("UZYTKOWNIK_NAZWA");

                // This assigns the shared sql field, which the finally sets back to null.
                sql = new SQL(serwer_sql, baza_sql, Narzedzia.MtxToStr(Stale.MtxLogin), Narzedzia.MtxToStr(Stale.MtxPass), String.Format(loginFormat, id_uzytkownika, nazwa_uzytkownika));

                POSKlawiszeSSJSON plik_json = new POSKlawiszeSSJSON();

                // A missing or null alternate key throws before any stage is reported; BLAD is
                // then sent with a DBNull store key.
                id_sklepu_alt = sql.OdczytajWartosc("SELECT ID_SKLEPU_ALT FROM SKLEPY WHERE ID_SKLEPU = @ID_SKLEPU", new SqlParameter[] { new SqlParameter("@ID_SKLEPU", id_sklepu) });
                if (id_sklepu_alt == null || id_sklepu_alt == DBNull.Value) throw new Exception("Nie odnaleziono sklepu o identyfikatorze: " + id_sklepu);

                // The success path ends with PLIK and STOP, the empty path with KOMUNIKAT and
                // STOP, and errors with BLAD if the connection is still open.
                EksportPOSKlawiszeSSModyf("DODAJ", id_sesji, id_sklepu_alt, null, null);
                EksportPOSKlawiszeSSModyf("START", id_sesji, id_sklepu_alt, null, null);

                Directory.CreateDirectory(katalog_tmp);
                Directory.CreateDirectory(katalog_pliki);
                Directory.CreateDirectory(katalog_pliki_qsk);
                Directory.CreateDirectory(katalog_zip);

                DataTable ds_klawisze = sql.CommandToTable("ICEX_POS_KLAWISZE_SS", CommandType.StoredProcedure, new SqlParameter[] { new SqlParameter("@ID_SKLEPU_ALT", id_sklepu_alt) });
                if (ds_klawisze.Rows.Count > 0)
                {
                    // Groups are the distinct (id, name, position) triples taken from the key rows
                    // and ordered by position. Anonymous types compare by value, so the rows of
                    // one group collapse into a single entry.
                    var grupy = (ds_klawisze.Rows.Cast<DataRow>().Select(r => new
                    {
                        id_grupy = r["ID_GRUPY"],
                        nazwa = r["NAZWA_GRUPY"].ToString(),
                        lp = r["LP_GRUPY"]
                    }).Distinct().ToList()).OrderBy(g => g.lp);

                    foreach (var g in grupy)
                    {
                        // One tab per group; key rows whose ID_GRUPY is DBNull are left out of
                        // every tab.
                        Qskdata tab = new Qskdata()
                        {
                            index = g.lp,
                            name = g.nazwa,
                            tabID = g.id_grupy
                        };
                        // filtrowanie i sortowanie klawiszy
                        var klawisze = ds_klawisze.Rows.Cast<DataRow>().Where(r => r["ID_GRUPY"] != DBNull.Value && r["ID_GRUPY"].Equals(g.id_grupy)).ToList().OrderBy(k => k["LP_KLAWISZA"]);

                        if (klawisze != null && klawisze.Count() > 0)
                        {
                            foreach (var k in klawisze)
                            {
                                // The src of each button is "<ID_GRAFIKI>.jpg" even when there are
                                // no image bytes, in which case no file is written.
                                tab.buttons.Add
                                    (
                                           new Klasy.Button()
                                           {
                                               barcode = k["KOD_KRESKOWY"].ToString(),
                                               buttonID = k["ID_KLAWISZA"],
                                               index = k["LP_KLAWISZA"],
                                               productID = k["ID_TOWARU_INT"],
                                               src = k["ID_GRAFIKI"].ToString() + ".jpg",
                                               tabID = k["ID_GRUPY"],
                                               text = k["NAZWA_KLAWISZA"].ToString()
                                           }
                                    );

                                // Generowanie pliku graficznego
                                if (k["ID_GRAFIKI"] != null && k["ID_GRAFIKI"] != DBNull.Value && k["GRAFIKA_IMG"] != null && k["GRAFIKA_IMG"] != DBNull.Value)
                                {
                                    // The image bytes are written unchanged under qskImg; a
                                    // graphic shared by several keys is rewritten each time.
                                    File.WriteAllBytes(Path.Combine(katalog_pliki_qsk, k["ID_GRAFIKI"].ToString() + ".jpg"), (byte[])k["GRAFIKA_IMG"]);
                                }
                            }
                        }
                        // Groups left with no buttons are omitted from the configuration.
                        if (tab.buttons.Count > 0)
                        {
                            plik_json.qskData.Add(tab);
                        }
                    }
                    // Zapis do pliku JSON

                    String sJSON = new JavaScriptSerializer().Serialize(plik_json);

                    File.WriteAllText(Path.Combine(katalog_pliki, "QSKConfiguration.conf"), sJSON, UTF8Encoding.UTF8);

                    //Kompresacja

                    String nazwa_pliku_zip = Path.Combine(katalog_zip, "POSKlawiszeSS.zip");
                    // Unlike the store archive, this keeps directory names and recurses into
                    // subfolders, so the images keep their qskImg path inside the archive.
                    CDZipSNET ZIP = new CDZipSNET()
                    {
                        ZIPFile = nazwa_pliku_zip,
                        AllQuiet = false,
                        EncryptFlag = true,
                        EncryptCode = Narzedzia.ZIPPass(),
                        BackgroundProcessFlag = true,
                        UseEncodedBinary = false,
                        WaitSeconds = 0,// 0 - zakładany domyślnie
                        SEInfo = CDZipSNET.SEI.SEI_Nothing,
                        CompressionFactor = 9,
                        NoDirectoryEntriesFlag = true,
                        NoDirectoryNamesFlag = false,
                        RecurseFlag = true,
                        ZipSubOptions = CDZipSNET.ZIPSUBOPTION.ZSO_ZipOnlyFilesFolders

                    };

                    ZIP.ItemList = "\"" + Narzedzia.IncludeTrailingBackslash(katalog_pliki) + "*.*\"";
                    ZIP.ActionDZ = CDZipSNET.DZACTION.DZACT_Add;
                    if (ZIP.ErrorCode != CDZipSNET.DZERR.DZERR_NONE)
                    {
                        throw new Exception("Błąd poczas kompresji plików: " + ZIP.ErrorCode.ToString());
                    }
                    // The whole archive is sent as bytes with PLIK, then STOP closes the session
                    // before 0 is returned.
                    EksportPOSKlawiszeSSModyf("PLIK", id_sesji, id_sklepu_alt, File.ReadAllBytes(nazwa_pliku_zip), null);
                    EksportPOSKlawiszeSSModyf("STOP", id_sesji, id_sklepu_alt, null, null);
                    return 0;
                }

                // Reached only when the procedure returned no rows.
                komunikat_out = "Brak zdefiniowanych klawiszy dla sklepu";

                EksportPOSKlawiszeSSModyf("KOMUNIKAT", id_sesji, id_sklepu_alt, null, "Brak zdefiniowanych klawiszy dla sklepu");
                EksportPOSKlawiszeSSModyf("STOP", id_sesji, id_sklepu_alt, null, null);

                return -1;
            }
            catch (Exception ex)
            {
                // If reporting BLAD itself throws, that exception leaves this catch, and the
                // finally still runs.
                if (sql != null)
                    if (sql.Conn.State != ConnectionState.Closed)
                        EksportPOSKlawiszeSSModyf("BLAD", id_sesji, id_sklepu_alt, null, ex.Message);

                komunikat_out = ex.Message;
                return 1;
            }
            finally
            {
                // Runs on every path: it disconnects, clears the shared field and deletes the
                // whole session folder.
                if (sql != null)
                {
                    sql.Disconnect();
                    sql = null;
                }
                if (Directory.Exists(katalog_tmp))
                    Directory.Delete(katalog_tmp, true);
            }

        }

        /// <summary>
        /// Null ids and a null or empty message are sent as DBNull; plik is passed exactly as
        /// given.
        /// </summary>
        private void EksportPOSKlawiszeSSModyf(String mode, Object id_sesji, Object id_sklepu_alt, Byte[] plik, String komunikat = "")
        {
            try
            {
                sql.WykonajProcedureSQLParam("POS_KLAWISZE_SS_EKSPORT_OBSLUGA", new SqlParameter[]
                {
                    new SqlParameter("@MODE", mode),
                    new SqlParameter("@ID_SESJI", id_sesji ?? DBNull.Value),
                    new SqlParameter("@ID_SKLEPU_ALT", id_sklepu_alt ?? DBNull.Value),
                    new SqlParameter("@KOMUNIKAT", !String.IsNullOrEmpty(komunikat) ? (object)komunikat : DBNull.Value),
                    new SqlParameter("@PLIK_ZIP", plik)
                });
            }
            catch
            {
                throw;
            }
        }
       
        #endregion
    }
}
