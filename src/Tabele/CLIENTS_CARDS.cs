/*
 * Declares six SqliteKolumna columns for a SqliteTabela subclass, with internal setters.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class CLIENTS_CARDS : SqliteTabela
    {
        public SqliteKolumna CARD_ID { get; internal set; }
        public SqliteKolumna DISCOUNT_PERCENT { get; internal set; }
        /// <summary>
        /// Four properties carry a TabelaZrodlowa name that differs from their own, here
        /// CZY_AKTYWNA. Attributes are metadata, so only code that reads them through reflection
        /// sees the pairing.
        /// </summary>
        [TabelaZrodlowa(NazwaKolumny = "CZY_AKTYWNA")]
        public SqliteKolumna ACTIVE { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "ID_KLIENTA")]
        public SqliteKolumna CLIENT_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "NR_KARTY_APP_MOB")]
        public SqliteKolumna APP_MOB_CLIENT_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "IMIE")]
        public SqliteKolumna CLIENT_NAME { get; internal set; }
    }
}
