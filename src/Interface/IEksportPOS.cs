/*
 * COM-visible interface with a fixed GUID that exposes the database export, the key export (which
 * returns a message through ref) and the version.
 */
using System;
using System.Runtime.InteropServices;

namespace EksportPOSNet.Interface
{
    [Guid("65EA072B-A1AA-48D4-A166-9A9FEDDC70A6")]
    [ComVisible(true)]
    public interface IEksportPOS
    {
        int EksportBazyPOS(string wejscie, ref string xml_out);

        int EksportPOSKlawiszeSS(string wejscie, ref string komunikat_out);

        string Wersja();
    }
}
