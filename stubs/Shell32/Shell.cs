// STAND-IN for the COM interop library Shell32 ("Microsoft Shell Controls And Automation"), which is Windows only.
// Only what the resource panel calls to read the length of a sound: new Shell(), Shell.NameSpace(folder),
// Folder.ParseName(file) and Folder.GetDetailsOf(item, -1). On Windows it reaches the real "Shell.Application" COM
// object by late binding; where that does not exist, a folder's details are empty (the panel then shows its
// placeholder length).
using System;
using System.Reflection;

namespace Shell32
{
    public class Shell
    {
        public Folder NameSpace(object vDir)
        {
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            if (shellType == null)
            {
                return new Folder(null);
            }
            object shell = Activator.CreateInstance(shellType);
            return new Folder(shellType.InvokeMember("NameSpace", BindingFlags.InvokeMethod, null, shell, new object[] { vDir }));
        }
    }

    public class Folder
    {
        private readonly object folder;

        internal Folder(object folder)
        {
            this.folder = folder;
        }

        public FolderItem ParseName(string bName)
        {
            return new FolderItem(this.folder == null ? null : this.folder.GetType().InvokeMember("ParseName", BindingFlags.InvokeMethod, null, this.folder, new object[] { bName }));
        }

        public string GetDetailsOf(object vItem, int iColumn)
        {
            if (this.folder == null)
            {
                return "";
            }
            object item = vItem is FolderItem ? ((FolderItem)vItem).Item : vItem;
            return this.folder.GetType().InvokeMember("GetDetailsOf", BindingFlags.InvokeMethod, null, this.folder, new object[] { item, iColumn }) as string ?? "";
        }
    }

    public class FolderItem
    {
        internal FolderItem(object item)
        {
            this.Item = item;
        }

        internal object Item { get; }
    }
}
