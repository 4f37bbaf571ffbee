/*
 * Stand-in for WMI's ManagementObjectSearcher: answers from disks.txt the four queries that WMI.cs
 * makes (disk drives, a disk's partitions, a partition's logical disk, CD-ROM drives). Any other
 * query throws, as WMI does for a query it can't run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        const RegexOptions Options = RegexOptions.IgnoreCase;
        readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// Returns a List filled at once; the library's Get returns a ManagementObjectCollection.
        /// </summary>
        public List<ManagementObject> Get()
        {
            var volumes = Disks.Read();
            var list = new List<ManagementObject>();
            Match m;
            if ((m = Regex.Match(query, @"^SELECT \* FROM Win32_DiskDrive( WHERE Index=(-?\d+))?$", Options)).Success)
            {
                foreach (var disk in volumes.Select(v => v.Disk).Where(d => d != "cd").Distinct())
                {
                    if (!m.Groups[2].Success || m.Groups[2].Value == disk)
                        list.Add(new ManagementObject("Index", int.Parse(disk), "DeviceID", $@"\\.\PHYSICALDRIVE{disk}"));
                }
            }
            else if ((m = Regex.Match(query, @"^ASSOCIATORS OF \{Win32_DiskDrive\.DeviceID='\\\\\.\\PHYSICALDRIVE(\d+)'\} WHERE AssocClass = Win32_DiskDriveToDiskPartition$", Options)).Success)
            {
                var partitions = Partitions(volumes, m.Groups[1].Value);
                for (int k = 0; k < partitions.Count; k++)
                {
                    string type = (partitions[k].Style == "GPT") ? "GPT: Basic Data" : "Installable File System";
                    list.Add(new ManagementObject("DeviceID", $"Disk #{m.Groups[1].Value}, Partition #{k}", "Type", type));
                }
            }
            else if ((m = Regex.Match(query, @"^ASSOCIATORS OF \{Win32_DiskPartition\.DeviceID='Disk #(\d+), Partition #(\d+)'\} WHERE AssocClass = Win32_LogicalDiskToPartition$", Options)).Success)
            {
                var partition = Partitions(volumes, m.Groups[1].Value).ElementAtOrDefault(int.Parse(m.Groups[2].Value));
                if (partition?.Letter != null)
                    list.Add(new ManagementObject("Name", partition.Letter + ":"));
            }
            else if (Regex.IsMatch(query, @"^SELECT \* FROM Win32_CDROMDrive$", Options))
            {
                foreach (var cd in volumes.Where(v => v.Disk == "cd" && v.Letter != null))
                    list.Add(new ManagementObject("Drive", cd.Letter + ":"));
            }
            else
            {
                // An unknown query throws ArgumentException here at Get; WMI reports an invalid
                // query with a ManagementException.
                throw new ArgumentException("Invalid query: " + query);
            }
            return list;
        }

        // 디스크의 파티션(줄 순서)
        static List<Volume> Partitions(List<Volume> volumes, string disk)
        {
            return volumes.Where(v => v.Disk == disk).ToList();
        }
    }
}
