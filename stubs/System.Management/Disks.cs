/*
 * Stand-in machine's disk table, shared by the WMI and DISKPART stand-ins. Reads disks.txt in the
 * current directory on every call: one volume a line, "disk style volume letter fs label", "-" for
 * none, "#" starting a comment line. SetLetter rewrites one volume's letter in place.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class Volume
{
    internal string Disk;   // WMI 디스크 번호, CD-ROM은 "cd"
    internal string Style;  // GPT, MBR
    internal int Number;    // diskpart 볼륨 번호
    internal string Letter; // 문자가 없으면 null
    internal string Fs;
    internal string Label;
}

internal class Disks
{
    const string FileName = "disks.txt";

    // 볼륨 목록을 줄 순서대로 반환
    internal static List<Volume> Read()
    {
        var list = new List<Volume>();
        foreach (var line in File.ReadAllLines(FileName))
        {
            var f = Fields(line);
            if (f == null)
                continue;
            list.Add(new Volume
            {
                Disk = f[0],
                Style = f[1],
                Number = int.Parse(f[2]),
                Letter = Value(f[3]),
                Fs = Value(f[4]),
                Label = Value(f[5]),
            });
        }
        return list;
    }

    // 볼륨의 드라이브 문자를 바꾼다(null이면 제거).
    internal static void SetLetter(int number, string letter)
    {
        var lines = File.ReadAllLines(FileName);
        for (int i = 0; i < lines.Length; i++)
        {
            var f = Fields(lines[i]);
            if (f == null || int.Parse(f[2]) != number)
                continue;
            f[3] = letter ?? "-";
            lines[i] = string.Join(" ", f);
        }
        File.WriteAllLines(FileName, lines);
    }

    // 주석이나 빈 줄이면 null
    static string[] Fields(string line)
    {
        if (line.TrimStart().StartsWith("#"))
            return null;
        var f = line.Split(' ', 6, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return (f.Length == 6) ? f : null;
    }

    static string Value(string field)
    {
        return (field == "-") ? null : field;
    }
}
