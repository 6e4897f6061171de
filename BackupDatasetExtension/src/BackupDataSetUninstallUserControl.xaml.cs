/*
 * Runs the backup-selection page of the setup wizard and describes the dataset selected in its
 * tree. Whenever the page is shown, GetListOfCheckedAndSelectedItems rebuilds the shared
 * BeDatasetBackupPackagesList by filtering BeDatasetPackagesList on the planned launch action,
 * then sets HasSelectedItems from that list's count. An empty result shows the error message and
 * lets a mere hover over Next advance the wizard. Selecting or clicking a tree item rewrites the
 * description pane from its feature data, and Cancel is forwarded to the shared setup view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace BackupDatasetExtension
{
    /// <summary>
    /// Interaction logic for BackupDataSetUninstallUserControl.xaml
    /// </summary>
    public partial class BackupDataSetUninstallUserControl : WixInstallBA.UserControlBase
    {
        /// <summary>
        /// False until the first computation, so hovering over Next before the page has been shown
        /// moves on at once.
        /// </summary>
        private bool _hasSelectedItems = false;
        public BackupDataSetUninstallUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Allows the user to just mouse over the next button and get to the progress screen without having to check boxes
        /// </summary>
        private void MouseEnteredBtn(object sender, MouseEventArgs e)
        {
            // Only an empty selection advances on hover; otherwise the user must click. The mouse
            // arguments are replaced by a fresh RoutedEventArgs.
            if (!HasSelectedItems)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                ButtonClick_PageChangeNext(sender, args);
            }
        }
        /// <summary>
        /// Tells the class if there is any item selected in the checkboxes or not
        /// </summary>
        public bool HasSelectedItems
        {
            get { return _hasSelectedItems; }
            set { _hasSelectedItems = value; }
        }
        /// <summary>
        /// Depending on the action that is passed in the planned action the function will find the selected items
        /// </summary>
        /// <param name="selectedDatasetPackages"></param>
        public void GetListOfCheckedAndSelectedItems(ObservableCollection<WixInstallBA.DatasetViewModel> selectedDatasetPackages)
        {
            // Emptied element by element from index 0 rather than replaced, so the same collection
            // object stays bound and each removal is notified.
            while (selectedDatasetPackages.Count() > 0)
            {
                selectedDatasetPackages.RemoveAt(0);
            }

            // Only the branch matching PlannedAction applies to each item; other actions add
            // nothing.
            foreach (var datasetPackageView in WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetPackagesList)
            {

                if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Install)
                {
                    // Install considers checked items only: disabled selections always, otherwise
                    // Present features, or Absent ones whose Id has a backup directory. Example:
                    // checked, selectable, Absent with no directory is left out.
                    if (datasetPackageView.IsChecked)
                    {
                        if (!datasetPackageView.IsSelectionEnabled)
                        {
                            selectedDatasetPackages.Add(datasetPackageView);
                        }
                        else if (datasetPackageView.FeatureViewModel.FeatureNodeMachineState.PackageState == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Absent
                            && BackupDir.DataSetDirectoryExist(datasetPackageView.FeatureViewModel.Id))
                        {
                            selectedDatasetPackages.Add(datasetPackageView);
                        }
                        else if (datasetPackageView.FeatureViewModel.FeatureNodeMachineState.PackageState == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Present)
                        {
                            selectedDatasetPackages.Add(datasetPackageView);
                        }
                    }
                }
                else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Modify)
                {
                    // Modify skips items with no state change between machine and request, and
                    // skips downgrades.
                    if (datasetPackageView.FeatureViewModel.FeatureNodeMachineState.PackageState
                        == datasetPackageView.FeatureViewModel.FeatureNodeRequestedState.PackageState)
                    {
                        continue;
                    }

                    if (datasetPackageView.FeatureViewModel.PackageRelatedOperation
                        == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelatedOperation.Downgrade)
                    {
                        continue;
                    }

                    // Additions qualify only with an existing backup directory for the Id;
                    // removals qualify in the next test. Their Present conditions are opposite, so
                    // an item is added at most once.
                    if (datasetPackageView.FeatureViewModel.FeatureNodeRequestedState.Present &&
                        !(datasetPackageView.FeatureViewModel.FeatureNodeMachineState.Present)
                        && BackupDir.DataSetDirectoryExist(datasetPackageView.FeatureViewModel.Id)
                        )
                    {
                        selectedDatasetPackages.Add(datasetPackageView);
                    }

                    if (!datasetPackageView.FeatureViewModel.FeatureNodeRequestedState.Present &&
                        datasetPackageView.FeatureViewModel.FeatureNodeMachineState.Present)
                    {
                        selectedDatasetPackages.Add(datasetPackageView);
                    }
                }
                else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Repair)
                {
                    // Repair requires presence on the machine, IsRepair and IsRepairEnabled
                    // together.
                    if (datasetPackageView.FeatureViewModel.FeatureNodeMachineState.Present &&
                        datasetPackageView.FeatureViewModel.IsRepair && datasetPackageView.FeatureViewModel.IsRepairEnabled)
                    {
                        selectedDatasetPackages.Add(datasetPackageView);
                    }
                }
                else if (WixInstallBA.WixInstallBA.SetupModel.PlannedAction == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction.Uninstall)
                {
                    // Uninstall includes every item present on the machine, regardless of
                    // IsChecked.
                    if (datasetPackageView.FeatureViewModel.FeatureNodeMachineState.PackageState
                        == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState.Present)
                    {
                        selectedDatasetPackages.Add(datasetPackageView);
                    }
                }
            }

            // Counts the shared list rather than the parameter; the only caller here passes that
            // list, so the flag matches this refill.
            HasSelectedItems = WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList.Count > 0;
        }

        #region Page scripting

        void FeatureConfigPage_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        private void FeatureTreeView_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void BackupDatasetConfigPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On hide the error is collapsed so it begins hidden next time; on show the list is
            // rebuilt and the error appears only when it is empty.
            if (!(bool)e.NewValue)
            {
                ErrorNoDatasetsToBackup.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                GetListOfCheckedAndSelectedItems(WixInstallBA.WixInstallBA.SetupViewModel.BeDatasetBackupPackagesList);
                if (!HasSelectedItems)
                {
                    ErrorNoDatasetsToBackup.Visibility = System.Windows.Visibility.Visible;
                }
            }

            // Clears stale text for an empty tree, a case UpdateDescriptionPane leaves untouched.
            if (!this.FeatureTreeView.HasItems)
            {
                this.FeatureDiscriptionTextBlock.Text = "";
            }
        }

        /// <summary>
        /// Updates the description TextBox with the currently selected node's description
        /// </summary>
        private void UpdateDescriptionPane()
        {
            TreeView featureTreeView = this.FeatureTreeView;

            if (!featureTreeView.HasItems)
            {
                return;
            }

            // A non-DatasetViewModel selection throws InvalidCastException on this cast; no
            // selection yields null and returns.
            WixInstallBA.DatasetViewModel datasetViewModel = (WixInstallBA.DatasetViewModel)featureTreeView.SelectedItem;
            if (null == datasetViewModel)
            {
                return;
            }

            // Collects description, size, download size, state comments and upgrade notice in that
            // order, omitting any that do not apply.
            List<string> descriptionLines = new List<string>();

            // set the description text to the Description property
            if (datasetViewModel.FeatureViewModel.Description != "0" && !String.IsNullOrEmpty(datasetViewModel.FeatureViewModel.Description))
            {
                descriptionLines.Add(datasetViewModel.FeatureViewModel.Description);
            }

            // Non-positive sizes are omitted; positive ones are formatted via SizeSuffix into the
            // resource string.
            long size = datasetViewModel.FeatureViewModel.Size;
            if (0 < size)
            {
                descriptionLines.Add(String.Format(SetupPagesLib.Properties.Resources.FeatureDescription_Size, WixInstallBA.WixInstallBA.SizeSuffix(datasetViewModel.FeatureViewModel.Size)));
            }

            if (0 < datasetViewModel.FeatureViewModel.DownloadSize)
            {
                descriptionLines.Add(String.Format(SetupPagesLib.Properties.Resources.FeatureDescription_DownloadSize, WixInstallBA.WixInstallBA.SizeSuffix(datasetViewModel.FeatureViewModel.DownloadSize)));
            }

            if (!String.IsNullOrEmpty(datasetViewModel.FeatureViewModel.Comments))
            {
                descriptionLines.Add(String.Format(SetupPagesLib.Properties.Resources.FeatureDescription_State, datasetViewModel.FeatureViewModel.Comments));
            }

            if (datasetViewModel.FeatureViewModel.IsPackageMajorUpgradeDetected)
            {
                descriptionLines.Add(SetupPagesLib.Properties.Resources.FeatureDescription_PackageUpgradeDetected);
            }

            // Example: Description "Sample" plus a positive Size and nothing else yields two lines
            // joined by a newline; nothing applicable yields empty text.
            FeatureDiscriptionTextBlock.Text = String.Join("\n", descriptionLines.ToArray());
        }

        /// <summary>
        /// Updates the description TextBox with the currently selected node's description
        /// </summary>
        void BackupDatasetTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateDescriptionPane();
        }

        /// <summary>
        /// Updates the description TextBox with the currently selected node's description
        /// </summary>
        void FeatureItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UpdateDescriptionPane();
        }



        /// <summary>
        /// Cancels the setup when the cancel button is clicked
        /// </summary>
        private void ButtonClick_PageChange_Cancel(object sender, RoutedEventArgs e)
        {
            // Hands sender and arguments unchanged to the shared SetupView's cancel handler.
            WixInstallBA.WixInstallBA.SetupView.ButtonClick_PageChange_Cancel(sender, e);
        }

        #endregion
    }
}
