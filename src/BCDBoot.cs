/*
 * Runs bcdboot to copy boot files from a Windows folder to a system drive, returning its output,
 * or an empty string if the process can't be started.
 */
using System.Diagnostics;

internal class BCDBoot
{
    // bcdboot 명령을 실행한다.
    internal static string Execute(bool isGPT, string system, string window)
    {
        try
        {
            using Process p = new Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = "bcdboot.exe";
            // e.g. window "D:" and system "S:" give "D:\Windows /s S: /l ko-kr"; GPT adds "/f
            // ALL".
            p.StartInfo.Arguments = $"{window}\\Windows /s {system} /l ko-kr";
            if (isGPT)
                p.StartInfo.Arguments += " /f ALL";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.Start();
            p.WaitForExit();
            return p.StandardOutput.ReadToEnd();
        }
        catch
        {
        }
        return "";
    }
}
