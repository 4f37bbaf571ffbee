/*
 * Reads disk layout and drive letters through WMI. Disks are found in Win32_DiskDrive by index and
 * followed through Win32_DiskDriveToDiskPartition to their partitions. For letters, the path
 * continues through Win32_LogicalDiskToPartition to logical disks. GetFreeDriveLetters combines
 * those letters with CD-ROM drives to pick an unused one. Every query swallows exceptions and
 * returns false or what it gathered, so callers can't tell a failure from a disk with nothing on
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;

internal class WMI
{
    // GPT 디스크 여부
    internal static bool IsGPT(int driveIndex)
    {
        try
        {
            var mos1 = new ManagementObjectSearcher(
                $"SELECT * FROM Win32_DiskDrive WHERE Index={driveIndex}"
                );
            foreach (ManagementObject mo1 in mos1.Get())
            {
                string deviceID = mo1.Properties["DeviceID"].Value.ToString();
                var mos2 = new ManagementObjectSearcher(
                    $"ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{deviceID}'}}" +
                    " WHERE AssocClass = Win32_DiskDriveToDiskPartition"
                    );
                foreach (ManagementObject mo2 in mos2.Get())
                {
                    // The partition Type string contains "GPT" on GPT disks, so the first such
                    // partition marks the disk GPT; a disk with no partitions reads as false.
                    if (mo2.Properties["Type"].Value.ToString().Contains("GPT"))
                        return true;
                }
            }
        }
        catch
        {
        }
        return false;
    }

    // 사용중인 드라이브의 문자를 반환한다.
    internal static List<string> GetDrive(int diskIndex = -1)
    {
        var list = new List<string>();
        try
        {
            string strQuery = "SELECT * FROM Win32_DiskDrive";
            // A negative index, the default, drops the filter and collects letters from every
            // disk.
            if (diskIndex >= 0)
                strQuery += $" WHERE Index={diskIndex}";

            var mos = new ManagementObjectSearcher(strQuery);
            foreach (ManagementObject mo in mos.Get())
            {
                // [ PARTITION ]
                string deviceID = mo.Properties["DeviceID"].Value.ToString();
                strQuery = $"ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{deviceID}'}}";
                strQuery += " WHERE AssocClass = Win32_DiskDriveToDiskPartition";
                var searcher = new ManagementObjectSearcher(strQuery);
                foreach (ManagementObject item in searcher.Get())
                {
                    // [ LOGICAL DRIVE ]
                    strQuery = $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{item["DeviceID"]}'}}";
                    strQuery += " WHERE AssocClass = Win32_LogicalDiskToPartition";
                    var searcher2 = new ManagementObjectSearcher(strQuery);
                    foreach (ManagementObject item2 in searcher2.Get())
                    {
                        // Name is the letter with a colon, e.g. "C:", the form the other methods
                        // build paths from and compare against.
                        list.Add(item2["Name"].ToString());
                    }
                }
            }
        }
        catch
        {
        }
        // If a query throws midway, the letters gathered before it are still returned.
        return list;
    }

    // 사용중인 CDROM 드라이브의 문자를 반환한다.
    internal static List<string> GetAllCDROMDrive()
    {
        var list = new List<string>();
        try
        {
            string strQuery = "SELECT * FROM Win32_CDROMDrive";
            var mos = new ManagementObjectSearcher(strQuery);
            foreach (ManagementObject mo in mos.Get())
            {
                // Drive is the CD-ROM's letter such as "E:", added so GetFreeDriveLetters won't
                // hand it out; a drive without a letter is skipped.
                if (mo["Drive"] != null)
                    list.Add(mo["Drive"].ToString());
            }
        }
        catch
        {
        }
        return list;
    }

    // 비어있는 드라이브 문자를 반환한다.
    internal static string GetFreeDriveLetters()
    {
        var list = GetDrive();
        list.AddRange(GetAllCDROMDrive());
        // Scanning starts at C. A letter must be missing from both WMI lists and must also not
        // exist as a path, which covers letters WMI didn't list. The bare letter is returned, e.g.
        // "D", and callers add the colon.
        for (char c = 'C'; c <= 'Z'; c++)
        {
            string path = c.ToString() + ":";
            if (!list.Contains(path) && !Directory.Exists(path))
                return c.ToString();
        }
        return "";
    }
}
