/*
 * Declares six SqliteKolumna columns with internal setters. Four of them carry a TabelaZrodlowa
 * name that differs from the property name.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class D_CASH_OPERATIONS : SqliteTabela
    {
        public SqliteKolumna DCO_PK { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "ID_OPERACJI")]
        public SqliteKolumna DCO_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "NAZWA_OPERACJI")]
        public SqliteKolumna DCO_NAME { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "RODZAJ_OPERACJI")]
        public SqliteKolumna DCO_TYPE { get; internal set; }
        /// <summary>
        /// DPF_ID matches the property name in D_PAYMENTS_FORMS, but the attribute names differ:
        /// ID_RODZAJU_PLAT_DOM here and ID_FORMY_PLATNOSCI there.
        /// </summary>
        [TabelaZrodlowa(NazwaKolumny = "ID_RODZAJU_PLAT_DOM")]
        public SqliteKolumna DPF_ID { get; internal set; }
        public SqliteKolumna AUTO { get; internal set; }
    }
}
