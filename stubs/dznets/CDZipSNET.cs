// Replacement for the commercial zip component CDZipSNET (dznets.dll), which no registry serves.
// It holds only the members that EksportPOSNet calls and hands the zip work to SharpZipLib.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class CDZipSNET
{
    public enum SEI { SEI_Nothing }

    public enum DZACTION { DZACT_Add }

    public enum DZERR { DZERR_NONE, DZERR_FOLDER_NOT_FOUND, DZERR_NOTHING_TO_DO, DZERR_WRITE }

    public enum ZIPSUBOPTION { ZSO_ZipOnlyFilesFolders }

    public string ZIPFile { get; set; }
    /// <summary>
    /// A quoted folder path ending in a wildcard, for example "C:\Sesje\1\*.*".
    /// </summary>
    public string ItemList { get; set; }
    public bool AllQuiet { get; set; }
    public bool EncryptFlag { get; set; }
    public string EncryptCode { get; set; }
    public bool BackgroundProcessFlag { get; set; }
    public bool UseEncodedBinary { get; set; }
    public int WaitSeconds { get; set; }
    public SEI SEInfo { get; set; }
    public int CompressionFactor { get; set; }
    public bool NoDirectoryEntriesFlag { get; set; }
    public bool NoDirectoryNamesFlag { get; set; }
    public bool RecurseFlag { get; set; }
    public ZIPSUBOPTION ZipSubOptions { get; set; }
    public DZERR ErrorCode { get; private set; }

    private DZACTION _action;

    /// <summary>
    /// Setting the action runs it; the outcome is left in ErrorCode.
    /// </summary>
    public DZACTION ActionDZ
    {
        get { return _action; }
        set
        {
            _action = value;
            ErrorCode = Dodaj();
        }
    }

    private static string Sciezka(string sciezka)
    {
        return sciezka.Trim().Trim('"').Replace('\\', Path.DirectorySeparatorChar);
    }

    private DZERR Dodaj()
    {
        string pozycja = Sciezka(ItemList ?? "");
        string katalog = Path.GetDirectoryName(pozycja);
        string wzorzec = Path.GetFileName(pozycja);
        if (string.IsNullOrEmpty(katalog) || !Directory.Exists(katalog))
            return DZERR.DZERR_FOLDER_NOT_FOUND;

        string[] pliki = Directory.GetFiles(katalog, wzorzec, RecurseFlag ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        if (pliki.Length == 0)
            return DZERR.DZERR_NOTHING_TO_DO;

        string plikZip = Sciezka(ZIPFile ?? "");
        try
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(plikZip)))
            {
                zip.SetLevel(Math.Max(0, Math.Min(9, CompressionFactor)));
                if (EncryptFlag)
                    zip.Password = EncryptCode;

                if (!NoDirectoryEntriesFlag && !NoDirectoryNamesFlag && RecurseFlag)
                {
                    foreach (string d in Directory.GetDirectories(katalog, "*", SearchOption.AllDirectories))
                    {
                        zip.PutNextEntry(new ZipEntry(NazwaWpisu(katalog, d) + "/") { DateTime = Directory.GetLastWriteTime(d) });
                        zip.CloseEntry();
                    }
                }
                foreach (string plik in pliki)
                {
                    string nazwa = NoDirectoryNamesFlag ? Path.GetFileName(plik) : NazwaWpisu(katalog, plik);
                    zip.PutNextEntry(new ZipEntry(nazwa) { DateTime = File.GetLastWriteTime(plik) });
                    using (FileStream fs = File.OpenRead(plik))
                        fs.CopyTo(zip);
                    zip.CloseEntry();
                }
            }
            return DZERR.DZERR_NONE;
        }
        catch (Exception)
        {
            try { if (File.Exists(plikZip)) File.Delete(plikZip); } catch { }
            return DZERR.DZERR_WRITE;
        }
    }

    private static string NazwaWpisu(string katalog, string sciezka)
    {
        return sciezka.Substring(katalog.TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace(Path.DirectorySeparatorChar, '/');
    }
}
