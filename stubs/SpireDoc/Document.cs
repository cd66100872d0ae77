// STAND-IN for the commercial Spire.Doc library (Word documents), which no package registry serves. Only what the
// editor calls: Document.LoadFromFile and Document.GetText, used by the text import wizard
// (MessageInputNew_Step_1) to read a Word file. It reads the text of a .docx (a zip holding word/document.xml)
// with the framework's zip and XML classes: one line per paragraph, tabs and line breaks kept. The older binary
// .doc format is not read: LoadFromFile throws NotSupportedException (the caller shows its import error).
// The library's GetText output begins with a line of 71 characters before the document text, and the caller
// drops the first 71 characters; GetText here begins with a line of that length naming this stand-in, so the
// caller keeps the whole document text.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Spire.Doc
{
    public class Document : IDisposable
    {
        private const string WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private const string FirstLine = "Spire.Doc stand-in: the text of word/document.xml of a .docx file.";

        private string text = "";

        public void LoadFromFile(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                ZipArchive zip;
                try
                {
                    zip = new ZipArchive(stream, ZipArchiveMode.Read);
                }
                catch (InvalidDataException)
                {
                    throw new NotSupportedException("Only .docx files can be read: " + fileName);
                }
                using (zip)
                {
                    ZipArchiveEntry entry = zip.GetEntry("word/document.xml");
                    if (entry == null)
                    {
                        throw new NotSupportedException("No word/document.xml in " + fileName);
                    }
                    XmlDocument xml = new XmlDocument();
                    using (Stream part = entry.Open())
                    {
                        xml.Load(part);
                    }
                    XmlNamespaceManager names = new XmlNamespaceManager(xml.NameTable);
                    names.AddNamespace("w", WordNamespace);
                    StringBuilder builder = new StringBuilder();
                    foreach (XmlNode paragraph in xml.SelectNodes("//w:body//w:p", names))
                    {
                        AppendRuns(paragraph, builder);
                        builder.Append("\r\n");
                    }
                    text = builder.ToString();
                }
            }
        }

        public string GetText()
        {
            return FirstLine.PadRight(69) + "\r\n" + text;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The text of one paragraph: its w:t runs in order, w:tab as a tab, w:br and w:cr as line breaks.
        /// </summary>
        private static void AppendRuns(XmlNode node, StringBuilder builder)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NamespaceURI != WordNamespace)
                {
                    continue;
                }
                switch (child.LocalName)
                {
                    case "t":
                        builder.Append(child.InnerText);
                        break;
                    case "tab":
                        builder.Append('\t');
                        break;
                    case "br":
                    case "cr":
                        builder.Append("\r\n");
                        break;
                    case "p":
                        // A paragraph inside this one (a text box) is listed on its own by LoadFromFile.
                        break;
                    default:
                        AppendRuns(child, builder);
                        break;
                }
            }
        }
    }
}
