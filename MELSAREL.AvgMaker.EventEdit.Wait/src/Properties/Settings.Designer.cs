using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace MELSAREL.AvgMaker.EventEdit.Wait.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        static Settings()
        {
            Settings.defaultInstance = (Settings)(object)SettingsBase.Synchronized(new Settings());
        }

        private static Settings defaultInstance;

        public static Settings Default
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Settings.defaultInstance;
            }
        }

        
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Settings()
		{
		}
    }
}
