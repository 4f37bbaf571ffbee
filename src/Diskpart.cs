/*
 * Wraps diskpart. Each call writes its script to diskpart.txt in the current directory, runs
 * diskpart /s on it, returns the standard output, and deletes the file. GetVolumeList trims LIST
 * VOLUME output to the rows below the dashed header, and ParseVolume reads the volume number from
 * a row. AssignLetter and RemoveLetter select a volume and change its letter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

internal class Diskpart
{
    // 볼륨목록을 반환
    internal static List<string> GetVolumeList()
    {
        string result = Execute("LIST VOLUME");
        if (string.IsNullOrEmpty(result))
            return null;

        var list = new List<string>(result.Replace("\r\n", "\n").Split('\n'));
        // Drops everything down to the dashed separator under the column headings; if it never
        // appears, the list empties and null is returned.
        while (list.Count > 0 && list[0] != "  --------  ---  ----------  ----  ---------  -------  ------------  --------")
            list.RemoveAt(0);
        if (list.Count < 1) 
            return null;
        // Removes the separator itself, leaving only the rows beneath it.
        list.RemoveAt(0);
        return list;
    }

    // 볼륨번호 파싱
    internal static int ParseVolume(string line, out int pos)
    {
        pos = 0;
        int p = Util.GetFirstDigitIndex(line);
        int n;
        // Reads three characters from the first digit, the width of the number column; trailing
        // spaces still parse, e.g. "12 " gives 12 and pos points just after that field.
        if (p >= 0 && int.TryParse(line.Substring(p, 3), out n))
        {
            pos = p + 3;
            return n;
        }
        return -1;
    }

    // 특정 볼륨이 드라이브문자를 사용하도록 함(임시)
    internal static string AssignLetter(int volume, string letter)
    {
        return Execute($"SELECT VOLUME {volume}\n" + $"ASSIGN LETTER={letter}");
    }

    // 특정 볼륨이 드라이브문자 사용을 종료함(임시)
    internal static string RemoveLetter(int volume, string letter)
    {
        return Execute($"SELECT VOLUME {volume}\n" + $"REMOVE LETTER={letter}");
    }

    // DISKPART 명령을 실행한다.
    internal static string Execute(string script)
    {
        string path = Path.Combine(Directory.GetCurrentDirectory(), "diskpart.txt");
        try
        {
            File.WriteAllText(path, script);
            using Process p = new Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = "DISKPART";
            p.StartInfo.Arguments = $"/s \"{path}\"";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.Start();
            // ReadToEnd returns only once diskpart closes its output, which also waits for the
            // script to finish.
            return p.StandardOutput.ReadToEnd();
        }
        catch
        {
        }
        finally
        {
            // The script file is removed whether or not diskpart ran, and a failed delete is
            // ignored.
            try { if (File.Exists(path)) File.Delete(path); }
            catch { }
        }
        return "";
    }
}
