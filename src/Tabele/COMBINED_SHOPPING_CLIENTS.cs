/*
 * Declares two SqliteKolumna columns, CS_ID and CLIENT_ID, with setters internal to this assembly.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class COMBINED_SHOPPING_CLIENTS : SqliteTabela
    {
        public SqliteKolumna CS_ID { get; internal set; }
        public SqliteKolumna CLIENT_ID { get; internal set; }
    }
}
