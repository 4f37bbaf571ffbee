using System.IO;
using Xunit;

public class BootManagerTests
{
    /// <summary>
    /// Disk 0 holds C: as volume 1 and an unlettered FAT32 volume 2, whose files are named
    /// "Volume2\..." until it is given a letter.
    /// </summary>
    const string GptDisk = "0 GPT 1 C NTFS Windows; 0 GPT 2 - FAT32 -";
    const string Efi = @"C:\Windows\system32\winload.efi";
    /// <summary>
    /// The store's path under the VolumeN prefix is where it sits once a borrowed letter has been
    /// removed again.
    /// </summary>
    const string EfiStore = @"Volume2\EFI\Microsoft\Boot\BCD";

    [Fact]
    public void PartitionStyle()
    {
        using (new Machine("0 GPT 1 C NTFS -; 1 MBR 2 D NTFS -"))
        {
            Assert.True(BootManager.IsGPT(0));
            Assert.False(BootManager.IsGPT(1));
            // Disk 5 has no line in disks.txt, so it counts as not GPT.
            Assert.False(BootManager.IsGPT(5));
        }
    }

    [Fact]
    public void BootableDrivesNeedTheLayoutsLoaderOnTheDisk()
    {
        using (new Machine("0 GPT 1 C NTFS -; 1 MBR 2 D NTFS -; 2 GPT 3 E NTFS -; 3 MBR 4 F NTFS -",
            Efi, @"D:\Windows\system32\winload.exe", @"E:\Windows\system32\winload.exe", @"F:\Windows\"))
        {
            Assert.True(BootManager.HasBootableDrives(true, 0));
            Assert.True(BootManager.HasBootableDrives(false, 1));
            // Disk 2 is GPT but E: holds only winload.exe, and disk 3's F: holds a Windows folder
            // without any loader.
            Assert.False(BootManager.HasBootableDrives(true, 2));
            Assert.False(BootManager.HasBootableDrives(false, 3));
        }
    }

    [Fact]
    public void FreeLetterSkipsLettersOfEveryDiskAndCdrom()
    {
        using (new Machine("0 GPT 1 C NTFS -; 1 MBR 2 D NTFS -; cd - 3 E - -"))
            Assert.Equal("F", WMI.GetFreeDriveLetters());
    }

    [Fact]
    public void GptRepair()
    {
        using (new Machine(GptDisk, Efi, @"Volume2\EFI\Microsoft\Boot\", EfiStore))
        {
            Assert.True(BootManager.SetupBoot(BootManager.IsGPT(0), 0));
            // The old store is kept as a .bak copy before the new one is written with the single
            // Windows folder.
            Assert.Equal("old", File.ReadAllText(EfiStore + ".bak"));
            Assert.Equal(@"C:\Windows", File.ReadAllText(EfiStore).Trim());
            // Volume 2's letter field is back to "-", so the borrowed letter was removed.
            Assert.Contains("0 GPT 2 - FAT32 -", File.ReadAllText("disks.txt"));
            // No entry is named with a letter other than C:, so volume 2's files were renamed back
            // to the Volume2 prefix.
            Assert.All(Machine.Entries(), e => Assert.Matches(@"^(C:\\|Volume2\\|disks\.txt$)", e));
        }
    }

    [Fact]
    public void GptRepairLendsALetterToALabelledEfiVolume()
    {
        // The EFI volume here carries the label SYSTEM, and the repair must still succeed.
        using (new Machine("0 GPT 1 C NTFS -; 0 GPT 2 - FAT32 SYSTEM", Efi, @"Volume2\EFI\Microsoft\Boot\"))
        {
            Assert.True(BootManager.SetupBoot(true, 0));
            Assert.Equal(@"C:\Windows", File.ReadAllText(EfiStore).Trim());
        }
    }

    [Fact]
    public void GptRepairNamesEveryWindowsDrive()
    {
        using (new Machine(GptDisk + "; 0 GPT 3 D NTFS -", Efi, @"D:\Windows\system32\winload.efi", @"Volume2\EFI\Microsoft\Boot\"))
        {
            Assert.True(BootManager.SetupBoot(true, 0));
            // Both Windows folders are written, one line each, C: before D:.
            Assert.Equal(new[] { @"C:\Windows", @"D:\Windows" }, File.ReadAllLines(EfiStore));
        }
    }

    [Fact]
    public void GptRepairUsesTheVolumesOwnLetterAndKeepsIt()
    {
        using (new Machine("0 GPT 1 C NTFS -; 0 GPT 2 S FAT32 -", Efi, @"S:\EFI\Microsoft\Boot\"))
        {
            Assert.True(BootManager.SetupBoot(true, 0));
            Assert.Equal(@"C:\Windows", File.ReadAllText(@"S:\EFI\Microsoft\Boot\BCD").Trim());
            // A volume that already had S keeps that letter after the repair.
            Assert.Contains("0 GPT 2 S FAT32 -", File.ReadAllText("disks.txt"));
        }
    }

    [Fact]
    public void GptRepairWithoutBootFolderTakesTheLetterBack()
    {
        // The EFI folder lacks Microsoft\Boot, so the repair fails.
        using (new Machine(GptDisk, Efi, @"Volume2\EFI\"))
        {
            var before = Machine.Entries();
            Assert.False(BootManager.SetupBoot(true, 0));
            Assert.Contains("0 GPT 2 - FAT32 -", File.ReadAllText("disks.txt"));
            // Every name is unchanged, so any letter lent to volume 2 was removed and its files
            // renamed back.
            Assert.Equal(before, Machine.Entries());
        }
    }

    [Fact]
    public void GptRepairWithoutDashedLineInVolumeListRepairsNothing()
    {
        using (new Machine(GptDisk, Efi, @"Volume2\EFI\Microsoft\Boot\"))
        {
            // 현재 디렉터리의 DISKPART가 PATH의 대역보다 먼저 실행된다.
            File.WriteAllText("DISKPART", "#!/bin/sh\necho '  Volume ###  Ltr  Label'\n");
            File.SetUnixFileMode("DISKPART", UnixFileMode.UserRead | UnixFileMode.UserExecute);
            // The listing has no dashed line, so the repair fails and no store is written.
            Assert.False(BootManager.SetupBoot(true, 0));
            Assert.False(File.Exists(EfiStore));
        }
    }

    [Fact]
    public void MbrRepair()
    {
        // The MBR volume D: holds the loader, a Boot folder and an old BCD file.
        using (new Machine("1 MBR 3 D NTFS -", @"D:\Windows\system32\winload.exe", @"D:\Boot\", @"D:\Boot\BCD"))
        {
            Assert.True(BootManager.SetupBoot(BootManager.IsGPT(1), 1));
            Assert.Equal("old", File.ReadAllText(@"D:\Boot\BCD.bak"));
            Assert.Equal(@"D:\Windows", File.ReadAllText(@"D:\Boot\BCD").Trim());
        }
    }

    [Fact]
    public void MbrRepairWithoutBootFolderWritesNothing()
    {
        using (new Machine("1 MBR 3 D NTFS -", @"D:\Windows\system32\winload.exe"))
        {
            var before = Machine.Entries();
            // Without a D:\Boot folder the repair fails and no file or folder is added.
            Assert.False(BootManager.SetupBoot(false, 1));
            Assert.Equal(before, Machine.Entries());
        }
    }

    [Fact]
    public void MbrRepairPrefersTheDriveWithABcdFile()
    {
        using (new Machine("1 MBR 3 D NTFS -; 1 MBR 4 E NTFS -", @"D:\Windows\system32\winload.exe", @"D:\Boot\", @"E:\Boot\", @"E:\Boot\BCD"))
        {
            Assert.True(BootManager.SetupBoot(false, 1));
            // Both drives have a Boot folder, but only E: holds a BCD file, so the store on E: is
            // rewritten to name D:\Windows and none is created on D:.
            Assert.Equal(@"D:\Windows", File.ReadAllText(@"E:\Boot\BCD").Trim());
            Assert.False(File.Exists(@"D:\Boot\BCD"));
        }
    }
}
