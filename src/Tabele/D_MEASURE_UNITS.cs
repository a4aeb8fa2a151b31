/*
 * Declares three SqliteKolumna columns, each paired by TabelaZrodlowa with another name, such as
 * MU_ID with SYMBOL_JED. Setters are internal.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class D_MEASURE_UNITS : SqliteTabela
    {
        [TabelaZrodlowa(NazwaKolumny = "SYMBOL_JED")]
        public SqliteKolumna MU_ID { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "NAZWA_JED")]
        public SqliteKolumna MU_NAME { get; internal set; }
        [TabelaZrodlowa(NazwaKolumny = "PRECYZJA")]
        public SqliteKolumna MU_PRECISION { get; internal set; }
    }
}
