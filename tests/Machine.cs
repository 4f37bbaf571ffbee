/*
 * A stand-in machine folder in a temporary directory, made the current directory while the test
 * runs. disks.txt is given with its lines separated by "; ". Paths ending in "\" become folders,
 * the others files holding "old".
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// 현재 디렉터리는 프로세스 전체에 하나뿐이다.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

class Machine : IDisposable
{
    readonly string previous = Directory.GetCurrentDirectory();
    readonly string folder = Directory.CreateTempSubdirectory().FullName;

    public Machine(string disks, params string[] paths)
    {
        Directory.SetCurrentDirectory(folder);
        File.WriteAllText("disks.txt", disks.Replace("; ", "\n"));
        foreach (var path in paths)
        {
            if (path.EndsWith(@"\"))
                Directory.CreateDirectory(path.TrimEnd('\\'));
            else
                File.WriteAllText(path, "old");
        }
    }

    // 폴더에 있는 파일과 폴더의 이름
    public static string[] Entries()
    {
        return Directory.GetFileSystemEntries(".").Select(Path.GetFileName).OrderBy(n => n).ToArray();
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(previous);
        Directory.Delete(folder, true);
    }
}
