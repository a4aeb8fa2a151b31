/*
 * Defines the data carried by an export: request and response objects exchanged as XML strings, a
 * named parameter list, column descriptions, shop records and the quick-key tab and button tree.
 * Request objects are checked with CzyPoprawny. It throws on the first missing or invalid value,
 * with a message prefixed by a fixed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace EksportPOSNet.Klasy
{
    /// <summary>
    /// Describes one exported column by its SQLite name and definition, an optional SQL name and
    /// two flags that default to false.
    /// </summary>
    public class KOLUMNA
    {
        private bool _tylko_create;
        private bool _isnumeric;
        private string _sql_nazwa_pola;

        public KOLUMNA()
        {
            _tylko_create = false; _isnumeric = false; _sql_nazwa_pola = string.Empty;
        }

        public String SQLiteNazwaKolumny { get; set; }

        public String SQLiteDefinicjaKolumny { get; set; }

        /// <summary>
        /// A null or empty SQL name falls back to the SQLite name, e.g. with SQLiteNazwaKolumny
        /// "PRICE" and nothing assigned here, this returns "PRICE".
        /// </summary>
        public String SQLNazwaKolumny { get { return string.IsNullOrEmpty(_sql_nazwa_pola) ? SQLiteNazwaKolumny : _sql_nazwa_pola; } set { _sql_nazwa_pola = value; } }

        public Boolean TylkoCreate { get { return _tylko_create; } set { _tylko_create = value; } }

        public Boolean IsNumeric { get { return _isnumeric; } set { _isnumeric = value; } }
    }

    [Serializable]
    [XmlRoot(ElementName = "EKSPORT_NET_REQUEST")]
    public class EksportNetRequest
    {
        [XmlAttribute] public String ID_EKSPORTU { get; set; }

        [XmlAttribute] public Int32 ID_UZYTKOWNIKA { get; set; }

        [XmlAttribute] public String NAZWA_UZYTKOWNIKA { get; set; }

        [XmlAttribute] public String POLOZENIE_PLIKU { get; set; }

        [XmlAttribute] public string FOLDER_PLIKU_LOCAL { get; set; }

        [XmlAttribute] public string SERVER { get; set; }

        [XmlAttribute] public string BAZA { get; set; }

        [XmlAttribute] public String TRYB_SERWISOWY { get; set; }

        [XmlAttribute()] public String AUTOMATYCZNY { get; set; }

        [XmlAttribute()] public String WSZYSTKIE_PS { get; set; }

        /// <summary>
        /// Each shop is written as a SKLEP element inside a SKLEPY element.
        /// </summary>
        [XmlArray("SKLEPY")]
        public List<SKLEP> Sklepy { get; set; }

        public EksportNetRequest()
        {
            // Starting with an empty list lets CzyPoprawny read Sklepy.Count even when the XML has
            // no SKLEPY element.
            Sklepy = new List<SKLEP>();
        }

        public void CzyPoprawny()
        {
            try
            {
                if (string.IsNullOrEmpty(ID_EKSPORTU))
                    throw new Exception("Brak identyfikatora sesji eksportu");
                else
                {
                    Guid guid = new Guid();
                    // ID_EKSPORTU must parse as a GUID, so a value such as "abc" fails here.
                    if (!Guid.TryParse(ID_EKSPORTU, out guid))
                        throw new Exception("Błędny format identyfikatora eksportu. Format wymagany: UNIQUEIDENTIFIER");
                }
                // Zero is the default when the attribute is absent, so it is treated as missing.
                if (ID_UZYTKOWNIKA == 0)
                    throw new Exception("brak parametru ID_UZYTKOWNIKA");
                if (string.IsNullOrEmpty(POLOZENIE_PLIKU))
                    throw new Exception("brak parametru POLOZENIE_PLIKU");
                // Only S, L or SL pass, compared case-sensitively, so "s" is rejected.
                if (!new string[] { "S", "L", "SL" }.Contains(POLOZENIE_PLIKU))
                    throw new Exception("błędna wartość parametru POLOZENIE_PLIKU");
                if (string.IsNullOrEmpty(SERVER))
                    throw new Exception("brak parametru SERWER");
                if (string.IsNullOrEmpty(BAZA))
                    throw new Exception("brak parametru BAZA");
                if (string.IsNullOrEmpty(AUTOMATYCZNY))
                    throw new Exception("brak parametru AUTOMATYCZNY");
                // The local folder is required only when POLOZENIE_PLIKU is L or SL. The single &
                // evaluates both sides, but that has no side effects here.
                if (new string[] { "L", "SL" }.Contains(POLOZENIE_PLIKU) & string.IsNullOrEmpty(FOLDER_PLIKU_LOCAL))
                    throw new Exception("nie określono położenia plików eksportu");
                // A shop list is demanded only when AUTOMATYCZNY and WSZYSTKIE_PS are both exactly
                // N. Any other value, including a missing WSZYSTKIE_PS, skips this check.
                if (AUTOMATYCZNY == "N" && WSZYSTKIE_PS == "N" && Sklepy.Count == 0)
                    throw new Exception("nie określono listy punktów sprzedaży");

            }
            catch (Exception ex)
            {
                // Every failure above is rethrown as one new exception whose message starts with
                // the fixed prefix. The original exception is not attached as the inner exception.
                throw new Exception("Błąd obietku request: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Shares the EKSPORT_NET_REQUEST root name with EksportNetRequest, so the same XML can be read
    /// into either. ID_SKLEPU is carried but not checked.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "EKSPORT_NET_REQUEST")]
    public class EksportNetRequest2
    {
        [XmlAttribute()] public Int32 ID_UZYTKOWNIKA { get; set; }

        [XmlAttribute()] public String NAZWA_UZYTKOWNIKA { get; set; }

        [XmlAttribute()] public string SERVER { get; set; }

        [XmlAttribute()] public string BAZA { get; set; }

        [XmlAttribute()] public string ID_SKLEPU { get; set; }
        public void CzyPoprawny()
        {
            try
            {
                if (ID_UZYTKOWNIKA == 0)
                    throw new Exception("brak parametru ID_UZYTKOWNIKA");
                if (string.IsNullOrEmpty(SERVER))
                    throw new Exception("brak parametru SERWER");
                if (string.IsNullOrEmpty(BAZA))
                    throw new Exception("brak parametru BAZA");

            }
            catch (Exception ex)
            {
                throw new Exception("Błąd obietku request: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Result returned to the caller as XML, with a numeric result code and a message text, both as
    /// attributes.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "EKSPORT_NET_RESPONSE")]
    public class EksportNetResponse
    {

        [XmlAttribute()] public int WYNIK { get; set; }

        [XmlAttribute()] public string KOMUNIKAT { get; set; }

    }

    [Serializable]
    [XmlRoot(ElementName = "EKSPORT_NET_PARAMETRY")]
    public class EksportPOSNetParametry
    {
        [XmlElement("PAR")]
        public List<Parametr> ListaParametrow;
        /// <summary>
        /// Matches names without regard to case by upper-casing both sides. It returns the first
        /// match's value, or null when no name matches.
        /// </summary>
        public string ZwrocWartosc(string param)
        {
            var p = ListaParametrow.Where(x => x.NAZWA.ToUpper() == param.ToUpper()).FirstOrDefault();
            if (p != null)
                return p.WARTOSC;
            else
                return null;
        }
    }

    /// <summary>
    /// Because SKLEP is a struct, Sklepy[i] returns a copy. Changing one shop's property means
    /// assigning a whole new value back into the list.
    /// </summary>
    [Serializable]
    public struct SKLEP
    {
        [XmlAttribute()] public string ID_SKLEPU { get; set; }

        [XmlAttribute()] public string ID_SKLEPU_ALT { get; set; }

        [XmlAttribute()] public string ADRES { get; set; }

    }

    [Serializable]
    [XmlRoot("INFO")]
    public class INFO
    {
        [XmlAttribute()] public String ID_POS { get; set; }

        [XmlAttribute()] public String WYKONAL { get; set; }

        [XmlAttribute()] public String DATA { get; set; }

        [XmlAttribute()] public String WERSJA { get; set; }

        [XmlAttribute()] public String CRC { get; set; }
    }

    [Serializable]
    public class Parametr
    {
        [XmlAttribute()] public String NAZWA { get; set; }

        [XmlAttribute()] public String WARTOSC { get; set; }
    }

    /// <summary>
    /// Quick-key tabs, each holding its buttons. Both lists start empty so callers can add items
    /// without null checks.
    /// </summary>
    [Serializable]
    public class POSKlawiszeSSJSON
    {
        public List<Qskdata> qskData { get; set; }
        public POSKlawiszeSSJSON()
        {
            qskData = new List<Qskdata>();
        }
    }

    public class Qskdata
    {
        [XmlAttribute()] public object tabID { get; set; }

        [XmlAttribute()] public object index { get; set; }

        [XmlAttribute()] public string name { get; set; }

        public List<Button> buttons { get; set; }

        public Qskdata()
        {
            buttons = new List<Button>();
        }
    }

    public class Button
    {
        [XmlAttribute()] public object buttonID { get; set; }

        [XmlAttribute()] public object tabID { get; set; }

        [XmlAttribute()] public string text { get; set; }

        [XmlAttribute()] public object productID { get; set; }

        [XmlAttribute()] public string barcode { get; set; }

        [XmlAttribute()] public string src { get; set; }

        [XmlAttribute()] public object index { get; set; }
    }

}
