// Plays Burn's part for OBDInstallerExtension: it sets up the host stand-in as the host would,
// registers the extension, plans and executes each dataset package, then lists what the
// configuration directory holds.
// mono BurnExample.exe <configuration directory> <Install|Modify|Repair|Uninstall|Layout> [upgrade] <packageId>=<backupState> ...
using System;
using System.IO;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using OBDInstallerExtension;
using WixInstallBA;
using Host = WixInstallBA.WixInstallBA;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: BurnExample.exe <configuration directory> <Install|Modify|Repair|Uninstall|Layout> [upgrade] <packageId>=<backupState> ...");
            return 1;
        }
        string directory = args[0];
        var action = (LaunchAction)Enum.Parse(typeof(LaunchAction), args[1], true);
        bool upgrade = args.Length > 2 && args[2] == "upgrade";
        var packages = args.Skip(upgrade ? 3 : 2).Select(arg => arg.Split('=')).ToArray();

        var ba = new Host(action, upgrade ? RelationType.Upgrade : RelationType.None);
        Host.SetupModel.StringVariables["ConfigurationDirectory"] = directory;
        foreach (var package in packages)
        {
            // Stands for what the backup page picks, which is WPF and can't show here.
            var dataset = new DatasetViewModel();
            dataset.FeatureViewModel.Id = package[0];
            dataset.FeatureViewModel.BackupState = int.Parse(package[1]);
            Host.SetupViewModel.BeDatasetPackagesList.Add(dataset);
            Host.SetupViewModel.BeDatasetBackupPackagesList.Add(dataset);
        }
        Host.SetupModel.PlannedAction = action;
        new InstallerExtension().Register(ba);

        IBootstrapperApplication burn = ba;
        var requested = action == LaunchAction.Uninstall ? RequestState.Absent : RequestState.Present;
        var planned = packages.Select(package =>
        {
            var state = requested;
            burn.OnPlanPackageBegin(package[0], ref state);
            return state;
        }).ToArray();
        for (int i = 0; i < packages.Length; i++)
        {
            bool executed = planned[i] != RequestState.None;
            var result = Result.None;
            if (executed)
            {
                // The extension cancels a package whose backup failed.
                result = burn.OnExecutePackageBegin(packages[i][0], true);
            }
            Console.WriteLine("{0}: requested {1}, planned {2}, {3}", packages[i][0], requested, planned[i], !executed ? "not executed" : result == Result.Cancel ? "cancelled" : "executed");
        }

        string configuration = Path.Combine(directory, "Configuration");
        Console.WriteLine("{0}:", configuration);
        if (Directory.Exists(configuration))
        {
            foreach (string file in Directory.GetFiles(configuration, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                Console.WriteLine("  " + file.Substring(configuration.Length + 1));
            }
        }
        return 0;
    }
}
