// STAND-IN for the COM interop library IWshRuntimeLibrary (Windows Script Host Object Model, wshom.ocx), which is
// Windows only. Only what UpdateSoft's MainViewModel calls: WshShell.CreateShortcut, IWshShortcut.TargetPath/Save.
// On Windows it reaches the real "WScript.Shell" COM object by late binding; elsewhere CreateShortcut throws
// PlatformNotSupportedException (the caller skips that shortcut).
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType == null)
            {
                throw new PlatformNotSupportedException("WScript.Shell");
            }
            object shell = Activator.CreateInstance(shellType);
            return new WshShortcut(shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { PathLink }));
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly object link;

            public WshShortcut(object link)
            {
                this.link = link;
            }

            public string TargetPath
            {
                get { return (string)link.GetType().InvokeMember("TargetPath", BindingFlags.GetProperty, null, link, null); }
                set { link.GetType().InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { value }); }
            }

            public void Save()
            {
                link.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
            }
        }
    }
}
