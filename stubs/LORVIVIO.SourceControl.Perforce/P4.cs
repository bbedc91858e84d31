// Stand-in for the maker's LORVIVIO.SourceControl.Perforce library and Perforce's P4API (neither
// in this repository). The Perforce server is not rebuilt: this is a workspace on the local disk
// where nothing newer is ever submitted, so every file on disk is at its head revision.
using System.Collections.Generic;
using System.IO;
using P4API;

namespace LORVIVIO.SourceControl.Perforce
{
    public class P4
    {
        public bool IsValidConnection(bool checkLogin, bool checkClient)
        {
            return true;
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public bool Exists(string filename)
        {
            return File.Exists(filename);
        }

        /// <summary>
        /// "fstat" reports haveRev and headRev of each file on disk; "edit" makes a file writable;
        /// "delete" removes it; "sync" and "add" change nothing on disk. Options (-t type) are skipped.
        /// </summary>
        public P4RecordSet Run(string command, params string[] args)
        {
            P4RecordSet records = new P4RecordSet();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-"))
                {
                    i++;
                    continue;
                }
                string filename = args[i];
                switch (command)
                {
                    case "fstat":
                        if (File.Exists(filename))
                            records.Add(new P4Record { { "depotFile", filename }, { "haveRev", "1" }, { "headRev", "1" } });
                        continue;
                    case "edit":
                        File.SetAttributes(filename, File.GetAttributes(filename) & ~FileAttributes.ReadOnly);
                        break;
                    case "delete":
                        File.Delete(filename);
                        break;
                }
                records.Add(new P4Record { { "depotFile", filename }, { "action", command } });
            }
            return records;
        }
    }
}

namespace P4API
{
    /// <summary>
    /// The records a command gives, read by index.
    /// </summary>
    public class P4RecordSet : List<P4Record>
    {
    }

    /// <summary>
    /// One record's fields, read by name.
    /// </summary>
    public class P4Record : Dictionary<string, string>
    {
    }
}
