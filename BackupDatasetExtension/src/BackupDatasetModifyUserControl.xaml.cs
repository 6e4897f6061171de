/*
 * Builds the list of dataset packages to back up and shows it on a setup wizard page. Each time
 * the page becomes visible, it rebuilds the shared backup list from the full dataset list, using
 * rules that depend on the planned launch action (install, modify, repair or uninstall) and on
 * each package's machine and requested states. If the list comes out empty, an error element is
 * shown, and entering the button wired to MouseEnteredBtn moves straight to the next page.
 * Selecting or clicking a tree item fills a description pane with that dataset's description,
 * sizes, state comments and upgrade notice. Cancel is passed on to the shared setup view.
 */
namespace BackupDatasetExtension
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using SetupPagesLib.Properties;
    using System.Windows.Controls;
    using WixInstallBA;

    /// <summary>
    /// Interaction logic for BackupDatasetModifyUserControl.xaml
    /// </summary>

    public partial class BackupDataSetModifyUserControl : UserControlBase
    {
        /// <summary>
        /// Backing field for HasSelectedItems; false until the first rebuild of the backup list.
        /// </summary>
        private bool _hasSelectedItems = false;

        /// <summary>
        /// Initializes a new instance of the BackupDataSetModifyUserControl class.
        /// </summary>
        public BackupDataSetModifyUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When the pointer enters the button and nothing is selected for backup, this runs the
        /// next-page action at once, passing a fresh RoutedEventArgs in place of the mouse event.
        /// Before any rebuild the flag is still false, so the page also advances then.
        /// </summary>
        void MouseEnteredBtn(object sender, MouseEventArgs e)
            {
            if(!(HasSelectedItems))
                {
                    RoutedEventArgs args = new RoutedEventArgs();
                    this.ButtonClick_PageChangeNext(sender, args);
                }
            }
        

        /// <summary>
        /// True when the shared backup list was non-empty at the end of the last
        /// GetListOfCheckedAndSelectedItems call; MouseEnteredBtn and the visibility handler read
        /// it.
        /// </summary>
        public bool HasSelectedItems
            {
            get { return _hasSelectedItems; }
            set { _hasSelectedItems = value; }
            }

        /// <summary>
        /// Populates items checkd and selected to back up.
        /// </summary>
        public void GetListOfCheckedAndSelectedItems(System.Collections.ObjectModel.ObservableCollection<DatasetViewModel> selectedDatasetPackages)
            {
            // Empties the given collection one item at a time, so the ObservableCollection raises
            // a Remove notification for each item rather than a single Reset. The loop below then
            // refills it from the full dataset list.
            while (selectedDatasetPackages.Count() > 0)
            {
                selectedDatasetPackages.RemoveAt(0);
            }
                // Each package is judged by the planned action, and a package that matches no rule
                // is left out. Under Install only checked packages qualify; an unchecked one fails
                // the other action tests and is skipped.
                foreach(DatasetViewModel Package in WixInstallBA.SetupViewModel.BeDatasetPackagesList)
                {
                    // Under Install, a checked package is added in three cases: its selection is
                    // locked (as BackupDatasetViewModel does for datasets found on disk during a
                    // major upgrade), it is absent but its dataset folder exists, or it is
                    // present.
                    if((WixInstallBA.SetupModel.PlannedAction == LaunchAction.Install) && Package.IsChecked)
                    {
                        //Add dataset to the back up list
                        if (!Package.IsSelectionEnabled)
                        {
                            selectedDatasetPackages.Add(Package);
                        }

                        else if (((Package.FeatureViewModel.FeatureNodeMachineState.PackageState == PackageState.Absent) && (BackupDir.DataSetDirectoryExist(Package.FeatureViewModel.Id))))
                        {
                            selectedDatasetPackages.Add(Package);
                        }
                        else if (Package.FeatureViewModel.FeatureNodeMachineState.PackageState == PackageState.Present)
                        {
                            selectedDatasetPackages.Add(Package);
                        }
                    }
                    else if (WixInstallBA.SetupModel.PlannedAction == LaunchAction.Modify)
                    {
                        // Under Modify, a package is skipped if its requested state equals its
                        // machine state or if it is a downgrade. Otherwise, a package being added
                        // back is listed only if its dataset folder still exists, and a package
                        // being removed is always listed.
                        if (Package.FeatureViewModel.FeatureNodeMachineState.PackageState == Package.FeatureViewModel.FeatureNodeRequestedState.PackageState ||
                            Package.FeatureViewModel.PackageRelatedOperation == RelatedOperation.Downgrade) { continue; }
                        else if (Package.FeatureViewModel.FeatureNodeRequestedState.Present &&
                          (!Package.FeatureViewModel.FeatureNodeMachineState.Present && (BackupDir.DataSetDirectoryExist(Package.FeatureViewModel.Id))))
                        {
                            selectedDatasetPackages.Add(Package);
                        }

                        else if (!Package.FeatureViewModel.FeatureNodeRequestedState.Present && Package.FeatureViewModel.FeatureNodeMachineState.Present)
                        {
                            selectedDatasetPackages.Add(Package);
                        }
                    }
                    else if (WixInstallBA.SetupModel.PlannedAction == LaunchAction.Repair)
                    {
                        // Repair lists an installed package only when it is both marked for repair
                        // and allowed to be repaired.
                        if ((Package.FeatureViewModel.FeatureNodeMachineState.Present &&
                          Package.FeatureViewModel.IsRepair && Package.FeatureViewModel.IsRepairEnabled))
                        {
                            selectedDatasetPackages.Add(Package);
                        }
                    }
                    else if (WixInstallBA.SetupModel.PlannedAction == LaunchAction.Uninstall)
                        {
                         //Add if the dataset is already installed
                        if ((Package.FeatureViewModel.FeatureNodeMachineState.PackageState == PackageState.Present))
                        {
                            selectedDatasetPackages.Add(Package);
                        }
                    }
                }

            // The flag is computed from the shared BeDatasetBackupPackagesList, not from the
            // parameter. It therefore matches the rebuilt list only when the caller passes that
            // shared list, as the visibility handler does.
            HasSelectedItems = WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList.Count > 0;
        }
        private void FeatureConfigPage_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void FeatureTreeView_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// When the page is switching to visible, refresh the list of datasets to back up.
        /// </summary>
        private void BackupDatasetConfigPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue is the boxed new IsVisible value. Hiding collapses the error, so each
            // showing starts without it; showing rebuilds the shared backup list and reveals the
            // error only if the rebuild found nothing.
            if(!((bool)e.NewValue))
                {
                ErrorNoDatasetsToBackup.Visibility = Visibility.Collapsed;
                }
            else
            {
                GetListOfCheckedAndSelectedItems(WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList);
                if (!HasSelectedItems)
                {
                    ErrorNoDatasetsToBackup.Visibility = Visibility.Visible;
                }

            }
            // An empty tree has no selection to describe, so the pane is cleared once the list is
            // rebuilt.
            if (!FeatureTreeView.HasItems)
                {
                    FeatureDiscriptionTextBlock.Text = "";
                }
        }

        /// <summary>
        /// Updates the description pane for the item selected in the TreeView.
        /// </summary>
        private void UpdateDescriptionPane()
        {
            // Builds the pane text from the selected dataset's feature, joining these lines with
            // newlines: the description unless it is empty or "0", a size line and a download-size
            // line when each value is above zero, a state line for non-empty comments, and an
            // upgrade notice. An empty tree or no selection leaves the pane unchanged, while a
            // selection with none of these details clears it. For example, description "Sample"
            // with Size 2048 and nothing else gives two lines.
            TreeView treeView = this.FeatureTreeView;

            if (treeView.HasItems)
            {
                // The cast throws if the selected item is not a DatasetViewModel; a null selection
                // passes the cast and is handled below.
                DatasetViewModel selectedItem = (DatasetViewModel)treeView.SelectedItem;

                if (selectedItem == null)
                {
                    return;
                }

                List<string> descriptionLines = new List<string>();

                if (selectedItem.FeatureViewModel.Description != "0" && !string.IsNullOrEmpty(selectedItem.FeatureViewModel.Description))
                {
                    descriptionLines.Add(selectedItem.FeatureViewModel.Description);
                }

                long size = selectedItem.FeatureViewModel.Size;

                if (size > 0)
                {
                    descriptionLines.Add(
                        string.Format(SetupPagesLib.Properties.Resources.FeatureDescription_Size, WixInstallBA.SizeSuffix(selectedItem.FeatureViewModel.Size)));
                }

                if (selectedItem.FeatureViewModel.DownloadSize > 0)
                {
                    descriptionLines.Add(
                        string.Format(SetupPagesLib.Properties.Resources.FeatureDescription_DownloadSize, WixInstallBA.SizeSuffix(selectedItem.FeatureViewModel.DownloadSize)));
                }

                if (!string.IsNullOrEmpty(selectedItem.FeatureViewModel.Comments))
                {
                    descriptionLines.Add(string.Format(SetupPagesLib.Properties.Resources.FeatureDescription_State, selectedItem.FeatureViewModel.Comments));
                }

                if (selectedItem.FeatureViewModel.IsPackageMajorUpgradeDetected)
                {
                    descriptionLines.Add(SetupPagesLib.Properties.Resources.FeatureDescription_PackageUpgradeDetected);
                }

                this.FeatureDiscriptionTextBlock.Text = string.Join("\n", descriptionLines.ToArray());
            }
        }

        private void BackupDatasetTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateDescriptionPane();
        }

        private void FeatureItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking an item that is already selected raises no SelectedItemChanged, so
            // mouse-down refreshes the pane as well.
            UpdateDescriptionPane();
        }

        private void ButtonClick_PageChange_Cancel(object sender, RoutedEventArgs e)
        {
            // Cancel is handled entirely by the shared setup view.
            WixInstallBA.SetupView.ButtonClick_PageChange_Cancel(sender, e);
        }
    }
}
