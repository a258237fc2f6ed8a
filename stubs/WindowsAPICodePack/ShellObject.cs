// Stand-in for the Windows API Code Pack's Shell library, which no package registry serves here,
// over the Windows Shell property system, which these machines lack. It holds only what
// Iris.ImageProcess.ImageSetter calls. The writer stores System.Rating through TagLibSharp in the
// picture's own XMP metadata as MicrosoftPhoto:Rating, where Windows keeps it.
using System;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using TagLib;
using TagLib.Xmp;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellObject : IDisposable
    {
        private string path;

        public static ShellObject FromParsingName(string parsingName)
        {
            ShellObject shellObject = new ShellObject();
            shellObject.path = parsingName;
            return shellObject;
        }

        public ShellProperties Properties
        {
            get { return new ShellProperties(path); }
        }

        /// <summary>
        /// Holds no handle here: the writer opens the file itself.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ShellProperties
    {
        private string path;

        public ShellProperties(string path)
        {
            this.path = path;
        }

        public ShellPropertyWriter GetPropertyWriter()
        {
            return new ShellPropertyWriter(path);
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public static class SystemProperties
    {
        public static class System
        {
            public const string Rating = "System.Rating";
        }
    }

    /// <summary>
    /// Opens the picture file at once and writes it back on Close; Dispose releases it unwritten.
    /// </summary>
    public class ShellPropertyWriter : IDisposable
    {
        private File file;

        public ShellPropertyWriter(string path)
        {
            file = File.Create(path);
        }

        public void WriteProperty(string key, object value)
        {
            if (key == SystemProperties.System.Rating)
            {
                XmpTag xmp = (XmpTag)file.GetTag(TagTypes.XMP, true);
                xmp.SetTextNode(XmpTag.MS_PHOTO_NS, "Rating", value.ToString());
            }
        }

        public void Close()
        {
            file.Save();
            file.Dispose();
        }

        public void Dispose()
        {
            file.Dispose();
        }
    }
}
