/*
 * Declares six columns as SqliteKolumna properties on a SqliteTabela subclass. Getters are public
 * but setters are internal, so only this assembly assigns them.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class ACTION_CODE_PRIZE : SqliteTabela
    {
        public SqliteKolumna ACTION_CP_ID { get; internal set; }
        public SqliteKolumna NAME { get; internal set; }
        public SqliteKolumna DESCRIPTION { get; internal set; }
        public SqliteKolumna UNIVERSAL { get; internal set; }
        public SqliteKolumna BARCODE { get; internal set; }
        public SqliteKolumna TYPE { get; internal set; }
    }
}
