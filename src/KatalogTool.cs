/*
 * Folder helpers that resolve names against the program's base folder, create folders, check
 * whether files exist and empty folders.
 */
using System;
using System.IO;

namespace EksportPOSNet
{
    class KatalogTool
    {
        /// <summary>
        /// Each subfolder and file is deleted separately and failures are ignored, so locked items
        /// stay behind without an exception. The folder itself is removed only when z_katalogiem is
        /// true and it is empty by then, because the non-recursive Directory.Delete requires that.
        /// </summary>
        public static void UsunZawartoscKatalogu(String katalog, bool z_katalogiem = false)
        {
            if (Directory.Exists(katalog))
            {
                foreach (String d in Directory.GetDirectories(katalog))
                {
                    try
                    {
                        Directory.Delete(d, true);
                    }
                    catch { }
                }
                foreach (String f in Directory.GetFiles(katalog))
                {
                    try
                    {
                        File.Delete(f);
                    }
                    catch { }
                }

                try
                {
                    if (z_katalogiem)
                        Directory.Delete(katalog);
                }
                catch { }
            }
        }
        public static string PelnaSciezka(String katalog)
        {
            // Paths are resolved against the program's base folder (the folder of the running
            // executable), not the current working directory.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + "\\" + katalog;
        }
        public static void UtworzKatalog(string nazwa)
        {
            if (!Directory.Exists(nazwa))
                Directory.CreateDirectory(nazwa);
        }
        /// <summary>
        /// With sciezkaexe, the name is taken relative to the base folder, so
        /// "x86\SQLite.Interop.dll" becomes "&lt;base&gt;\x86\SQLite.Interop.dll"; otherwise it is
        /// used as given.
        /// </summary>
        public static bool CzyPlikIstnieje(string nazwaPliku, bool sciezkaexe = true)
        {
            String sciezka = (sciezkaexe) ? Narzedzia.IncludeTrailingBackslash(KatalogTool.PelnaSciezka("")) + nazwaPliku : nazwaPliku;
            return File.Exists(sciezka);
        }

    }
}
