/*
 * Runs EksportPOSKlawiszeSS against a Centrala, passing its parameters as EKSPORT_NET_PARAMETRY
 * XML and reading back the result code and a ref message. The session rows it logs in
 * KLAWISZE_SS_SESJE are checked. The zip stored in the PLIK row is unpacked, and its
 * QSKConfiguration.conf JSON and its qskImg images are compared with the expected buttons and the
 * server's images. Shops without buttons, unknown shops and the version string are covered too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using EksportPOSNet.Interface;
using Xunit;

namespace EksportPOSNet.Tests
{
    [Collection("Katalogi programu")]
    public class KlawiszeSSTests
    {
        /// <summary>
        /// ID_SKLEPU takes the numeric shop id; the library looks up the shop's alternate GUID
        /// itself.
        /// </summary>
        private static string Parametry(Centrala centrala, string idSklepu)
        {
            return "<EKSPORT_NET_PARAMETRY>"
                 + "<PAR NAZWA=\"SERWER\" WARTOSC=\"" + centrala.Serwer + "\" /><PAR NAZWA=\"BAZA\" WARTOSC=\"CENTRALA\" />"
                 + "<PAR NAZWA=\"ID_SKLEPU\" WARTOSC=\"" + idSklepu + "\" /><PAR NAZWA=\"UZYTKOWNIK_ID\" WARTOSC=\"1\" />"
                 + "<PAR NAZWA=\"UZYTKOWNIK_NAZWA\" WARTOSC=\"CENTRALA\" /></EKSPORT_NET_PARAMETRY>";
        }

        [Fact]
        public void EksportPOSKlawiszeSS_UkladKlawiszySklepuTrafiaNaSerwer()
        {
            using (Centrala centrala = new Centrala())
            {
                string komunikat = null;
                // On success the result is 0 and the message, passed in as null, comes back as "".
                int wynik = new ICEEksportPOSNet().EksportPOSKlawiszeSS(Parametry(centrala, "1"), ref komunikat);

                Assert.Equal(0, wynik);
                Assert.Equal("", komunikat);
                var sesja = centrala.Zapytanie("SELECT MODE, ID_SESJI, ID_SKLEPU_ALT, PLIK_ZIP FROM KLAWISZE_SS_SESJE ORDER BY ID_POZ");
                // One run logs four rows in this order under a single session id. The third row,
                // PLIK, carries the zip blob.
                Assert.Equal(new[] { "DODAJ", "START", "PLIK", "STOP" }, sesja.Select(w => w[0]));
                Assert.Single(sesja.Select(w => w[1]).Distinct());
                Assert.All(sesja, w => Assert.Equal("A1000000-0000-4000-8000-000000000001", w[2]));

                string zip = Path.Combine(centrala.Katalog, "POSKlawiszeSS.zip");
                // The blob is written to a file so that Rozpakuj can check every entry is
                // encrypted and extract it with the password.
                File.WriteAllBytes(zip, (byte[])sesja[2][3]);
                string katalog = centrala.Rozpakuj(zip);
                var json = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(Path.Combine(katalog, "QSKConfiguration.conf")));
                var grupy = ((IEnumerable)json["qskData"]).Cast<Dictionary<string, object>>().ToList();
                Assert.Equal(new object[] { "Pieczywo i owoce", "Napoje" }, grupy.Select(g => g["name"]));
                var klawisze = grupy.SelectMany(g => ((IEnumerable)g["buttons"]).Cast<Dictionary<string, object>>())
                                    .Select(k => string.Join("|", k["tabID"], k["index"], k["text"], k["barcode"], k["productID"], k["src"]));
                // Each button is tabID|index|text|barcode|productID|src. Product 102 appears in
                // both groups with the same barcode and image.
                Assert.Equal(new[] { "10|1|Chleb żytni|5901234123457|101|.jpg", "10|2|Jabłka|2000102|102|1.jpg",
                                     "20|1|Woda 6x1,5l|5909876543210|103|2.jpg", "20|2|Jabłka do soku|2000102|102|1.jpg" }, klawisze);
                // Each image in KLAWISZE_GRAFIKI must be in qskImg as ID_GRAFIKI plus ".jpg", with
                // identical bytes.
                foreach (object[] grafika in centrala.Zapytanie("SELECT ID_GRAFIKI, GRAFIKA_IMG FROM KLAWISZE_GRAFIKI"))
                    Assert.Equal((byte[])grafika[1], File.ReadAllBytes(Path.Combine(katalog, "qskImg", grafika[0] + ".jpg")));

                // new Guid(...).ToString() gives the lowercase dashed form of the session id. The
                // session's working folder under the program folder must be gone after the run.
                string katalogSesji = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "POSKlawiszeSS", new Guid((string)sesja[0][1]).ToString());
                Assert.False(Directory.Exists(katalogSesji));
            }
        }

        [Fact]
        public void EksportPOSKlawiszeSS_SklepBezKlawiszyINieznanySklep()
        {
            using (Centrala centrala = new Centrala())
            {
                string komunikat = null;
                // Shop 2 has no buttons. The result is -1, and a KOMUNIKAT row with the same
                // message takes the place of PLIK.
                Assert.Equal(-1, new ICEEksportPOSNet().EksportPOSKlawiszeSS(Parametry(centrala, "2"), ref komunikat));
                Assert.Equal("Brak zdefiniowanych klawiszy dla sklepu", komunikat);
                var sesja = centrala.Zapytanie("SELECT MODE, KOMUNIKAT FROM KLAWISZE_SS_SESJE ORDER BY ID_POZ");
                Assert.Equal(new[] { "DODAJ", "START", "KOMUNIKAT", "STOP" }, sesja.Select(w => w[0]));
                Assert.Equal("Brak zdefiniowanych klawiszy dla sklepu", sesja[2][1]);

                // Unknown shop 99 gives 1. ID_POZ > 4 skips the four rows of the first call,
                // leaving a single BLAD row whose text matches the returned message.
                Assert.Equal(1, new ICEEksportPOSNet().EksportPOSKlawiszeSS(Parametry(centrala, "99"), ref komunikat));
                Assert.Equal("Nie odnaleziono sklepu o identyfikatorze: 99", komunikat);
                var blad = centrala.Zapytanie("SELECT MODE, KOMUNIKAT FROM KLAWISZE_SS_SESJE WHERE ID_POZ > 4").Single();
                Assert.Equal(new object[] { "BLAD", komunikat }, blad);
            }
        }

        [Fact]
        public void Wersja_WersjaBiblioteki()
        {
            // Wersja must return the library assembly's version string.
            Assert.Equal(typeof(ICEEksportPOSNet).Assembly.GetName().Version.ToString(), new ICEEksportPOSNet().Wersja());
        }
    }
}
