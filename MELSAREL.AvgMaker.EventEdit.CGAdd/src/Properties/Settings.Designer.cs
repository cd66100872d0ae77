namespace MELSAREL.AvgMaker.EventEdit.CGAdd.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Runtime.CompilerServices;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0"), CompilerGenerated]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings) SettingsBase.Synchronized(new Settings()));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Settings()
        {
        }

        public static Settings Default
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return defaultInstance;
            }
        }
    }
}
