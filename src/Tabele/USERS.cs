/*
 * Declares the user and permission tables. Most columns here are filled from differently named
 * source row columns through TabelaZrodlowa.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class USERS : SqliteTabela
    {
        [TabelaZrodlowa(NazwaKolumny = "ID_UZYTKOWNIKA")]
        public SqliteKolumna USER_ID { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "UZYTKOWNIK")]
        public SqliteKolumna LOGIN { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "HASLO")]
        public SqliteKolumna PASSWORD { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "IMIE")]
        public SqliteKolumna NAME { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "NAZWISKO")]
        public SqliteKolumna SURNAME { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "KOD_KRESKOWY")]
        public SqliteKolumna IDENTITY_CARD { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "AKTYWNY")]
        public SqliteKolumna ACTIVE { get; internal set; }

        /// <summary>
        /// CASHIER_NAME has no attribute, so its value is read from a source column also named
        /// CASHIER_NAME.
        /// </summary>
        public SqliteKolumna CASHIER_NAME { get; internal set; }
    }

    public class USERS_PERMISSIONS : SqliteTabela
    {
        [TabelaZrodlowa(NazwaKolumny = "KLUCZ")]
        public SqliteKolumna PER_KEY { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "ID_UZYTKOWNIKA")]
        public SqliteKolumna USER_ID { get; internal set; }

        [TabelaZrodlowa(NazwaKolumny = "UPRAWNIENIE")]
        public SqliteKolumna PER_PERMISSION { get; internal set; }
    }
}
