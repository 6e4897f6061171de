/*
 * Copies dataset folders into a backup area and checks whether a dataset's folder exists under the
 * configured directory. CreateBackup copies <path>\<name> recursively into <path>\backup\<name>
 * through WalkDirectoryTree. DataSetDirectoryExist maps a package id to a folder under
 * Configuration\Datasets. Folders whose files cannot be listed are recorded in a static log shared
 * by all calls.
 */
namespace BackupDatasetExtension
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using WixInstallBA;

    internal class BackupDir
    {
        /// <summary>
        /// Copies every file in root into dest, overwriting existing ones, then recreates each
        /// subfolder under dest and recurses into it. If root's files cannot be listed, the message
        /// is logged and its subfolders are skipped too, because they are visited only after the
        /// file list was read. Other errors from listing or copying propagate.
        /// </summary>
        private static void WalkDirectoryTree(DirectoryInfo root, DirectoryInfo dest)
            {
            FileInfo[] files = null;
            DirectoryInfo[] subDirs = null;
            // First, process all the files directly under this folder
            try
            {
                files = root.GetFiles("*.*");
            }
            catch (UnauthorizedAccessException e)
            {
                log.Add(e.Message);
            }

            if (files != null)
            {
                foreach (FileInfo fi in files)
                {
                    string newpath = Path.Combine(dest.ToString(), fi.Name);
                    // A file already at the destination, from an earlier backup, is overwritten.
                    fi.CopyTo(newpath, true);
                }

                // Now find all the subdirectories under this directory.
                subDirs = root.GetDirectories();

                foreach (DirectoryInfo dirInfo in subDirs)
                {
                    string newpath = Path.Combine(dest.ToString(), dirInfo.Name);
                    Directory.CreateDirectory(newpath);
                    DirectoryInfo newDest = new DirectoryInfo(newpath);
                    // Resursive call for each subdirectory.
                    WalkDirectoryTree(dirInfo, newDest);
                }
            }
        }

        /// <summary>
        /// Returns true after copying &lt;path&gt;\&lt;name&gt; to
        /// &lt;path&gt;\backup\&lt;name&gt;; Directory.CreateDirectory creates any missing backup
        /// folders. When the dataset folder is absent, it returns false if path names an existing
        /// file, true if path ends in a slash or backslash, and false otherwise. Example: "root\ "
        /// and "Dataset_A" trim to "root\" and "Dataset_A", giving the source "root\Dataset_A" and
        /// the backup "root\backup\Dataset_A".
        /// </summary>
        public static bool CreateBackup(string path, string DatasetName)
            {
            if (path == null)
                {
                    throw new System.ArgumentNullException("path");
                }

            if (DatasetName == null)
                {
                    throw new System.ArgumentNullException("DatasetName");
                }

            // Trimming after the null checks keeps leading and trailing spaces out of every path
            // built below.
            path = path.Trim();
            DatasetName = DatasetName.Trim();
            
            var DatasetDirToBackup = Path.Combine(path, DatasetName);
            if (Directory.Exists(DatasetDirToBackup))
                {
                    var BackupDir = Path.Combine(path, "backup\\");
                    BackupDir = Path.Combine(BackupDir, DatasetName);
                    Directory.CreateDirectory(BackupDir);
                    DirectoryInfo root = new DirectoryInfo(DatasetDirToBackup);
                    DirectoryInfo dest = new DirectoryInfo(BackupDir);
                    WalkDirectoryTree(root, dest);
                    return true;
                }
                else
                    if (File.Exists(path))
                       {
                        return false;
                       }
                    else
                    if (new[] { "\\", "/" }.Any(x => path.EndsWith(x)))
                        {
                            return true;
                        }
                else
                    return false;
        }

        /// <summary>
        /// Turns a package id into a folder name by deleting every "BundleModule" and replacing
        /// every "Dataset" with "Dataset_", so "BundleModuleDatasetAbc" becomes "Dataset_Abc". It
        /// then tests for &lt;ConfigurationDirectory&gt;\Configuration\Datasets\&lt;name&gt;. A
        /// null id throws from Replace.
        /// </summary>
        public static bool DataSetDirectoryExist(string msiPackageName)
            {
            //1.Parse the name of MSI package for the directory name
            //2.Check if the name direcory is present inside "ConfigurationDirectory\Configuration\Datasets\"

            string DatasetNameWithFormat = msiPackageName.Replace("BundleModule", "");
            string DatasetName = DatasetNameWithFormat.Replace("Dataset", "Dataset_");

            // The ConfigurationDirectory variable is expanded before use, and a null result throws
            // ArgumentNullException.
            string configurationDirectory = WixInstallBA.SetupModel.ExpandStringVariables(WixInstallBA.SetupModel.SafeStringVariable("ConfigurationDirectory"));
            if (configurationDirectory == null)
            {
                throw new System.ArgumentNullException("path");
            }
            configurationDirectory = configurationDirectory.Trim();

            string configDir = Path.Combine(configurationDirectory, "Configuration");
            string datasetsDir = Path.Combine(configDir, "Datasets");
            var DatasetDirInConfigTobackup = Path.Combine(datasetsDir, DatasetName);

            if (Directory.Exists(DatasetDirInConfigTobackup))
            {
                return true;
            }
            else
            //Dataset dir not present
                return false;
        }

        /// <summary>
        /// Static, so messages from every backup in the process accumulate in one collection.
        /// </summary>
        private static StringCollection log = new StringCollection();
    }
}
