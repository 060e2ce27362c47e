// Stand-in for the Android platform (Mono.Android): java.io.File, a path on the device's storage.

namespace Java.IO
{
    [Android.Runtime.Register("java/io/File")]
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }

        /// <summary>
        /// A rooted child replaces the parent here, so ("/a", "/b") gives "/b", where java.io.File
        /// joins them into "/a/b".
        /// </summary>
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? string.Empty, child); }

        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public override string ToString() => Path;
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}
