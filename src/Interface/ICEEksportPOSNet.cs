/*
 * Exposes the export operations to COM clients through IEksportPOS. Each export call creates a
 * fresh EksportPOSNet and passes the input string and the ref output string straight through, so
 * no state is kept between calls.
 */
using EksportPOSNet.Klasy;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EksportPOSNet.Interface
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach these members only through the implemented
    /// interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B192FB81-7312-49F1-8584-1B1C741FA58A")]
    public class ICEEksportPOSNet : IEksportPOS
    {
        public int EksportBazyPOS(string wejscie, ref string xml_out)
        {
            EksportPOSNet net = new EksportPOSNet();
            return net.WykonajEksportBazy(wejscie, ref xml_out);
        }
        public string Wersja()
        {
            // Reports the version of the assembly holding this class.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();

        }
        public int EksportPOSKlawiszeSS(string wejscie, ref string komunikat_out)
        {
            EksportPOSNet net = new EksportPOSNet();
            return net.EksportPOSKlawiszeSS(wejscie, ref komunikat_out);
        }
    }
}
