/*
 * Stand-in for Windows' DISKPART: "DISKPART /s FILE" runs the script's LIST VOLUME, SELECT VOLUME N,
 * ASSIGN LETTER=X and REMOVE LETTER=X against disks.txt. A volume's files are named "VolumeN\..."
 * while it has no letter and "X:\..." while it has letter X, so a letter change renames them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || args[0].ToLower() != "/s")
        {
            Console.WriteLine("Usage: DISKPART /s FILE");
            return 1;
        }
        Volume selected = null;
        foreach (var line in File.ReadAllLines(args[1]).Select(l => l.Trim()).Where(l => l != ""))
        {
            Match m;
            // Commands match only in exact uppercase here, while DISKPART accepts them in any
            // case.
            if (line == "LIST VOLUME")
            {
                ListVolume();
            }
            else if ((m = Regex.Match(line, @"^SELECT VOLUME (\d+)$")).Success)
            {
                selected = Disks.Read().FirstOrDefault(v => v.Number == int.Parse(m.Groups[1].Value));
                if (selected == null)
                {
                    Console.WriteLine("The volume you specified is not valid.");
                    return 1;
                }
                Console.WriteLine($"Volume {selected.Number} is the selected volume.");
            }
            else if ((m = Regex.Match(line, @"^(ASSIGN|REMOVE) LETTER=([A-Z])$")).Success && selected != null)
            {
                bool assign = (m.Groups[1].Value == "ASSIGN");
                string letter = m.Groups[2].Value + @":\";
                string volume = $@"Volume{selected.Number}\";
                // The letter is set without checking whether another volume already holds it,
                // which DISKPART refuses.
                Disks.SetLetter(selected.Number, assign ? m.Groups[2].Value : null);
                Rename(assign ? volume : letter, assign ? letter : volume);
                Console.WriteLine("DiskPart successfully " + (assign ? "assigned" : "removed") + " the drive letter or mount point.");
            }
            else
            {
                Console.WriteLine($"The command \"{line}\" is not valid here.");
                return 1;
            }
        }
        return 0;
    }

    static void ListVolume()
    {
        Console.WriteLine("  Volume ###  Ltr  Label       Fs     Type       Info");
        Console.WriteLine("  --------  ---  ----------  ----  ---------  -------  ------------  --------");
        foreach (var v in Disks.Read())
        {
            string type = (v.Disk == "cd") ? "DVD-ROM" : "Partition";
            Console.WriteLine($"  Volume {v.Number,-3}  {v.Letter,-3}  {v.Label,-10}  {v.Fs,-5}  {type,-9}  Healthy");
        }
    }

    // 이름이 from으로 시작하는 파일과 폴더를 to로 시작하도록 바꾼다.
    static void Rename(string from, string to)
    {
        foreach (var path in Directory.GetFileSystemEntries("."))
        {
            string name = Path.GetFileName(path);
            if (!name.StartsWith(from))
                continue;
            string target = to + name.Substring(from.Length);
            if (Directory.Exists(path))
                Directory.Move(path, target);
            else
                File.Move(path, target);
        }
    }
}
