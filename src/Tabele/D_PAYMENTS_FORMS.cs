/*
 * Declares six SqliteKolumna columns with internal setters. Only DPF_ID and DPF_NAME carry a
 * TabelaZrodlowa name.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class D_PAYMENTS_FORMS : SqliteTabela
    {
        [TabelaZrodlowa(NazwaKolumny = "ID_FORMY_PLATNOSCI")]
        public SqliteKolumna DPF_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "NAZWA")]
        public SqliteKolumna DPF_NAME { get; internal set; }
        /// <summary>
        /// The global::-qualified type here is the same SqliteKolumna as the unqualified one on the
        /// neighbouring lines.
        /// </summary>
        public global::EksportPOSNet.Klasy.SqliteKolumna DPF_POS_TYPE_ID { get; internal set; }
        public global::EksportPOSNet.Klasy.SqliteKolumna DPF_DEFAULT_FOR_TYPE { get; internal set; }
        public SqliteKolumna DPF_SC { get; internal set; }
        public SqliteKolumna DPF_DUE_DATE { get; internal set; }
    }
}
