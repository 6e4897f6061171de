// Stands in for the host's view models of the dataset packages.
namespace WixInstallBA
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public class SetupNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class SetupViewModel
    {
        public ObservableCollection<DatasetViewModel> BeDatasetPackagesList { get; } = new ObservableCollection<DatasetViewModel>();

        public ObservableCollection<DatasetViewModel> BeDatasetBackupPackagesList { get; } = new ObservableCollection<DatasetViewModel>();

        public bool IsMajorUpgrade { get; set; }
    }

    public class DatasetViewModel : SetupNotifyPropertyChanged
    {
        private bool isChecked;
        private bool isSelectionEnabled = true;

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        public bool IsSelectionEnabled
        {
            get { return isSelectionEnabled; }
            set { isSelectionEnabled = value; OnPropertyChanged("IsSelectionEnabled"); }
        }

        public FeatureViewModel FeatureViewModel { get; } = new FeatureViewModel();
    }

    public class FeatureViewModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public long Size { get; set; }
        public long DownloadSize { get; set; }
        public string Comments { get; set; }
        public bool IsPackageMajorUpgradeDetected { get; set; }
        public bool IsChecked { get; set; }
        public LayoutFeatureNode FeatureNodeFromLayout { get; } = new LayoutFeatureNode();
        public FeatureNodeState FeatureNodeMachineState { get; } = new FeatureNodeState();
        public FeatureNodeState FeatureNodeRequestedState { get; } = new FeatureNodeState();
        public RelatedOperation PackageRelatedOperation { get; set; }
        public bool IsRepair { get; set; }
        public bool IsRepairEnabled { get; set; }

        /// <summary>
        /// 0 copy backup, 1 keep, 2 move backup, 3 remove.
        /// </summary>
        public int BackupState { get; set; }
    }

    public class LayoutFeatureNode
    {
        public string Selected { get; set; }
    }

    public class FeatureNodeState
    {
        public PackageState PackageState { get; set; }

        public bool Present
        {
            get { return PackageState == PackageState.Present; }
        }
    }
}
