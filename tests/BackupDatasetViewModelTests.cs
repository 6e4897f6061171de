using System;
using System.IO;
using BackupDatasetExtension;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WixInstallBA;
using Xunit;
using Host = WixInstallBA.WixInstallBA;

/// <summary>
/// BackupDatasetViewModel, created as the install page creates it, when the planned action changes.
/// </summary>
public class BackupDatasetViewModelTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public BackupDatasetViewModelTests()
    {
        Directory.CreateDirectory(root);
        Host.SetupModel.StringVariables["ConfigurationDirectory"] = root;
        Host.SetupModel.PlannedAction = LaunchAction.Unknown;
        Host.SetupViewModel.BeDatasetPackagesList.Clear();
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    private static DatasetViewModel Dataset(string id, PackageState machineState, bool featureChecked, string layoutSelected)
    {
        var dataset = new DatasetViewModel();
        dataset.FeatureViewModel.Id = id;
        dataset.FeatureViewModel.FeatureNodeMachineState.PackageState = machineState;
        dataset.FeatureViewModel.IsChecked = featureChecked;
        dataset.FeatureViewModel.FeatureNodeFromLayout.Selected = layoutSelected;
        Host.SetupViewModel.BeDatasetPackagesList.Add(dataset);
        return dataset;
    }

    private void Start(bool fromLayout, bool majorUpgrade)
    {
        Host.SetupModel.LayoutSettings.CurrentImageIsLayout = fromLayout;
        Host.SetupViewModel.IsMajorUpgrade = majorUpgrade;
        new BackupDatasetViewModel();
    }

    [Fact]
    public void InstallFromALayoutImageUnchecksFeaturesTheLayoutDidNotSelect()
    {
        var unselected = Dataset("DatasetUSBundleModule", PackageState.Present, true, "no");
        var selected = Dataset("DatasetNMBundleModule", PackageState.Present, true, "yes");
        Start(fromLayout: true, majorUpgrade: false);

        Host.SetupModel.PlannedAction = LaunchAction.Install;

        Assert.False(unselected.FeatureViewModel.IsChecked);
        Assert.True(selected.FeatureViewModel.IsChecked);
    }

    [Fact]
    public void InstallOnAMajorUpgradeLocksAnAbsentDatasetWhoseFolderExists()
    {
        Directory.CreateDirectory(Path.Combine(root, "Configuration", "Datasets", "Dataset_US"));
        Directory.CreateDirectory(Path.Combine(root, "Configuration", "Datasets", "Dataset_UK"));
        var leftOnDisk = Dataset("DatasetUSBundleModule", PackageState.Absent, true, "no");
        var withoutFolder = Dataset("DatasetNMBundleModule", PackageState.Absent, true, "no");
        var installed = Dataset("DatasetUKBundleModule", PackageState.Present, true, "no");
        Start(fromLayout: false, majorUpgrade: true);

        Host.SetupModel.PlannedAction = LaunchAction.Install;

        Assert.True(leftOnDisk.IsChecked);
        Assert.False(leftOnDisk.IsSelectionEnabled);
        Assert.False(withoutFolder.IsChecked);
        Assert.True(withoutFolder.IsSelectionEnabled);
        Assert.False(installed.IsChecked);
        Assert.True(installed.IsSelectionEnabled);
        // Not from a layout image, the layout's choice is not read.
        Assert.True(withoutFolder.FeatureViewModel.IsChecked);
    }

    [Fact]
    public void AnotherActionChangesNothing()
    {
        Directory.CreateDirectory(Path.Combine(root, "Configuration", "Datasets", "Dataset_US"));
        var dataset = Dataset("DatasetUSBundleModule", PackageState.Absent, true, "no");
        Start(fromLayout: true, majorUpgrade: true);

        Host.SetupModel.PlannedAction = LaunchAction.Modify;

        Assert.True(dataset.FeatureViewModel.IsChecked);
        Assert.False(dataset.IsChecked);
        Assert.True(dataset.IsSelectionEnabled);
    }
}
