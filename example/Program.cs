/*
 * Example: run with a disk index. Prints the disk's partition style, whether it holds a bootable
 * Windows drive, and, only when it does, whether its boot files were rebuilt.
 */
using System;

class Program
{
    static void Main(string[] args)
    {
        int disk = int.Parse(args[0]);
        bool isGPT = BootManager.IsGPT(disk);
        Console.WriteLine(isGPT ? "GPT" : "MBR");

        bool bootable = BootManager.HasBootableDrives(isGPT, disk);
        Console.WriteLine(bootable ? "bootable" : "not bootable");

        if (bootable)
            Console.WriteLine(BootManager.SetupBoot(isGPT, disk) ? "rebuilt" : "not rebuilt");
    }
}
