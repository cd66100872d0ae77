using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;

namespace Material.Properties
{
    /// <summary>
    /// The images of this assembly (Resources.resx). Exit1/Exit2 (the close button, normal and hovered) are blank
    /// placeholders there: the original images are not part of the source.
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static ResourceManager resourceMan;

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
                    resourceMan = new ResourceManager("Material.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Exit1
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("Exit1");
            }
        }

        internal static System.Drawing.Bitmap Exit2
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("Exit2");
            }
        }
    }
}
