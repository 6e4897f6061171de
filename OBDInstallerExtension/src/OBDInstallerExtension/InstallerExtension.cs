/*
 * Hooks into a Burn bootstrapper's planning and execution of dataset packages, so that an existing
 * dataset folder is kept, backed up or removed according to the BackupState chosen for that
 * package in the setup view model. Register attaches both handlers unless the bundle is only doing
 * a layout. During planning, a package whose dataset should be kept is taken out of the plan.
 * During execution, the matching BackupDir routine runs just before the package, and a failed
 * backup cancels it. Both handlers find a package's settings by comparing its id with the entries
 * of BeDatasetBackupPackagesList.
 */
using System;
using WixInstallBA;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace OBDInstallerExtension
{
    public class InstallerExtension : IBeBootstrapperApplication
    {
        private BootstrapperApplication Application { get; set; }

        public void Register(BootstrapperApplication baApplication)
        {
            // For a layout run no handlers are attached, and Application stays unset.
            if (baApplication.Command.Action == LaunchAction.Layout)
                return;

            this.Application = baApplication;
            this.Application.PlanPackageBegin += Application_PlanPackageBegin;
            this.Application.ExecutePackageBegin += Application_ExecutePackageBegin;
        }        

        /// <summary>
        /// Runs just before each package executes. For dataset packages whose folder already
        /// exists, it applies the backup choice for the planned action, and cancels the package when
        /// that backup fails.
        /// </summary>
        private void Application_ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            //---------------
            // Backup actions

            // Check if guaranteed to install
            if (!e.ShouldExecute)
                return;

            // Package ids are matched on "Dataset" without regard to case, using the
            // StringExtensions overload. BackupDir then turns the same id into a folder name.
            if (e.PackageId.Contains("Dataset", StringComparison.OrdinalIgnoreCase))
            {
                // If no dataset folder exists, there is nothing to back up or remove, so the
                // package just runs.
                if (BackupDir.DataSetDirectoryExist(e.PackageId))
                {
                    bool isPackageFinded = false;

                    foreach (var datasetFeature in WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList)
                    {
                        if (e.PackageId == datasetFeature.FeatureViewModel.Id)
                        {
                            // On Install, state 0 copies a backup, 2 moves the files into a backup
                            // and 3 deletes the folder. State 1 does nothing here because
                            // PlanPackageBegin has already taken the package out of the plan.
                            if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Install)
                            {
                                switch (datasetFeature.FeatureViewModel.BackupState)
                                {
                                    case 0:
                                        // Setting Result.Cancel stops this package from executing
                                        // after a failed backup.
                                        if (BackupDir.CommonBackupRoutine(e.PackageId, false) != 0)
                                            e.Result = Result.Cancel;
                                        isPackageFinded = true;
                                        break;
                                    case 1: // Dataset only
                                        isPackageFinded = true;
                                        break;
                                    case 2: // Dataset Only + WS
                                        if (BackupDir.CommonBackupRoutine(e.PackageId, true) != 0)
                                            e.Result = Result.Cancel;
                                        isPackageFinded = true;
                                        break;
                                    case 3: // Don't Backup => remove
                                        // The removal result is ignored, so the package runs
                                        // whether or not the folder was deleted.
                                        BackupDir.RemoveDirectoryRoutine(e.PackageId);
                                        isPackageFinded = true; // the install will hangle the installation
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Modify)
                            {
                                switch (datasetFeature.FeatureViewModel.BackupState)
                                {
                                    case 0: // Install
                                        isPackageFinded = true; // Install
                                        break;                                   
                                    case 1: // Dataset Only 
                                        // On Modify, state 1 moves the files instead of copying
                                        // them, so the package then finds the dataset folders
                                        // emptied of files.
                                        if (BackupDir.CommonBackupRoutine(e.PackageId, true) != 0) // performe a move backup (config only) 
                                            e.Result = Result.Cancel;
                                        isPackageFinded = true; 
                                        break;                                    
                                    default:    // (Don't Backup / Dataset + WS)
                                        isPackageFinded = true; // Force and dont performe any explicit actions
                                        break;
                                }
                            }
                            else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Repair)
                            {
                                switch (datasetFeature.FeatureViewModel.BackupState)
                                {
                                    case 1:
                                        // Force Backup current dataset
                                        if (BackupDir.CommonBackupRoutine(e.PackageId, false) != 0)
                                            e.Result = Result.Cancel;
                                        isPackageFinded = true;
                                        break;
                                    default:
                                        isPackageFinded = true;
                                        break;
                                }
                            }
                            else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Uninstall)
                            {
                                // During an upgrade's uninstall, PlanPackageBegin has already
                                // handled state 1 by keeping the package out of the plan, so
                                // nothing is done here. The cast expects the sender to be the
                                // BootstrapperApplication.
                                if (((BootstrapperApplication)sender).Command.Relation == RelationType.Upgrade)
                                {
                                    isPackageFinded = true;  // don't do anything
                                }
                                else
                                {
                                    switch (datasetFeature.FeatureViewModel.BackupState)
                                    {
                                        case 1: // Dataset Only 
                                            // Copies the dataset, leaving it in place, before the
                                            // package removes it.
                                            if (BackupDir.CommonBackupRoutine(e.PackageId, false) != 0) // performe a non move backup
                                                e.Result = Result.Cancel;
                                            isPackageFinded = true;
                                            break;
                                        default:
                                            isPackageFinded = true;
                                            break;
                                    }
                                }
                            }
                        }
                        // Stops at the first entry whose id matched and whose state one of the
                        // branches handled.
                        if (isPackageFinded)
                            break;
                    }
                }
            }            
        }
        private void Application_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // Skip everything
            if (e.State == RequestState.None)
                return;            
            if (!e.PackageId.Contains("Dataset", StringComparison.OrdinalIgnoreCase))
                return;

            // Keep the existing Dataset directory on install, or on removal during an upgrade, when BackupState 1 is selected
            if ((e.State == RequestState.Present && WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Install) ||
               e.State == RequestState.Absent && WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Uninstall && ((BootstrapperApplication)sender).Command.Relation == RelationType.Upgrade)
            {
                // The package is only dropped from the plan when there is an existing folder to
                // keep.
                if (BackupDir.DataSetDirectoryExist(e.PackageId))
                {
                    foreach (var datasetFeature in WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList)
                    {
                        if (e.PackageId == datasetFeature.FeatureViewModel.Id)
                        {
                            if (1 == datasetFeature.FeatureViewModel.BackupState)
                            {
                                // Setting State to None takes the package out of the plan, so it
                                // neither installs over nor uninstalls the dataset, and the
                                // existing folder stays as it is.
                                e.State = RequestState.None;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
