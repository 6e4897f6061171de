// Stands in for the host's setup model: the planned action and the bundle's string variables.
namespace WixInstallBA
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public delegate void LaunchActionChanged(object sender, LaunchAction e);

    public class LayoutSettings
    {
        public bool CurrentImageIsLayout { get; set; }
    }

    public class SetupModel
    {
        private LaunchAction plannedAction;

        public event LaunchActionChanged PlannedActionChanged;

        public LaunchAction PlannedAction
        {
            get { return plannedAction; }
            set
            {
                plannedAction = value;
                PlannedActionChanged?.Invoke(this, value);
            }
        }

        public LayoutSettings LayoutSettings { get; } = new LayoutSettings();

        /// <summary>
        /// The bundle's string variables, which the host fills.
        /// </summary>
        public Dictionary<string, string> StringVariables { get; } = new Dictionary<string, string>();

        public string SafeStringVariable(string name)
        {
            string value;
            return StringVariables.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// Replaces each [Name] with that variable's value, as Burn formats a string.
        /// </summary>
        public string ExpandStringVariables(string text)
        {
            return Regex.Replace(text, @"\[([^\[\]]+)\]", m => SafeStringVariable(m.Groups[1].Value));
        }
    }
}
