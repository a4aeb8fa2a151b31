/*
 * Declares SFTL_LIST_ID, SFTL_ID and NAME as SqliteKolumna columns with setters internal to this
 * assembly.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class SHOPPING_FROM_THE_LIST_LISTS : SqliteTabela
    {
        public SqliteKolumna SFTL_LIST_ID { get; internal set; }
        public SqliteKolumna SFTL_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
    }
}
