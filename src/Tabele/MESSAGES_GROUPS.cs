/*
 * Declares MESSAGE_ID and GROUP_ID as SqliteKolumna columns. The global::-qualified base class is
 * the same SqliteTabela.
 */
using EksportPOSNet.Klasy;

namespace EksportPOSNet.Tabele
{
    public class MESSAGES_GROUPS : global::EksportPOSNet.Klasy.SqliteTabela
    {
        public SqliteKolumna MESSAGE_ID { get; internal set; }
        public SqliteKolumna GROUP_ID { get; internal set; }
    }
}
