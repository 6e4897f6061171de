/*
 * Adjusts dataset package check states whenever the planned launch action changes. Each instance
 * subscribes to the setup model's PlannedActionChanged event in its constructor, and only Install
 * does any work. When running from a layout image, features not selected in the layout are
 * unchecked. During a major upgrade, any absent package whose dataset folder exists is checked and
 * locked, so the backup page always lists it.
 */
namespace BackupDatasetExtension
{
    using WixInstallBA;

    public class BackupDatasetViewModel : SetupNotifyPropertyChanged
    {
        public BackupDatasetViewModel()
        {
            // Each instance created adds its own handler, and nothing here removes it, so every
            // live instance runs the adjustments.
            WixInstallBA.SetupModel.PlannedActionChanged += new LaunchActionChanged(OnPlannedActionChanged);
        }

        void OnPlannedActionChanged(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction e)
        {
            // Switches on the model's current PlannedAction rather than on the event argument.
            switch (WixInstallBA.SetupModel.PlannedAction)
            {
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install:
                    foreach (DatasetViewModel Package in WixInstallBA.SetupViewModel.BeDatasetPackagesList)
                    {
                        if (WixInstallBA.SetupModel.PlannedAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install)
                        {
                            if (WixInstallBA.SetupModel.LayoutSettings.CurrentImageIsLayout)
                            {
                                // This clears FeatureViewModel.IsChecked, whereas the upgrade rule
                                // below sets the dataset's own IsChecked.
                                if (Package.FeatureViewModel.IsChecked && Package.FeatureViewModel.FeatureNodeFromLayout.Selected != "yes")
                                {
                                    Package.FeatureViewModel.IsChecked = false;
                                }
                            }
                            if (WixInstallBA.SetupViewModel.IsMajorUpgrade)
                            {
                                if (Package.FeatureViewModel.FeatureNodeMachineState.PackageState == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Absent &&
                                       BackupDir.DataSetDirectoryExist(Package.FeatureViewModel.Id))
                                {
                                    // With its selection locked, the package is added by the
                                    // backup page whenever it is checked, with no further state
                                    // test.
                                    Package.IsChecked = true;
                                    Package.IsSelectionEnabled = false;
                                }
                            }
                        }
                    }
                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Modify:
                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair:
                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Layout:
                    break;
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall:
                case Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.UpdateReplace:
                    break;
                default:
                    //Treat as NOOP
                    break;
            }
        }
    }
}
