using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.Serialization;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The editor windows the built eventplugins folder registers, read from the plug-ins'
    /// metadata (the windows are WPF types, which do not load here).
    /// </summary>
    public class EventPluginTests
    {
        [Fact]
        public void EveryEventThePickerAndTheListsEditHasAWindow()
        {
            // The events SelectEventWindow hands to EventEditorLoader.Edit, the picture event the
            // easy list opens, and the text both lists open; all go to the advanced-mode windows.
            EventBase[] opened =
            {
                new EventStartBGM(), new EventFadeBGM(), new EventStartSE(), new EventStartBGS(), new EventFadeBGS(),
                new EventStartVoice(), new EventBGMAdd(), new EventCGAdd(), new EventComment(), new EventOpenUrl(),
                new EventVar(), new EventVarsEx(), new EventIF(), new EventLoopBreak(), new EventString(), new EventWait(),
                new EventCallMenu(), new EventBackTitle(), new EventForcedSaveRead(), new EventPicShow(), new EventText(),
            };
            HashSet<int> registered = HardWindowIds();

            // Edit looks the window up under the code GetEventIdConvertHigh gives.
            Type loaderType = Type.GetType("AvgMaker_Editor_WPF.EventEditorLoader, AvgMaker_Editor_WPF", true);
            object loader = FormatterServices.GetUninitializedObject(loaderType);
            MethodInfo convert = loaderType.GetMethod("GetEventIdConvertHigh", BindingFlags.Instance | BindingFlags.NonPublic);
            List<string> missing = new List<string>();
            foreach (EventBase e in opened)
            {
                int id = (int)(EventID)convert.Invoke(loader, new object[] { e });
                if (!registered.Contains(id))
                {
                    missing.Add(e.GetType().Name + " (" + id + ")");
                }
            }

            Assert.True(missing.Count == 0, "No editor window for: " + string.Join(", ", missing));
        }

        [Fact]
        public void TheEasyListsPictureLayersEachHaveAPlugIn()
        {
            // EventEditorLoader.InitEasyWindowDic keys an easy picture window (event 400) by the end
            // of its plug-in's file name: the last two characters if a number, else the last one (the
            // method takes WPF types, so it cannot be called here). Background, left and right
            // (layers 2, 3, 4) each need a plug-in of their own.
            HashSet<string> keys = new HashSet<string>();
            foreach (string file in Windows().Where(w => w.Item2 == 1 && w.Item3 == (int)EventID.PicShow).Select(w => w.Item1))
            {
                string name = Path.GetFileNameWithoutExtension(file).ToLower();
                int number;
                keys.Add(int.TryParse(name.Substring(name.Length - 2), out number) ? number.ToString() : name.Substring(name.Length - 1));
            }

            Assert.Subset(keys, new HashSet<string> { "2", "3", "4" });
        }

        /// <summary>
        /// The EventIDs of the windows EventEditorLoader.LoadAllEventEditPlugins puts into its
        /// advanced-mode table: direct subclasses of EditorWindowBase that implement IEdit and carry
        /// EditorWindowAttribute(key, ModeType Hard or Both, EventID).
        /// </summary>
        private static HashSet<int> HardWindowIds()
        {
            // InfoAttribute.ModeType: 0 Hard, 1 Easy, 2 Both.
            return new HashSet<int>(Windows().Where(w => w.Item2 == 0 || w.Item2 == 2).Select(w => w.Item3));
        }

        /// <summary>
        /// The editor windows of the eventplugins folder: plug-in file, mode and EventID of each
        /// direct subclass of EditorWindowBase that implements IEdit and carries EditorWindowAttribute.
        /// </summary>
        private static List<Tuple<string, int, int>> Windows()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string framework = Path.GetFileName(bin);
            string configuration = Path.GetFileName(Path.GetDirectoryName(bin));
            string root = bin;
            while (!File.Exists(Path.Combine(root, "AvgMaker.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            // EditorOutDir of Directory.Build.props.
            string plugins = Path.Combine(root, "AvgMaker_Editor_WPF", "bin", configuration, framework, "eventplugins");

            List<Tuple<string, int, int>> windows = new List<Tuple<string, int, int>>();
            string[] files = Directory.GetFiles(plugins, "*.dll");
            Assert.NotEmpty(files);
            foreach (string file in files)
            {
                using (PEReader pe = new PEReader(File.OpenRead(file)))
                {
                    MetadataReader reader = pe.GetMetadataReader();
                    foreach (TypeDefinitionHandle handle in reader.TypeDefinitions)
                    {
                        TypeDefinition type = reader.GetTypeDefinition(handle);
                        if (TypeName(reader, type.BaseType) != "EditorWindowBase"
                            || !type.GetInterfaceImplementations().Any(i => TypeName(reader, reader.GetInterfaceImplementation(i).Interface) == "IEdit"))
                        {
                            continue;
                        }
                        foreach (CustomAttributeHandle attributeHandle in type.GetCustomAttributes())
                        {
                            CustomAttribute attribute = reader.GetCustomAttribute(attributeHandle);
                            if (attribute.Constructor.Kind != HandleKind.MemberReference
                                || TypeName(reader, reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent) != "EditorWindowAttribute")
                            {
                                continue;
                            }
                            // The blob: prolog, the key, then the two enums as their int values.
                            BlobReader blob = reader.GetBlobReader(attribute.Value);
                            blob.ReadUInt16();
                            blob.ReadSerializedString();
                            int mode = blob.ReadInt32();
                            int eventId = blob.ReadInt32();
                            windows.Add(Tuple.Create(file, mode, eventId));
                        }
                    }
                }
            }
            return windows;
        }

        private static string TypeName(MetadataReader reader, EntityHandle handle)
        {
            if (handle.IsNil)
            {
                return "";
            }
            switch (handle.Kind)
            {
                case HandleKind.TypeReference:
                    return reader.GetString(reader.GetTypeReference((TypeReferenceHandle)handle).Name);
                case HandleKind.TypeDefinition:
                    return reader.GetString(reader.GetTypeDefinition((TypeDefinitionHandle)handle).Name);
                default:
                    return "";
            }
        }
    }
}
