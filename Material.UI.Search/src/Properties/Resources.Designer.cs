using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Material.UI.Search.Properties
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    ResourceManager temp = new ResourceManager("Material.UI.Search.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap ScrollDownImage
        {
            get
            {
                object obj = ResourceManager.GetObject("down", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap down1
        {
            get
            {
                object obj = ResourceManager.GetObject("down1", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap down2
        {
            get
            {
                object obj = ResourceManager.GetObject("down2", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap fangdajing
        {
            get
            {
                object obj = ResourceManager.GetObject("fangdajing", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap fangdajing1
        {
            get
            {
                object obj = ResourceManager.GetObject("fangdajing1", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap fangdajing11
        {
            get
            {
                object obj = ResourceManager.GetObject("fangdajing11", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap fangdajing2
        {
            get
            {
                object obj = ResourceManager.GetObject("fangdajing2", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap sou_moren
        {
            get
            {
                object obj = ResourceManager.GetObject("sou_moren", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap sou_输入时
        {
            get
            {
                object obj = ResourceManager.GetObject("sou_输入时", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap ScrollUpImage
        {
            get
            {
                object obj = ResourceManager.GetObject("up", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap ScrollUpHoverImage
        {
            get
            {
                object obj = ResourceManager.GetObject("up1", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap ScrollUpPressedImage
        {
            get
            {
                object obj = ResourceManager.GetObject("up2", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 搜索_大_滑过
        {
            get
            {
                object obj = ResourceManager.GetObject("搜索_大_滑过", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 搜索_大_点击
        {
            get
            {
                object obj = ResourceManager.GetObject("搜索_大_点击", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 搜索_大_点击后
        {
            get
            {
                object obj = ResourceManager.GetObject("搜索_大_点击后", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap 搜索_大_默认
        {
            get
            {
                object obj = ResourceManager.GetObject("搜索_大_默认", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }
    }
}
