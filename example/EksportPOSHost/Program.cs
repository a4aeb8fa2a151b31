// Example host: does the head-office program's part. It creates ICEEksportPOSNet, calls one method
// through IEksportPOS with the text of an XML file, and prints the returned value and the text that
// came back through ref.
using System;
using System.IO;
using EksportPOSNet.Interface;

namespace EksportPOSHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || (args[0] != "Wersja" && args.Length < 2))
            {
                Console.Error.WriteLine("użycie: EksportPOSHost.exe <EksportBazyPOS|EksportPOSKlawiszeSS|Wersja> [<plik xml>]");
                return 2;
            }
            IEksportPOS eksport = new ICEEksportPOSNet();
            string wejscie = args.Length > 1 ? File.ReadAllText(args[1]) : "";
            string wyjscie = "";
            switch (args[0])
            {
                case "EksportBazyPOS":
                    Console.WriteLine(eksport.EksportBazyPOS(wejscie, ref wyjscie));
                    break;
                case "EksportPOSKlawiszeSS":
                    Console.WriteLine(eksport.EksportPOSKlawiszeSS(wejscie, ref wyjscie));
                    break;
                case "Wersja":
                    Console.WriteLine(eksport.Wersja());
                    return 0;
                default:
                    Console.Error.WriteLine("nieznana metoda: " + args[0]);
                    return 2;
            }
            Console.WriteLine(wyjscie);
            return 0;
        }
    }
}
