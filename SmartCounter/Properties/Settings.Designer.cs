using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace SmartCounter.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default => defaultInstance;
    }
}
