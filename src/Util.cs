/*
 * Text and file-system helpers. GetFirstDigitIndex and GetFirstWord cut fields out of diskpart
 * rows. GetBootableDrives and GetSystemDrive probe drive roots for Windows loaders and the BCD
 * store, and BackupFile moves the store aside before bcdboot rewrites it.
 */
using System.Collections.Generic;
using System.IO;

internal class Util
{
    // 문자열에서 첫 번째로 나타나는 숫자위치를 찾아옴
    internal static int GetFirstDigitIndex(string str)
    {
        int n = str.Length;
        for (int i = 0; i < n; i++)
        {
            int number;
            // Each single character is parsed on its own, so only 0-9 match; a space or sign alone
            // fails to parse.
            if (int.TryParse(str.Substring(i, 1), out number))
                return i;
        }
        return -1;
    }

    // 문자열에서 첫 번째 단어를 찾아옴
    internal static string GetFirstWord(string str)
    {
        int n = str.Length;
        // 첫 번째 공백이 아닌 글자
        int pos = -1;
        for (int i = 0; i < n; i++)
        {
            if (str.Substring(i, 1) != " ")
            {
                pos = i;
                break;
            }
        }
        // 문자열 전체가 공백
        if (pos < 0) 
            return "";
        // 단어의 마지막 위치 찾기
        for (int i = pos + 1; i < n; i++)
        {
            // Returns the run of non-space characters up to the next space, e.g. "  S   NTFS"
            // gives "S".
            if (str.Substring(i, 1) == " ")
                return str.Substring(pos, i - pos);
        }
        return "";
    }

    // 부팅가능 드라이브의 경로를 반환한다.
    internal static List<string> GetBootableDrives(bool isGPT, List<string> drives)
    {
        var list = new List<string>();
        // drives are letters such as "C:", so the check becomes e.g.
        // C:\Windows\system32\winload.efi.
        foreach (var drive in drives)
        {
            if (isGPT)
            {
                // "drive:\windows\system32\winload.efi"
                if (File.Exists(drive + "\\Windows\\system32\\winload.efi"))
                    list.Add(drive);
            }
            else
            {
                // "drive:\windows\system32\winload.exe"
                if (File.Exists(drive + "\\Windows\\system32\\winload.exe"))
                    list.Add(drive);
            }
        }
        return list;
    }

    // 부팅 파일(BCD)이 있는 드라이브를 찾아 반환한다.
    internal static string GetSystemDrive(bool isGPT, List<string> drives, ref string bcd)
    {
        // Two passes, so that a drive with an existing BCD file wins over any drive that only has
        // the boot folder; bcd is set only when a drive is returned.
        string path = "";
        // 1. 먼저 "\boot\bcd" 파일이 있는 경우를 검색한다.
        foreach (var drive in drives)
        {
            if (isGPT)
            {
                path = $@"{drive}\EFI\Microsoft\Boot\BCD";
                if (File.Exists(path))
                {
                    bcd = path;
                    return drive;
                }
            }
            else
            {
                path = $@"{drive}\Boot\BCD";
                if (File.Exists(path))
                {
                    bcd = path;
                    return drive;
                }
            }
        }
        // 2. 그 다음으로 "\boot" 디렉토리가 있는 경우를 검색한다.
        foreach (var drive in drives)
        {
            // Here the folder alone is enough, and bcd names the file bcdboot is expected to
            // create there, which may not exist yet.
            if (isGPT)
            {
                path = $@"{drive}\EFI\Microsoft\Boot";
                if (Directory.Exists(path))
                {
                    bcd = path + @"\BCD";
                    return drive;
                }
            }
            else
            {
                path = drive + @"\Boot";
                if (Directory.Exists(path))
                {
                    bcd = path + @"\BCD";
                    return drive;
                }
            }
        }
        // Empty when no drive has the boot folder; bcd then keeps its incoming value.
        return "";
    }

    // bcd파일을 백업한다.
    internal static void BackupFile(string path)
    {
        try
        {
            // Nothing is backed up for an empty path or a missing file, e.g. when only the boot
            // folder was found.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;

            string bak = path + ".bak";
            if (File.Exists(bak))
                File.Delete(bak);
            // Moving rather than copying takes the old BCD out of the way before bcdboot runs; any
            // older .bak is replaced, and any failure is swallowed.
            File.Move(path, bak);
        }
        catch
        {
        }
    }
}
