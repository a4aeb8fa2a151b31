/*
 * Runs the library's EksportBazyPOS entry point end to end against a Centrala, an in-process
 * server over an SQLite file seeded from baza.sql. Each test builds a request with Request,
 * serializes it to XML, calls the library through Eksportuj and parses the XML response. It then
 * checks the .ics archives under FOLDER_PLIKU_LOCAL, found with KopieLokalne, and the server
 * tables EKSPORT_POS_PLIKI, BLOKADY and TOWARY_SKLEPU. Every test disposes its Centrala, so each
 * one starts from a fresh database.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using EksportPOSNet.Interface;
using EksportPOSNet.Klasy;
using Xunit;

namespace EksportPOSNet.Tests
{
    [Collection("Katalogi programu")]
    public class EksportBazyPOSTests
    {
        /// <summary>
        /// Alternate shop ids; Request turns each into ID_SKLEPU by its position in this list of
        /// three constants.
        /// </summary>
        private const string SKLEP_1 = "A1000000-0000-4000-8000-000000000001";
        private const string SKLEP_2 = "A2000000-0000-4000-8000-000000000002";
        private const string SKLEP_3 = "A3000000-0000-4000-8000-000000000003";

        private static EksportNetRequest Request(Centrala centrala, string polozenie, params string[] sklepy)
        {
            EksportNetRequest req = new EksportNetRequest()
            {
                ID_EKSPORTU = Guid.NewGuid().ToString(),
                ID_UZYTKOWNIKA = 1,
                NAZWA_UZYTKOWNIKA = "CENTRALA",
                POLOZENIE_PLIKU = polozenie,
                FOLDER_PLIKU_LOCAL = Path.Combine(centrala.Katalog, "lokalny"),
                SERVER = centrala.Serwer,
                BAZA = "CENTRALA",
                TRYB_SERWISOWY = "N",
                AUTOMATYCZNY = "N",
                WSZYSTKIE_PS = "N"
            };
            // ID_SKLEPU is the constant's index plus one: SKLEP_2 sits at index 1 and gives "2". A
            // value not among the three constants gives IndexOf -1, so its ID_SKLEPU is "0".
            foreach (string alt in sklepy)
                req.Sklepy.Add(new SKLEP() { ID_SKLEPU = (Array.IndexOf(new[] { SKLEP_1, SKLEP_2, SKLEP_3 }, alt) + 1).ToString(), ID_SKLEPU_ALT = alt });
            return req;
        }

        private static EksportNetResponse Eksportuj(EksportNetRequest req)
        {
            string xml_out = "";
            // The library returns the result code and also writes the response XML through the ref
            // argument; the check below requires the two to agree.
            int wynik = new ICEEksportPOSNet().EksportBazyPOS(ObslugaXML.OBJToXML(req), ref xml_out);
            // The response is written with the serializer's settings: no XML declaration, no indentation.
            Assert.StartsWith("<EKSPORT_NET_RESPONSE ", xml_out);
            EksportNetResponse resp = ObslugaXML.XMLToOBJ<EksportNetResponse>(xml_out);
            Assert.Equal(wynik, resp.WYNIK);
            return resp;
        }

        private static string[] KopieLokalne(EksportNetRequest req)
        {
            string folder = req.FOLDER_PLIKU_LOCAL;
            // Searches subfolders too and sorts by full path, so in one folder ICE_1_ comes before
            // ICE_2_. A folder that was never created gives an empty array, which lets the failure
            // tests assert Empty.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.ics", SearchOption.AllDirectories).OrderBy(f => f).ToArray() : new string[0];
        }

        [Fact]
        public void EksportBazyPOS_DwaSklepy_KopieLokalneIPlikiNaSerwerze()
        {
            using (Centrala centrala = new Centrala())
            {
                // Shops are given in the order 2, 1, but the EKSPORT_POS_PLIKI rows are expected
                // in ID_POZ order 1, 2.
                EksportNetRequest req = Request(centrala, "SL", SKLEP_2, SKLEP_1);

                EksportNetResponse resp = Eksportuj(req);

                Assert.Equal(0, resp.WYNIK);
                string[] kopie = KopieLokalne(req);
                // The first six characters are "ICE_", the shop's ID_SKLEPU and "_"; this check
                // only holds for single-digit shop ids.
                Assert.Equal(new[] { "ICE_1_", "ICE_2_" }, kopie.Select(f => Path.GetFileName(f).Substring(0, 6)));
                // Pairs each sorted archive with its shop; this relies on the sort in KopieLokalne
                // putting shop 1 first.
                foreach (var sklep in new[] { new { Plik = kopie[0], Alt = SKLEP_1 }, new { Plik = kopie[1], Alt = SKLEP_2 } })
                {
                    string katalog = centrala.Rozpakuj(sklep.Plik);
                    string baza = Path.Combine(katalog, "posDB.db3");
                    // BitConverter gives uppercase pairs such as "AB-CD"; with the dashes removed
                    // this must match the CRC attribute in INFO.xml exactly, case included.
                    string crc = BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(baza))).Replace("-", "");
                    Assert.Equal(crc, Regex.Match(File.ReadAllText(Path.Combine(katalog, "INFO.xml")), "CRC=\"(\\w+)\"").Groups[1].Value);

                    // Rows are compared as pipe-joined strings, so values that print the same
                    // match even if SQLite and the server return different types. GROUP_ID must
                    // appear as PRODUCT_TYPE_ID.
                    var produkty = Centrala.Zapytanie(baza, "SELECT PRODUCT_ID, NAME, PRODUCT_TYPE_ID FROM PRODUCTS ORDER BY PRODUCT_ID");
                    var towary = centrala.Zapytanie("SELECT PRODUCT_ID, NAME, GROUP_ID FROM TOWARY JOIN TOWARY_SKLEPU ON ID_TOWARU = PRODUCT_ID WHERE ID_SKLEPU_ALT = @p0 ORDER BY PRODUCT_ID", sklep.Alt);
                    Assert.Equal(towary.Select(w => string.Join("|", w)), produkty.Select(w => string.Join("|", w)));

                    var ceny = Centrala.Zapytanie(baza, "SELECT PRODUCT_ID, GROSS_SALE_PRICE, BARCODE, GROSS_SALE_PRICE_WCC, BARCODE_TYPE FROM PRICES ORDER BY PRODUCT_ID");
                    // Maps CENA to GROSS_SALE_PRICE, KOD_KRESKOWY to BARCODE, CENA_Z_KARTA to
                    // GROSS_SALE_PRICE_WCC and TYP_KODU to BARCODE_TYPE, for this shop only.
                    var cenySerwera = centrala.Zapytanie("SELECT ID_TOWARU_INT, CENA, KOD_KRESKOWY, CENA_Z_KARTA, TYP_KODU FROM CENY WHERE ID_SKLEPU_ALT = @p0 ORDER BY ID_TOWARU_INT", sklep.Alt);
                    Assert.Equal(cenySerwera.Select(w => string.Join("|", w)), ceny.Select(w => string.Join("|", w)));

                    // Every table in the exported database must hold at least one row; an empty
                    // one fails with its name in the message.
                    foreach (object[] tabela in Centrala.Zapytanie(baza, "SELECT name FROM sqlite_master WHERE type = 'table'"))
                        Assert.True(Convert.ToInt64(Centrala.Zapytanie(baza, "SELECT COUNT(*) FROM " + tabela[0])[0][0]) > 0, "pusta tabela " + tabela[0]);
                }

                // Expects one record per archive, with STATUS "T", NAZWA_PLIKU equal to the local
                // file name and PLIK_BAZY byte-for-byte equal to the local copy.
                var pliki = centrala.Zapytanie("SELECT ID_SKLEPU_ALT, STATUS, NAZWA_PLIKU, PLIK_BAZY, WERSJA FROM EKSPORT_POS_PLIKI ORDER BY ID_POZ");
                Assert.Equal(new[] { SKLEP_1, SKLEP_2 }, pliki.Select(w => w[0]));
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal("T", pliki[i][1]);
                    Assert.Equal(Path.GetFileName(kopie[i]), pliki[i][2]);
                    Assert.Equal(File.ReadAllBytes(kopie[i]), (byte[])pliki[i][3]);
                }
                // After a successful export no BLOKADY row is left, and no TOWARY_SKLEPU row lacks
                // DATA_EKSPORTU.
                Assert.Empty(centrala.Zapytanie("SELECT * FROM BLOKADY"));
                Assert.Empty(centrala.Zapytanie("SELECT * FROM TOWARY_SKLEPU WHERE DATA_EKSPORTU IS NULL"));
            }
        }

        [Fact]
        public void EksportBazyPOS_BlednyRequest_Wynik1ZKomunikatemWalidacji()
        {
            using (Centrala centrala = new Centrala())
            {
                EksportNetRequest req = Request(centrala, "SL", SKLEP_1);
                // An empty BAZA fails validation. The response carries WYNIK 1 with the validation
                // message, and no archive is written.
                req.BAZA = "";

                EksportNetResponse resp = Eksportuj(req);

                Assert.Equal(1, resp.WYNIK);
                Assert.Equal("Błąd obietku request: brak parametru BAZA", resp.KOMUNIKAT);
                Assert.Empty(KopieLokalne(req));
            }
        }

        [Fact]
        public void EksportBazyPOS_AutomatycznyIWszystkiePS_SklepyZSerwera()
        {
            using (Centrala centrala = new Centrala())
            {
                // Only shop 1 is flagged for the automatic export; shop 3 is closed.
                EksportNetRequest auto = Request(centrala, "L");
                auto.AUTOMATYCZNY = "T";
                Assert.Equal(0, Eksportuj(auto).WYNIK);
                Assert.Equal(new[] { "ICE_1_" }, KopieLokalne(auto).Select(f => Path.GetFileName(f).Substring(0, 6)));

                EksportNetRequest wszystkie = Request(centrala, "L");
                wszystkie.WSZYSTKIE_PS = "T";
                // Uses a separate local folder so that KopieLokalne does not also count the first
                // run's archive. Shop 3 is still left out.
                wszystkie.FOLDER_PLIKU_LOCAL += "2";
                Assert.Equal(0, Eksportuj(wszystkie).WYNIK);
                Assert.Equal(new[] { "ICE_1_", "ICE_2_" }, KopieLokalne(wszystkie).Select(f => Path.GetFileName(f).Substring(0, 6)));
            }
        }

        [Fact]
        public void EksportBazyPOS_PolozeniePliku_SNaSerwerzeLLokalnie()
        {
            using (Centrala centrala = new Centrala())
            {
                // "S" writes nothing locally but stores one record with STATUS "T" and the archive
                // as a blob.
                EksportNetRequest serwer = Request(centrala, "S", SKLEP_1);
                Assert.Equal(0, Eksportuj(serwer).WYNIK);
                Assert.Empty(KopieLokalne(serwer));
                var zapisany = centrala.Zapytanie("SELECT STATUS, PLIK_BAZY FROM EKSPORT_POS_PLIKI");
                Assert.Equal("T", zapisany.Single()[0]);
                Assert.IsType<byte[]>(zapisany.Single()[1]);

                EksportNetRequest lokalnie = Request(centrala, "L", SKLEP_1);
                Assert.Equal(0, Eksportuj(lokalnie).WYNIK);
                Assert.Single(KopieLokalne(lokalnie));
                // The export id is looked up in uppercase, while Guid.ToString in the request
                // gives lowercase.
                var rekord = centrala.Zapytanie("SELECT STATUS, PLIK_BAZY, WERSJA FROM EKSPORT_POS_PLIKI WHERE ID_EKSPORTU = @p0", lokalnie.ID_EKSPORTU.ToUpperInvariant()).Single();
                // "L" keeps only the local copy: STATUS "N" and PLIK_BAZY NULL. WERSJA is 2
                // because this is the second export of shop 1 in this test; SQLite returns the
                // integer as long, hence 2L.
                Assert.Equal("N", rekord[0]);
                Assert.Equal(DBNull.Value, rekord[1]);
                Assert.Equal(2L, rekord[2]);
            }
        }

        [Fact]
        public void EksportBazyPOS_TrybSerwisowy_NicNieZapisujeIWersja0()
        {
            using (Centrala centrala = new Centrala())
            {
                EksportNetRequest req = Request(centrala, "SL", SKLEP_1);
                // In service mode the archive is still written locally with WERSJA="0" in
                // INFO.xml. The server gets no EKSPORT_POS_PLIKI row and no DATA_EKSPORTU.
                req.TRYB_SERWISOWY = "T";

                Assert.Equal(0, Eksportuj(req).WYNIK);

                string info = File.ReadAllText(Path.Combine(centrala.Rozpakuj(KopieLokalne(req).Single()), "INFO.xml"));
                Assert.Contains("WERSJA=\"0\"", info);
                Assert.Empty(centrala.Zapytanie("SELECT * FROM EKSPORT_POS_PLIKI"));
                Assert.Empty(centrala.Zapytanie("SELECT * FROM TOWARY_SKLEPU WHERE DATA_EKSPORTU IS NOT NULL"));
            }
        }

        [Fact]
        public void EksportBazyPOS_SklepBezTowarow_Wynik1ZSklepemISekcja()
        {
            using (Centrala centrala = new Centrala())
            {
                // Shop 3 has no products. The message names shop id 3 and section ROZPOCZECIE, no
                // archive is left, and BLOKADY is empty even after this failure.
                EksportNetRequest req = Request(centrala, "SL", SKLEP_3);

                EksportNetResponse resp = Eksportuj(req);

                Assert.Equal(1, resp.WYNIK);
                Assert.StartsWith("Błąd podczas eksportu bazy dla punktu: 3; sekcja: ROZPOCZECIE", resp.KOMUNIKAT);
                Assert.Contains("Nie pobrano towarów do eksportu bazy", resp.KOMUNIKAT);
                Assert.Empty(KopieLokalne(req));
                Assert.Empty(centrala.Zapytanie("SELECT * FROM BLOKADY"));
            }
        }
    }
}
