/*
 * Checks, with no server, that CzyPoprawny on EksportNetRequest rejects each broken field with its
 * own message and accepts valid requests. It also checks that D_CASH_OPERATIONS builds its INSERT
 * and its SQLite parameters from a source row named by the server's columns. PoprawnyRequest
 * passes every rule, and each theory case breaks exactly one field.
 */
using System;
using System.Data;
using System.Linq;
using EksportPOSNet.Klasy;
using EksportPOSNet.Tabele;
using Xunit;

namespace EksportPOSNet.Tests
{
    public class RegulyTests
    {
        /// <summary>
        /// SERVER is never contacted here; only its presence is validated.
        /// </summary>
        private static EksportNetRequest PoprawnyRequest()
        {
            var req = new EksportNetRequest()
            {
                ID_EKSPORTU = Guid.NewGuid().ToString(),
                ID_UZYTKOWNIKA = 7,
                NAZWA_UZYTKOWNIKA = "test",
                POLOZENIE_PLIKU = "SL",
                FOLDER_PLIKU_LOCAL = "wynik",
                SERVER = "127.0.0.1,1433",
                BAZA = "CENTRALA",
                TRYB_SERWISOWY = "N",
                AUTOMATYCZNY = "N",
                WSZYSTKIE_PS = "N"
            };
            req.Sklepy.Add(new SKLEP() { ID_SKLEPU = "1", ID_SKLEPU_ALT = Guid.NewGuid().ToString() });
            return req;
        }

        [Theory]
        [InlineData("ID_EKSPORTU", null, "Brak identyfikatora sesji eksportu")]
        [InlineData("ID_EKSPORTU", "123", "Błędny format identyfikatora eksportu. Format wymagany: UNIQUEIDENTIFIER")]
        [InlineData("ID_UZYTKOWNIKA", "0", "brak parametru ID_UZYTKOWNIKA")]
        [InlineData("POLOZENIE_PLIKU", "", "brak parametru POLOZENIE_PLIKU")]
        [InlineData("POLOZENIE_PLIKU", "sl", "błędna wartość parametru POLOZENIE_PLIKU")]
        [InlineData("SERVER", null, "brak parametru SERWER")]
        [InlineData("BAZA", "", "brak parametru BAZA")]
        [InlineData("AUTOMATYCZNY", null, "brak parametru AUTOMATYCZNY")]
        [InlineData("FOLDER_PLIKU_LOCAL", "", "nie określono położenia plików eksportu")]
        [InlineData("SKLEPY", null, "nie określono listy punktów sprzedaży")]
        public void CzyPoprawny_KazdaRegulaPodajeSwojKomunikat(string pole, string wartosc, string komunikat)
        {
            var req = PoprawnyRequest();
            // SKLEPY empties the list, ID_UZYTKOWNIKA is parsed as an int, and every other field
            // is set by reflection as a string, so each name in InlineData must match a string
            // property exactly.
            if (pole == "SKLEPY")
                req.Sklepy.Clear();
            else if (pole == "ID_UZYTKOWNIKA")
                req.ID_UZYTKOWNIKA = int.Parse(wartosc);
            else
                typeof(EksportNetRequest).GetProperty(pole).SetValue(req, wartosc);

            // Assert.Throws requires exactly Exception, not a derived type, and the message must
            // carry the "Błąd obietku request: " prefix.
            var ex = Assert.Throws<Exception>(() => req.CzyPoprawny());
            Assert.Equal("Błąd obietku request: " + komunikat, ex.Message);
        }

        [Fact]
        public void CzyPoprawny_PrzepuszczaPoprawnyRequest()
        {
            PoprawnyRequest().CzyPoprawny();

            // Stored on the server only: no local folder; all shops: no list.
            var req = PoprawnyRequest();
            // "S" with an empty local folder, and WSZYSTKIE_PS "T" with an empty shop list, must
            // both pass.
            req.POLOZENIE_PLIKU = "S";
            req.FOLDER_PLIKU_LOCAL = "";
            req.WSZYSTKIE_PS = "T";
            req.Sklepy.Clear();
            req.CzyPoprawny();
        }

        [Fact]
        public void SqliteTabela_InsertIParametryWgTabeliZrodlowej()
        {
            var tabela = new D_CASH_OPERATIONS();
            // The parameter order follows the SQLite table's columns.
            Assert.Equal("INSERT INTO D_CASH_OPERATIONS(DCO_PK, DCO_ID, DCO_NAME, DCO_TYPE, DPF_ID, AUTO) "
                       + "VALUES(@DCO_PK, @DCO_ID, @DCO_NAME, @DCO_TYPE, @DPF_ID, @AUTO)", tabela.InsertCommand);

            var dane = new DataTable();
            // The source row uses the server's names. DCO_PK is typed Guid, and a DCO_NAME column
            // with another value is added as a decoy.
            foreach (var kolumna in new[] { "ID_OPERACJI", "NAZWA_OPERACJI", "RODZAJ_OPERACJI", "ID_RODZAJU_PLAT_DOM", "DCO_PK", "AUTO", "DCO_NAME" })
                dane.Columns.Add(kolumna, kolumna == "DCO_PK" ? typeof(Guid) : typeof(object));
            var guid = Guid.NewGuid();
            dane.Rows.Add(5, "Wpłata", "W", 2, guid, DBNull.Value, "nie ta kolumna");

            var parametry = tabela.GetSqliteParameters(dane.Rows[0]);

            Assert.Equal(new[] { "@DCO_PK", "@DCO_ID", "@DCO_NAME", "@DCO_TYPE", "@DPF_ID", "@AUTO" }, parametry.Select(p => p.ParameterName));
            // Traced: DCO_PK gives guid.ToString(), DCO_ID takes ID_OPERACJI 5, and DCO_NAME takes
            // NAZWA_OPERACJI "Wpłata" rather than the decoy. DCO_TYPE takes "W", DPF_ID takes 2
            // and AUTO stays DBNull.
            Assert.Equal(new object[] { guid.ToString(), 5, "Wpłata", "W", 2, DBNull.Value }, parametry.Select(p => p.Value));

            dane.Columns.Remove("RODZAJ_OPERACJI");
            // Without a mapped source column, reading the row throws ArgumentException.
            Assert.Throws<ArgumentException>(() => tabela.GetSqliteParameters(dane.Rows[0]));
        }
    }
}
