/*
 * Holds two relative folder paths under a shared EksportPOS parent. Path.Combine joins the parts
 * with the platform's separator, giving EksportPOS\Sesje on Windows.
 */
namespace EksportPOSNet
{
    internal abstract class Katalogi
    {
        public static readonly string SESJE = System.IO.Path.Combine("EksportPOS", "Sesje");
        public static readonly string ZIPY = System.IO.Path.Combine("EksportPOS", "ZIP");
    }
}
