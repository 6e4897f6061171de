using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SetupPagesLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using WixInstallBA;


namespace BackupDatasetExtension
{
    public partial class BackupDataSetUserControl : UserControlBase
    {
        private BackupDatasetViewModel _backupDatasetViewModel;
        private bool _hasSelectedItems = false;

        public BackupDataSetUserControl()
        {
            // The view model is created before InitializeComponent, so it already exists when XAML
            // event handlers first run.
            _backupDatasetViewModel = new BackupDatasetViewModel();
            this.InitializeComponent();
        }

        //move forward
        private void MouseEnteredBtn(object sender, MouseEventArgs e)
        {
            // When nothing is selected, this calls the Next handler directly, using fresh event
            // args.
            if (!HasSelectedItems)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                ButtonClick_PageChangeNext(sender, args);
            }
        }

        public bool HasSelectedItems
        {
            get { return _hasSelectedItems; }
            set { _hasSelectedItems = value; }
        }

        /// <summary>
        /// Empties the given collection and refills it from BeDatasetPackagesList according to the
        /// planned action. Install, Modify, Repair and Uninstall each have their own rule, and any
        /// other action leaves the collection empty. Only Install looks at IsChecked; the other
        /// actions decide from package state alone.
        /// </summary>
        public void GetListOfCheckedAndSelectedItems(ObservableCollection<DatasetViewModel> selectedDatasetPackages)
        {
            // clear the list every time to avoid dupes when user travels backwards  and forwards on wxs.
            while (selectedDatasetPackages.Count() > 0) //Remove old versions.
            {
                // Removing items one at a time clears the collection in place, so anything bound
                // to this same instance sees each removal rather than a new list.
                selectedDatasetPackages.RemoveAt(0);
            }

            foreach (WixInstallBA.DatasetViewModel item in WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetPackagesList)
            {
                // During Install, unchecked items are never added, whatever their package state.
                if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Install && item.IsChecked)
                {

                    //for datasets that appear checked but cannot be selected
                    //this makes it more user friendly
                    if (!item.IsSelectionEnabled &&
                        BackupDir.DataSetDirectoryExist(item.FeatureViewModel.Id))
                    {
                        // A checked item whose checkbox is disabled is added only when its dataset
                        // directory exists, whatever its package state.
                        selectedDatasetPackages.Add(item);
                    }

                    //the package is not installed yet but a backup exists
                    //add the backup package so it can be restored
                    else if (item.FeatureViewModel.FeatureNodeMachineState.PackageState == PackageState.Absent &&
                        BackupDir.DataSetDirectoryExist(item.FeatureViewModel.Id))
                    {
                        // The package is absent, so only an existing backup directory gives
                        // something to restore. Without it the item is skipped.
                        selectedDatasetPackages.Add(item);
                    }
                    //the package is already installed
                    //add to the backup list so we can back it up
                    else if (item.FeatureViewModel.FeatureNodeMachineState.PackageState == PackageState.Present)
                    {
                        selectedDatasetPackages.Add(item);
                    }
                }
                else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Modify)
                {
                    //check if state has changed
                    //we don't want to add it if it has not changed
                    if (item.FeatureViewModel.FeatureNodeMachineState.PackageState == item.FeatureViewModel.FeatureNodeRequestedState.PackageState)
                    {
                        // An unchanged state means nothing to back up or restore, so the item is
                        // left out even if it is checked.
                        continue;
                    }
                    //skip downgrade operations
                    if (item.FeatureViewModel.PackageRelatedOperation == RelatedOperation.Downgrade)
                    {
                        continue;
                    }

                    //currently not present but we need to restore it
                    //user decided to install it 
                    //check the expansion exist first
                    if (item.FeatureViewModel.FeatureNodeRequestedState.Present &&
                        !item.FeatureViewModel.FeatureNodeMachineState.Present &&
                        BackupDir.DataSetDirectoryExist(item.FeatureViewModel.Id))
                    {
                        // This only checks the box and does not add the item. It is added below
                        // only if it is also being removed, which cannot happen in this same case.
                        item.IsChecked = true;  //this make it a lot more friendly so they don't have to guess what to do next
                    }

                    //if package is not requested to be present but the package status is Present
                    //add the associated backup so we can remove it when we proceed to next phase
                    if (!item.FeatureViewModel.FeatureNodeRequestedState.Present &&
                        item.FeatureViewModel.FeatureNodeMachineState.Present)
                    {
                        // Requested absent while the machine has it present: the item is added so
                        // its data can be handled before removal.
                        selectedDatasetPackages.Add(item);
                    }

                }
                else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Repair)
                {
                    //be friendly just backup or restore even if user never selected it
                    //repair it!
                    //It has to present in order to be repaired
                    //add the backup item as well so we can back it up or restore it
                    // only while repair is enabled
                    if (item.FeatureViewModel.FeatureNodeMachineState.Present &&
                        item.FeatureViewModel.IsRepair &&
                        item.FeatureViewModel.IsRepairEnabled)
                    {
                        // All three conditions are required. An item that is present but has
                        // repair disabled is never added.
                        selectedDatasetPackages.Add(item);
                    }

                }
                else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == LaunchAction.Uninstall)
                {
                    // Every present package is added on uninstall, checked or not.
                    if (item.FeatureViewModel.FeatureNodeMachineState.PackageState == PackageState.Present)
                    {
                        selectedDatasetPackages.Add(item);
                    }
                }
            }

            // This reads the count of BeDatasetBackupPackagesList, not the collection passed in.
            // The two are the same only when called with that list, as it is on page show.
            HasSelectedItems = WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList.Count > 0;
        }

        private void FeatureConfigPage_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void FeatureTreeView_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void BackupDatasetConfigPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Ensure that the description message is blank if the TreeView does not have a SelectedItem value
            if (!FeatureTreeView.HasItems)
            {
                // When there are no items, the description is cleared so no text from an earlier
                // showing remains.
                FeatureDiscriptionTextBlock.Text = String.Empty;
            }

            // NewValue is the new IsVisible value. Hiding the page clears the error, and each
            // showing recomputes the list so it follows the current planned action.
            if (!((bool)e.NewValue))
            {
                ErrorNoDatasetsToBackup.Visibility = Visibility.Collapsed;
            }
            else
            {
                GetListOfCheckedAndSelectedItems(WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList);
                if (!HasSelectedItems)
                {
                    // The error is only ever turned on here. It is collapsed again the next time
                    // the page is hidden.
                    ErrorNoDatasetsToBackup.Visibility = Visibility.Visible;
                }
            }
        }

        // Update the text description pane to reflect the currently-selected FeatureViewModel
        //
        void UpdateDescriptionPane()
        {
            TreeView tv = FeatureTreeView;
            if (!tv.HasItems)
            {
                return;
            }
            // Items come from BeDatasetPackagesList, so the selected item is expected to be a
            // DatasetViewModel.
            var item = (DatasetViewModel)tv.SelectedItem;
            if (item == null)
            {
                return; // Do not update text if selected item is null, as this is intended to be a no-op condition
            }
            // Build the list of messages to be displayed
            List<String> lines = new List<String>();

            // Add the primary description
            if (item.FeatureViewModel.Description != "0" && !String.IsNullOrEmpty(item.FeatureViewModel.Description))
            {
                lines.Add(item.FeatureViewModel.Description);
            }

            // Add the size message, if applicable
            long size = item.FeatureViewModel.Size;
            // Zero or negative sizes add no size line.
            if (size > 0)
            {
                lines.Add(String.Format(SetupPagesLib.Properties.Resources.FeatureDescription_Size, WixInstallBA.WixInstallBA.SizeSuffix(item.FeatureViewModel.Size)));
            }

            // Add the download size message, if applicable
            if (item.FeatureViewModel.DownloadSize > 0)
            {
                lines.Add(String.Format(SetupPagesLib.Properties.Resources.FeatureDescription_DownloadSize, WixInstallBA.WixInstallBA.SizeSuffix(item.FeatureViewModel.DownloadSize)));
            }

            // Add the state change message, if applicable
            if (!String.IsNullOrEmpty(item.FeatureViewModel.Comments))
            {
                lines.Add(String.Format(SetupPagesLib.Properties.Resources.FeatureDescription_State, item.FeatureViewModel.Comments));
            }

            // Add the package upgrade message, if applicable
            if (item.FeatureViewModel.IsPackageMajorUpgradeDetected)
            {
                lines.Add(SetupPagesLib.Properties.Resources.FeatureDescription_PackageUpgradeDetected);
            }

            // Set the description text pane contents
            FeatureDiscriptionTextBlock.Text = String.Join("\n", lines.ToArray());
        }
        
        private void BackupDatasetTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateDescriptionPane();
        }

        private void FeatureItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UpdateDescriptionPane();
        }

        private void ButtonClick_PageChange_Cancel(object sender, RoutedEventArgs e)
        {
            WixInstallBA.WixInstallBA.SetupView.ButtonClick_PageChange_Cancel(sender, e);
        }


    }
}
