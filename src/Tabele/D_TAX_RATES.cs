/*
 * Declares three SqliteKolumna columns, each paired through TabelaZrodlowa with another name.
 * TR_ID is paired here with ID_STAWKI_VAT but carries no attribute in PRODUCTS.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class D_TAX_RATES : SqliteTabela
    {
        [TabelaZrodlowa(NazwaKolumny = "ID_STAWKI_VAT")]
        public SqliteKolumna TR_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "NAZWA_VAT")]
        public SqliteKolumna TR_NAME { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "STAWKA_VAT")]
        public SqliteKolumna TR_TAX_RATE { get; internal set; }
    }
}
