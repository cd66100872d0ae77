/*
 * Registers a global hotkey for a WPF window through user32 and raises OnHotKey when it fires.
 * Each registered instance is stored in a static table under an id built from its modifier and
 * key, and the first registration also adds a message hook to its window's HwndSource. That hook
 * receives WM_HOTKEY, whose wParam is the registered id, looks the instance up and invokes its
 * event. HotKey needs a window whose handle already exists, and the finalizer unregisters the id.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using MELSAREL.AvgMaker.DataStructure;
using JalsaRia;

namespace BrineLin
{
    class HotKeyClass
    {
        //申明热键控制
        [DllImport("user32", EntryPoint = "RegisterHotKey")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint controlKey, uint virtualKey);     //注册热键
        [DllImport("user32", EntryPoint = "UnregisterHotKey")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);      //卸载热键 

        //热键类型常量， 以便进行按位或 
        public enum KeyFlags
        {
            MOD_ALT = 0x0001,
            MOD_CONTROL = 0x0002,
            MOD_SHIFT = 0x0004,
            MOD_WIN = 0x0008
        }

        public delegate void OnHotKeyEventHandler();

        private static Hashtable KeyPair = new Hashtable();

        public event OnHotKeyEventHandler OnHotKey;

        private int KeyId;
        private IntPtr Handle;
        private Window Window;
        private uint ControlKey;
        private uint Key;

        /// <summary>
        /// 注册热键
        /// </summary>
        /// <param name="win">目标窗口句柄</param>
        /// <param name="control">控制键</param>
        /// <param name="key">欲关联键</param>
        public void HotKey(Window win, KeyFlags control, Key key)
        {
            try
            {
                // WindowInteropHelper gives IntPtr.Zero before the window's handle is created; any
                // exception here is ignored, so Handle keeps its previous value.
                Handle = new WindowInteropHelper(win).Handle;
            }
            catch (Exception)
            {
            }
            Window = win;
            ControlKey = (uint)control;
            Key = (uint)key;
            // The id is the modifier plus ten times the key value, e.g. MOD_CONTROL (2) with a key
            // value of 44 gives 2 + 440 = 442.
            KeyId = (int)ControlKey + (int)Key * 10;
            if (KeyPair.ContainsKey(KeyId))
            {
                throw new Exception(LangClass.GetResourceByKey("DIALOG_REJIANBEIZHUCE"));
            }
            if (!RegisterHotKey(Handle, KeyId, ControlKey, Key)) throw new Exception(LangClass.GetResourceByKey("DIALOG_REJIANZHUCESHIBAI"));
            // The hook is added only while the table is empty, so later instances rely on the hook
            // installed by the first one.
            if (KeyPair.Count == 0 && !InstallHotKeyHook(this)) throw new Exception(LangClass.GetResourceByKey("DIALOG_GUAGOUSHIBAI"));
            KeyPair.Add(KeyId, this);
        }

        ~HotKeyClass()
        {
            UnregisterHotKey(Handle, KeyId);
        }

        // 安装函数钩子
        private static bool InstallHotKeyHook(HotKeyClass hk)
        {
            if (hk.Window == null || hk.Handle == IntPtr.Zero) return false;
            HwndSource hs = HwndSource.FromHwnd(hk.Handle);
            if (hs == null) return false;
            hs.AddHook(HotKeyHook);
            return true;
        }

        // 热键消息处理函数
        private static IntPtr HotKeyHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                // wParam carries the id passed to RegisterHotKey, which HotKey stored as the table
                // key; handled stays false so the message still reaches other hooks.
                HotKeyClass hot = (HotKeyClass)KeyPair[(int)wParam];
                if (hot.OnHotKey != null) hot.OnHotKey();
            }
            return IntPtr.Zero;
        }

        private const int WM_HOTKEY = 0x0312;  //窗口消息-热键
    }
}
