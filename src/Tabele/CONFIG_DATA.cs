/*
 * Declares three SqliteKolumna columns, KEY_NAME, DESCRIPTION and VALUE, with setters internal to
 * this assembly.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class CONFIG_DATA : SqliteTabela
    {
        public SqliteKolumna KEY_NAME { get; internal set; }
        public SqliteKolumna DESCRIPTION { get; internal set; }
        public SqliteKolumna VALUE { get; internal set; }
    }
}
