/*
 * Builds the paths for an installed dataset from an MSI package name, then backs that dataset up,
 * removes it or tests whether it exists. The package name becomes a dataset name, which locates
 * its folder under the bundle's configuration directory. CommonBackupRoutine picks a free backup
 * folder beside that directory and calls CreateBackup once for the dataset and once for each
 * related workset template. CreateBackup and WalkDirectoryTree copy or move the files and add any
 * file error to the static log. CreateBackup then compares the log count before and after its work
 * to decide whether it succeeded.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Security;
using System.Collections.Specialized;

using WixInstallBA;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Linq;

namespace OBDInstallerExtension
{
    class BackupDir
    {
        /// <summary>
        /// Error list shared by WalkDirectoryTree and CreateBackup. Entries build up across calls,
        /// so callers compare counts instead of testing whether the list is empty.
        /// </summary>
        static StringCollection log = new StringCollection();
        
        public static string GetDatasetName(string msiPackageName)
        {
            // Example: "DatasetUSBundleModule" loses "BundleModule" to give "DatasetUS", which
            // then becomes "Dataset_US". Replace acts on every occurrence, not just the first one.
            string DatasetNameWithFormat = msiPackageName.Replace("BundleModule", "");
            string DatasetName = DatasetNameWithFormat.Replace("Dataset", "Dataset_");

            return DatasetName;
        }

        public static string GetConfigurationFolder()
        {
            // Reads the ConfigurationDirectory bundle variable and expands the variable references
            // in it. A null result throws; otherwise the trimmed value gets "Configuration"
            // appended, so C:\Cfg becomes C:\Cfg\Configuration.
            string configFolder = WixInstallBA.WixInstallBA.SetupModel.ExpandStringVariables(WixInstallBA.WixInstallBA.SetupModel.SafeStringVariable("ConfigurationDirectory"));
            if (configFolder == null)
            {
                throw new ArgumentNullException("path");
            }
            configFolder = configFolder.Trim();
            string configPath = Path.Combine(configFolder, "Configuration");
            return configPath; 
        }

        public static string GetDatasetBaseFolder()
        {
            string config = GetConfigurationFolder();
            string datasetPath = Path.Combine(config, "Datasets");
            return datasetPath;
        }

        /// <summary>
        /// Resolves to &lt;ConfigurationDirectory&gt;\Configuration\Datasets\Dataset_XX. The
        /// dataset pass of CreateBackup, when called from CommonBackupRoutine, builds this same
        /// path.
        /// </summary>
        public static string GetDatasetFolder(string msiPackageName)
        {
            string DatasetName = GetDatasetName(msiPackageName);
           
            string DatasetBaseFolder = GetDatasetBaseFolder();
            string path = Path.Combine(DatasetBaseFolder, DatasetName);
            return path;
        }
        public static bool DataSetDirectoryExist(string msiPackageName)
        {
            string path = GetDatasetFolder(msiPackageName);
            if (Directory.Exists(path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies or moves every file under root into dest, recursing into subfolders. File errors
        /// are logged, and CreateBackup then reports the backup as failed.
        /// </summary>
        private static void WalkDirectoryTree(System.IO.DirectoryInfo root,
                                             System.IO.DirectoryInfo dest,
                                             bool moveIt)
        {
            // files stays null when listing fails. In that case both the files and every subfolder
            // of this root are skipped, and only the message is logged.
            System.IO.FileInfo[] files = null;
            try
            {
                files = root.GetFiles("*.*");
            }
            catch (System.Security.SecurityException e)
            {
                log.Add(e.Message);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                log.Add(e.Message);
            }
            if (files != null)
            {
                foreach (System.IO.FileInfo fi in files)
                {
                    // Files keep their names and go directly into dest, so the layout under dest
                    // mirrors the layout under root.
                    string destinationFile = Path.Combine(dest.ToString(), fi.Name);
                    try
                    {
                        if (moveIt)
                        {
                            // MoveTo and CopyTo both fail when the destination file exists. That
                            // error is logged, the file stays in place and the backup fails.
                            fi.MoveTo(destinationFile);
                        }
                        else
                        {
                            fi.CopyTo(destinationFile);
                        }
                    }
                    catch (System.IO.DirectoryNotFoundException e)
                    {
                        log.Add(e.Message);
                    }
                    catch (System.IO.PathTooLongException e)
                    {
                        log.Add(e.Message);
                    }
                    catch (System.UnauthorizedAccessException e)
                    {
                        log.Add(e.Message);
                    }
                    catch (System.Security.SecurityException e)
                    {
                        log.Add(e.Message);
                    }
                    catch (System.IO.IOException e)
                    {
                        log.Add(e.Message);
                    }
                }
                // GetDirectories is outside any try, so its exceptions reach the caller instead of
                // being logged.
                System.IO.DirectoryInfo[] subDirs = root.GetDirectories();
                foreach (System.IO.DirectoryInfo dirInfo in subDirs)
                {
                    string destSubDir = Path.Combine(dest.ToString(), dirInfo.Name);
                    // Each destination subfolder is created before recursing so that MoveTo and
                    // CopyTo have a target; CreateDirectory does nothing if the folder already
                    // exists. Moving files leaves the emptied source folders in place.
                    Directory.CreateDirectory(destSubDir);
                    var newDest = new System.IO.DirectoryInfo(destSubDir);
                    WalkDirectoryTree(dirInfo, newDest, moveIt);
                }
            }
        }
        /// <summary>
        /// Picks a backup folder under path, named from the dataset name after its first seven
        /// characters. Example: for "Dataset_US" it tries backup_US, then backup_US1, backup_US2
        /// and so on, and returns the first one that does not exist yet. DatasetName must be at
        /// least seven characters long or Substring throws.
        /// </summary>
        public static string defineBackupPath(string path, string DatasetName)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            path = path.Trim();
            string BackupDirName = "backup" + DatasetName.Substring(7);
            string destBackup = null;
            string backupbase = BackupDirName;
            for (int i = 1; i < 100; i++) // the while limit the search
            {
                destBackup = Path.Combine(path, BackupDirName);

                if (!Directory.Exists(destBackup))
                {
                    break;
                }
                else
                {
                    // Numbers are appended to the unnumbered base name, so the sequence is
                    // backup_US1, backup_US2, not backup_US12.
                    BackupDirName = backupbase + i.ToString();
                }
            }
            return destBackup;
        }
        /// <summary>
        /// Backs up path\subDir\DatasetName into rootBackupDir\subDir\DatasetName. It returns false
        /// when the config folder or the dataset folder is missing, or when a file error was logged;
        /// a missing workset folder has nothing to back up. The worksets pass also copies or
        /// moves sibling files named "DatasetName.*" into rootBackupDir\subDir.
        /// </summary>
        public static bool CreateBackup(string path, string rootBackupDir, string subDir,
                                string DatasetName, bool isWorkSet, bool moveIt)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            path = path.Trim();
            // Saving the current count lets this call detect only the entries it adds itself,
            // because earlier calls may have left messages in the shared log.
            int logged = log.Count;

            DirectoryInfo dir = null;
            try
            {
                dir = new DirectoryInfo(path);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                log.Add(e.Message);
                return false;
            }
            if (!dir.Exists)
            {
                return false;
            }
            if (Directory.Exists(path))
            {
                string configFolder = Path.Combine(path, subDir);
                string pathToMove = Path.Combine(configFolder, DatasetName);
                // CommonBackupRoutine depends on this result: a false from the dataset pass skips
                // every workset pass.
                if (!Directory.Exists(pathToMove))
                    return isWorkSet;

                string backupFolder = Path.Combine(rootBackupDir, subDir);
                string backupPath = Path.Combine(backupFolder, DatasetName);
                // CreateDirectory also creates rootBackupDir and subDir when they are missing, so
                // the folder chosen by defineBackupPath does not have to exist beforehand.
                Directory.CreateDirectory(backupPath);

                DirectoryInfo dirToMove = null;
                DirectoryInfo backupInfo = null;
                try
                {
                    dirToMove = new DirectoryInfo(pathToMove);
                    backupInfo = new DirectoryInfo(backupPath);
                }
                catch (System.IO.DirectoryNotFoundException e)
                {
                    log.Add(e.Message);
                    return false;
                }

                WalkDirectoryTree(dirToMove, backupInfo, moveIt);

                //Manage the Worksets backup
                if (isWorkSet)
                {
                    DirectoryInfo dirToMoveWS = null;
                    FileInfo[] filesWS = null;
                    try
                    {

                        dirToMoveWS = new DirectoryInfo(configFolder);
                        // Matches only files that sit directly in the worksets folder and whose
                        // names start with DatasetName followed by a dot, such as
                        // BuildingTemplate_US.<ext>. These files are placed beside the backed-up
                        // template folder, not inside it.
                        filesWS = dirToMoveWS.GetFiles(DatasetName + ".*");
                    }
                    catch (System.UnauthorizedAccessException e)
                    {
                        // An access error is logged but does not return here, so the log check
                        // below still reports the failure.
                        log.Add(e.Message);
                    }
                    catch (System.IO.DirectoryNotFoundException e)
                    {
                        log.Add(e.Message);
                        return false;
                    }
                    if (filesWS != null)
                    {
                        foreach (System.IO.FileInfo fi in filesWS)
                        {
                            string destinationFile = Path.Combine(backupFolder, fi.Name);
                            try
                            {
                                if (moveIt)
                                {
                                    fi.MoveTo(destinationFile);
                                }
                                else
                                {
                                    fi.CopyTo(destinationFile);
                                }
                            }
                            catch (System.IO.IOException e)
                            {
                                // Only IOException is caught here. Unlike in WalkDirectoryTree,
                                // access and security exceptions from MoveTo or CopyTo propagate
                                // to the caller.
                                log.Add(e.Message);
                            }
                        }
                    }
                }
                // Any message added since this call started, from the walk or from the workset
                // files, makes the backup fail, even though other files were already copied or
                // moved.
                if (log.Count != logged)
                    return false;
            }
			if (File.Exists(path))
            {
                return false;
            }
            if (new string[] { @"\", "/" }.Any(x => path.EndsWith(x)))
            {
                return true;
            }
            return true;
        }
        /// <summary>
        /// Deletes the dataset folder recursively. It returns false without deleting anything when
        /// the configuration folder or the dataset folder is missing.
        /// </summary>
        public static bool RemoveDirectoryRoutine(string msiPackageName)
        {
            string DatasetName = GetDatasetName(msiPackageName);

            string path = GetConfigurationFolder();

            var log = new StringCollection();
            DirectoryInfo dir = null;
            try
            {
                dir = new DirectoryInfo(path);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                log.Add(e.Message);
                return false;
            }
            if (!dir.Exists)
            {
                return false; 
            }

            var dataSetpath = BackupDir.GetDatasetFolder(msiPackageName);
            if (!Directory.Exists(dataSetpath))
                return false;

            DirectoryInfo dirToDelete = null;
            try
            {
                dirToDelete = new DirectoryInfo(dataSetpath);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                log.Add(e.Message);
                return false;
            }
            // Exceptions from the recursive delete are not caught here and reach the caller.
            dirToDelete.Delete(true);

            return true;
        }
        /// <summary>
        /// Only the result of the dataset-folder step decides whether worksets are backed up. It
        /// returns 0 when every step succeeded, and -1 when any step failed.
        /// </summary>
        public static int CommonBackupRoutine(string msiPackageName, bool moveIt)
        {    
            var log = new StringCollection();
            string DatasetName = BackupDir.GetDatasetName(msiPackageName);
            string configFolder = BackupDir.GetConfigurationFolder();
            // The backup folder is a sibling of Datasets inside Configuration, for example
            // Configuration\backup_US.
            string backupDirName = BackupDir.defineBackupPath(configFolder, DatasetName);
            bool status = false;
            if (backupDirName == null)
            {
                log.Add("ERROR: The directory backup could not be generated");
            }
            else
            {
                status = BackupDir.CreateBackup(configFolder, backupDirName, @"Datasets", DatasetName, false, moveIt);
                if (status)
                {
                    // Substring(7) is the suffix after "Dataset", for example "_US" for
                    // "Dataset_US". This BuildingTemplate pass overwrites status instead of
                    // combining with it.
                    string BuildingTemplate = "BuildingTemplate" + DatasetName.Substring(7);
                    status = BackupDir.CreateBackup(configFolder, backupDirName, @"WorkSpaces\Building_Examples\worksets", BuildingTemplate, true, moveIt);
                    // The suffixes _US and _NM, in any case, also back up the
                    // Multi-Use_Retail_Building and TrainingTemplate worksets, and _US alone also
                    // backs up COBieTemplate. Each later pass is ANDed into status, so a single
                    // failure gives -1.
                    if (("_US" == DatasetName.Substring(7).ToUpper()) || ("_NM" == DatasetName.Substring(7).ToUpper()))
                    {
                        BuildingTemplate = "Multi-Use_Retail_Building" + DatasetName.Substring(7);
                        status &= BackupDir.CreateBackup(configFolder, backupDirName, @"WorkSpaces\Building_Examples\worksets", BuildingTemplate, true, moveIt);
                        BuildingTemplate = "TrainingTemplate" + DatasetName.Substring(7);
                        status &= BackupDir.CreateBackup(configFolder, backupDirName, @"WorkSpaces\Building_Examples\worksets", BuildingTemplate, true, moveIt);
                        if ((DatasetName.Substring(7).ToUpper()) == "_US")
                        {
                            BuildingTemplate = "COBieTemplate" + DatasetName.Substring(7);
                            status &= BackupDir.CreateBackup(configFolder, backupDirName, @"WorkSpaces\Building_Examples\worksets", BuildingTemplate, true, moveIt);
                        }
                    }
                }
            }
            return status ? 0 : -1;
        }
    }
}
