/*
 * Decides between GPT and MBR repair for one disk and rewrites its boot files. Both paths start
 * from the drive letters WMI reports for the disk and keep the drives that hold a Windows loader.
 * They then pick the drive that holds, or can hold, the BCD store, move the old store aside, and
 * run bcdboot once per Windows drive. The GPT path first walks diskpart's volume list for a FAT32
 * volume and lends it a free letter when it has none. On every exit after that assignment it takes
 * the letter back. Success means a BCD file exists afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;

public class BootManager
{
    // true(GPT), false(MBR)
    public static bool IsGPT(int driveIndex)
    {
        return WMI.IsGPT(driveIndex);
    }

    /// <summary>
    /// True when at least one drive letter on the disk holds the Windows loader that matches the
    /// layout: winload.efi for GPT, winload.exe for MBR.
    /// </summary>
    public static bool HasBootableDrives(bool isGPT, int diskIndex)
    {
        var diskDrives = WMI.GetDrive(diskIndex);
        var bootableDrives = Util.GetBootableDrives(isGPT, diskDrives);
        return (bootableDrives.Count > 0);
    }

    // bcdboot 명령을 실행하여 부팅파일을 설정한다.
    public static bool SetupBoot(bool isGPT, int diskIndex)
    {
        if (!isGPT) // MBR
            return BCDBootMBR(diskIndex);

        // GPT
        return BCDBootGPT(diskIndex);
    }

    internal static bool BCDBootGPT(int diskIndex)
    {
        var diskDrives = WMI.GetDrive(diskIndex);
        var bootableDrives = Util.GetBootableDrives(true, diskDrives);
        // 부팅가능한 윈도우 드라이브를 찾는다.
        if (bootableDrives.Count > 0)
        {
            // EFI 부팅파티션(FAT32) 찾기
            //  PS>Get-Partition -DriveLetter C | Select GptType
            //  Basic Data Partition	{EBD0A0A2-B9E5-4433-87C0-68B6B72699C7}
            //  System                	{C12A7328-F81F-11D2-BA4B-00A0C93EC93B}
            var result = Diskpart.GetVolumeList();
            // A failed or unreadable diskpart run gives null, and an empty list gives nothing to
            // search; either way the repair stops here.
            if (result == null || result.Count == 0)
                return false;

            int n = result.Count;
            for (int i = 0; i < n; i++)
            {
                var line = result[i];
                // FAT32 형식의 볼륨을 찾아옴
                if (!line.Contains("FAT3")) 
                    continue;

                // 볼륨번호(rVolume)를 찾아옴
                int pos;
                // pos lands just past the three-character number field, so the next word is the
                // letter column when one is assigned.
                int volume = Diskpart.ParseVolume(line, out pos);
                if (volume < 0)
                    continue;

                // 볼륨의 드라이브 문자를 찾아옴
                string letter = Util.GetFirstWord(line.Substring(pos));
                // 볼륨에 드라이브 문자가 할당 안됨
                bool assigned = false;
                // 부팅정보를 수정할 드라이브 문자
                string bootLetter = "";
                // With a blank letter column the first word falls on a later column, e.g. a row
                // with no letter yields its label or "FAT32", so any word that isn't a single
                // letter means the volume needs a temporary letter.
                if (letter.Length != 1)
                {
                    // 임시로 드라이브 문자 할당
                    assigned = true;
                    // First free letter from C to Z; an empty result ends the repair before any
                    // letter has been assigned.
                    bootLetter = WMI.GetFreeDriveLetters();
                    if (string.IsNullOrEmpty(bootLetter)) 
                        return false;
                }
                else
                {
                    bootLetter = letter;
                }
                // 볼륨이 드라이브 문자가 할당 안된 경우, 임시로 부팅드라이브 문자를 부여(bootable)
                if (assigned)
                {
                    Diskpart.AssignLetter(volume, bootLetter);
                    // The drive list is re-read so the newly lettered volume is among the drives
                    // GetSystemDrive searches.
                    diskDrives = WMI.GetDrive(diskIndex);
                }

                // bcd수정에 필요한 정보를 찾아옴
                string bcd = "";
                string targetDrive = Util.GetSystemDrive(true, diskDrives, ref bcd);
                // The BCD location is only accepted on this FAT32 volume; GetSystemDrive returns
                // names like "S:", so bootLetter "S" is compared as "S:".
                if (targetDrive != bootLetter + ":") 
                    targetDrive = "";

                // 타겟 드라이브와 부팅 드라이브가 일치하지 않으면...
                if (string.IsNullOrEmpty(targetDrive))
                {
                    // 부팅에는 런타임에 할당된 드라이브문자를 사용
                    if (assigned)
                        Diskpart.RemoveLetter(volume, bootLetter);
                    // Any letter lent to this volume has been removed before moving on to the next
                    // FAT32 row, so no temporary letter is left behind.
                    continue;
                }

                // bcd수정전에 기존 파일을 백업함
                Util.BackupFile(bcd);

                // bcdboot runs for every Windows drive against the same system drive; its output
                // is discarded and only the BCD file decides success.
                foreach (var windows in bootableDrives)
                    BCDBoot.Execute(true, targetDrive, windows);

                // 드라이브 문자를 제거함
                bool bcdExists = File.Exists(bcd);
                // bcdExists was taken while the letter still existed, because bcd is a path under
                // that letter.
                if (assigned)
                    Diskpart.RemoveLetter(volume, bootLetter);
                return bcdExists;
            }
        }
        // Reached when the disk has no Windows drive or no FAT32 volume holds the boot folder.
        return false;
    }

    internal static bool BCDBootMBR(int diskIndex)
    {
        var diskDrives = WMI.GetDrive(diskIndex);
        var bootableDrives = Util.GetBootableDrives(false, diskDrives);
        // 부팅가능한 윈도우 드라이브를 찾는다.
        if (bootableDrives.Count > 0)
        {
            // bcd수정에 필요한 정보를 찾아옴
            string bcd = "";
            // For MBR the system drive is any already lettered drive on the disk with \Boot\BCD,
            // or failing that a \Boot folder, so no temporary letter is needed.
            string targetDrive = Util.GetSystemDrive(false, diskDrives, ref bcd);

            // 타겟 드라이브와 부팅 드라이브가 일치하지 않으면...
            if (!string.IsNullOrEmpty(targetDrive))
            {
                // bcd수정전에 기존 파일을 백업함
                Util.BackupFile(bcd);

                foreach (var windows in bootableDrives)
                    BCDBoot.Execute(false, targetDrive, windows);

                // As on the GPT path, success is judged only by BCD existing after the runs, not
                // by bcdboot's output.
                return File.Exists(bcd);
            }
        }
        return false;
    }

}
