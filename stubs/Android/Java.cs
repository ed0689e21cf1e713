// Stand-in for Mono.Android's Java.Lang and Java.IO: files on the real file system.
using System;

namespace Java.Lang
{
	public class Object
	{
	}
}

namespace Java.IO
{
	public class IOException : Exception
	{
		public IOException(string message) : base(message)
		{
		}
	}

	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; }
	}

	public class RandomAccessFile : Java.Lang.Object
	{
		readonly System.IO.FileStream stream;

		public RandomAccessFile(File file, string mode)
		{
			// Unlike Java, where mode "rw" creates a missing file, FileMode.Open throws here when
			// the file does not exist.
			stream = new System.IO.FileStream(file.Path, System.IO.FileMode.Open, mode == "r" ? System.IO.FileAccess.Read : System.IO.FileAccess.ReadWrite);
		}

		public long Length() => stream.Length;

		public void ReadFully(byte[] buffer)
		{
			int read = 0;
			while (read < buffer.Length) {
				int n = stream.Read(buffer, read, buffer.Length - read);
				if (n == 0)
					throw new System.IO.EndOfStreamException();
				read += n;
			}
		}

		public void Close() => stream.Dispose();
	}
}
