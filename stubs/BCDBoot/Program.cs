/*
 * Stand-in for Windows' bcdboot.exe: "bcdboot.exe W:\Windows /s S: [/l LOCALE] [/f UEFI|BIOS|ALL]".
 * Fails when the Windows folder holds no loader; otherwise adds a line naming the Windows folder to
 * S:\EFI\Microsoft\Boot\BCD (UEFI), S:\Boot\BCD (BIOS, the default) or both (ALL), creating the
 * folder where it is missing. Paths are files named by their Windows path in the current directory.
 */
using System;
using System.IO;

class Program
{
    static int Main(string[] args)
    {
        string windows = (args.Length > 0) ? args[0] : "";
        string system = Option(args, "/s");
        string firmware = Option(args, "/f")?.ToUpper() ?? "BIOS";
        if (!File.Exists(windows + @"\system32\winload.efi") && !File.Exists(windows + @"\system32\winload.exe"))
        {
            Console.WriteLine("Failure when attempting to copy boot files.");
            return 1;
        }
        if (system == null)
        {
            Console.WriteLine("The parameter is incorrect.");
            return 1;
        }
        if (firmware == "UEFI" || firmware == "ALL")
            AddToStore(system + @"\EFI\Microsoft\Boot", windows);
        if (firmware == "BIOS" || firmware == "ALL")
            AddToStore(system + @"\Boot", windows);
        Console.WriteLine("Boot files successfully created.");
        return 0;
    }

    // 옵션 다음 인자, 없으면 null
    static string Option(string[] args, string name)
    {
        int i = Array.FindIndex(args, a => a.ToLower() == name);
        return (i >= 0 && i + 1 < args.Length) ? args[i + 1] : null;
    }

    // BCD 저장소에 윈도우 폴더를 한 줄 더한다.
    static void AddToStore(string folder, string windows)
    {
        Directory.CreateDirectory(folder);
        File.AppendAllText(folder + @"\BCD", windows + Environment.NewLine);
    }
}
