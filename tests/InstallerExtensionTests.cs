using System;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using OBDInstallerExtension;
using WixInstallBA;
using Xunit;
using Host = WixInstallBA.WixInstallBA;

/// <summary>
/// InstallerExtension as the host joins it: the BA, Register, then Burn's calls, on folders laid
/// in a temporary directory.
/// </summary>
public class InstallerExtensionTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    private string Config => Path.Combine(root, "Configuration");

    private string Worksets => Path.Combine(Config, @"WorkSpaces\Building_Examples\worksets");

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    private string Dataset(string suffix) => Path.Combine(Config, "Datasets", "Dataset" + suffix, "Cells", "walls.cel");

    private string Backup(string backupName, string suffix) => Path.Combine(Config, backupName, "Datasets", "Dataset" + suffix, "Cells", "walls.cel");

    private string Template(string folder, string name) => Path.Combine(folder, name, "template.dgnws");

    private static void Lay(string file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, file);
    }

    /// <summary>
    /// Lays Configuration/Datasets/Dataset_XX and each workset template of the suffix: its folder
    /// and its sibling .cfg file.
    /// </summary>
    private void LayDataset(string suffix)
    {
        Lay(Dataset(suffix));
        foreach (string template in new[] { "BuildingTemplate", "Multi-Use_Retail_Building", "TrainingTemplate", "COBieTemplate" })
        {
            Lay(Template(Worksets, template + suffix));
            Lay(Path.Combine(Worksets, template + suffix + ".cfg"));
        }
    }

    private IBootstrapperApplication Start(LaunchAction action, RelationType relation, params (string id, int backupState)[] packages)
    {
        var ba = new Host(action, relation);
        Host.SetupModel.StringVariables["ConfigurationDirectory"] = root;
        Host.SetupViewModel.BeDatasetPackagesList.Clear();
        Host.SetupViewModel.BeDatasetBackupPackagesList.Clear();
        foreach (var package in packages)
        {
            var dataset = new DatasetViewModel();
            dataset.FeatureViewModel.Id = package.id;
            dataset.FeatureViewModel.BackupState = package.backupState;
            Host.SetupViewModel.BeDatasetPackagesList.Add(dataset);
            Host.SetupViewModel.BeDatasetBackupPackagesList.Add(dataset);
        }
        Host.SetupModel.PlannedAction = action;
        new InstallerExtension().Register(ba);
        return ba;
    }

    private static RequestState Plan(IBootstrapperApplication burn, string id, RequestState state)
    {
        burn.OnPlanPackageBegin(id, ref state);
        return state;
    }

    [Fact]
    public void RegisterHooksNothingForLayout()
    {
        LayDataset("_US");
        LayDataset("_NM");
        var burn = Start(LaunchAction.Layout, RelationType.None, ("DatasetUSBundleModule", 1), ("DatasetNMBundleModule", 3));
        // Only the command's action keeps the handlers off; the planned action would act.
        Host.SetupModel.PlannedAction = LaunchAction.Install;

        Assert.Equal(RequestState.Present, Plan(burn, "DatasetUSBundleModule", RequestState.Present));
        burn.OnExecutePackageBegin("DatasetNMBundleModule", true);

        Assert.True(File.Exists(Dataset("_NM")));
    }

    [Fact]
    public void PlanOnInstallSkipsAKeptDatasetOnlyWhenItsFolderExists()
    {
        LayDataset("_US");
        LayDataset("_UK");
        var burn = Start(LaunchAction.Install, RelationType.None, ("DatasetUSBundleModule", 1), ("DatasetNMBundleModule", 1), ("DatasetUKBundleModule", 0));

        Assert.Equal(RequestState.None, Plan(burn, "DatasetUSBundleModule", RequestState.Present));
        Assert.Equal(RequestState.Present, Plan(burn, "DatasetNMBundleModule", RequestState.Present));
        Assert.Equal(RequestState.Present, Plan(burn, "DatasetUKBundleModule", RequestState.Present));
    }

    [Theory]
    [InlineData(RelationType.Upgrade, RequestState.None)]
    [InlineData(RelationType.None, RequestState.Absent)]
    public void PlanOnUninstallKeepsADatasetOnlyWithinAnUpgrade(RelationType relation, RequestState planned)
    {
        LayDataset("_US");
        var burn = Start(LaunchAction.Uninstall, relation, ("DatasetUSBundleModule", 1));

        Assert.Equal(planned, Plan(burn, "DatasetUSBundleModule", RequestState.Absent));
    }

    [Fact]
    public void PlanMatchesDatasetInTheIdIgnoringCase()
    {
        Lay(Path.Combine(Config, "Datasets", "datasetUS", "walls.cel"));
        Lay(Path.Combine(Config, "Datasets", "Tools", "walls.cel"));
        var burn = Start(LaunchAction.Install, RelationType.None, ("datasetUS", 1), ("ToolsBundleModule", 1));

        Assert.Equal(RequestState.None, Plan(burn, "datasetUS", RequestState.Present));
        Assert.Equal(RequestState.Present, Plan(burn, "ToolsBundleModule", RequestState.Present));
    }

    [Theory]
    [InlineData(LaunchAction.Install, RelationType.None, 0, true, true)]
    [InlineData(LaunchAction.Install, RelationType.None, 1, true, false)]
    [InlineData(LaunchAction.Install, RelationType.None, 2, false, true)]
    [InlineData(LaunchAction.Install, RelationType.None, 3, false, false)]
    [InlineData(LaunchAction.Modify, RelationType.None, 1, false, true)]
    [InlineData(LaunchAction.Modify, RelationType.None, 0, true, false)]
    [InlineData(LaunchAction.Repair, RelationType.None, 1, true, true)]
    [InlineData(LaunchAction.Uninstall, RelationType.None, 1, true, true)]
    [InlineData(LaunchAction.Uninstall, RelationType.Upgrade, 1, true, false)]
    public void ExecuteAppliesTheBackupStateOfTheAction(LaunchAction action, RelationType relation, int backupState, bool datasetKept, bool backedUp)
    {
        LayDataset("_US");
        var burn = Start(action, relation, ("DatasetUSBundleModule", backupState));

        burn.OnExecutePackageBegin("DatasetUSBundleModule", true);

        Assert.Equal(datasetKept, File.Exists(Dataset("_US")));
        Assert.Equal(backedUp, File.Exists(Backup("backup_US", "_US")));
        Assert.Equal(backedUp, File.Exists(Template(Path.Combine(Config, "backup_US", @"WorkSpaces\Building_Examples\worksets"), "BuildingTemplate_US")));
        Assert.Equal(datasetKept || !backedUp, File.Exists(Template(Worksets, "BuildingTemplate_US")));
    }

    [Theory]
    [InlineData("_US", true, true)]
    [InlineData("_NM", true, false)]
    [InlineData("_UK", false, false)]
    public void ExecuteBacksUpTheWorksetTemplatesOfTheDataset(string suffix, bool retailAndTraining, bool cobie)
    {
        string id = "Dataset" + suffix.Substring(1) + "BundleModule";
        LayDataset(suffix);
        var burn = Start(LaunchAction.Install, RelationType.None, (id, 0));

        burn.OnExecutePackageBegin(id, true);

        string backup = Path.Combine(Config, "backup" + suffix, @"WorkSpaces\Building_Examples\worksets");
        Assert.True(File.Exists(Template(backup, "BuildingTemplate" + suffix)));
        Assert.True(File.Exists(Path.Combine(backup, "BuildingTemplate" + suffix + ".cfg")));
        Assert.Equal(retailAndTraining, File.Exists(Template(backup, "Multi-Use_Retail_Building" + suffix)));
        Assert.Equal(retailAndTraining, File.Exists(Template(backup, "TrainingTemplate" + suffix)));
        Assert.Equal(cobie, File.Exists(Template(backup, "COBieTemplate" + suffix)));
    }

    /// <summary>
    /// A file that another program holds open can't be copied, so the backup is incomplete and
    /// the package is cancelled; a template that isn't there is nothing to back up.
    /// </summary>
    [Theory]
    [InlineData(null, Result.None)]
    [InlineData(@"Datasets/Dataset_US/Cells/walls.cel", Result.Cancel)]
    [InlineData(@"WorkSpaces\Building_Examples\worksets/BuildingTemplate_US/template.dgnws", Result.Cancel)]
    [InlineData(@"WorkSpaces\Building_Examples\worksets/BuildingTemplate_US.cfg", Result.Cancel)]
    public void ExecuteCancelsThePackageWhenTheBackupFails(string lockedFile, Result result)
    {
        LayDataset("_US");
        Directory.Delete(Path.Combine(Worksets, "COBieTemplate_US"), true);
        var burn = Start(LaunchAction.Install, RelationType.None, ("DatasetUSBundleModule", 0));

        using (lockedFile == null ? null : new FileStream(Path.Combine(Config, lockedFile), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.Equal(result, burn.OnExecutePackageBegin("DatasetUSBundleModule", true));
        }
    }

    [Fact]
    public void ExecuteTakesTheNextBackupNameWhenOneExists()
    {
        LayDataset("_US");
        var burn = Start(LaunchAction.Install, RelationType.None, ("DatasetUSBundleModule", 0));

        burn.OnExecutePackageBegin("DatasetUSBundleModule", true);
        burn.OnExecutePackageBegin("DatasetUSBundleModule", true);

        Assert.True(File.Exists(Backup("backup_US", "_US")));
        Assert.True(File.Exists(Backup("backup_US1", "_US")));
    }

    [Fact]
    public void ExecuteDoesNothingWhenThePackageWillNotExecute()
    {
        LayDataset("_US");
        var burn = Start(LaunchAction.Install, RelationType.None, ("DatasetUSBundleModule", 3));

        burn.OnExecutePackageBegin("DatasetUSBundleModule", false);

        Assert.True(File.Exists(Dataset("_US")));
    }
}
