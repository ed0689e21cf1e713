namespace GallaLor
{
	/// <summary>
	/// A file picked to be attached: the caller's two values, the file's bytes, name and extension.
	/// </summary>
	public class AttachmentFileModel
	{
		public AttachmentFileModel(int arg1, bool arg2, byte[] content, string fileName, string mimeType)
		{
			Arg1 = arg1;
			Arg2 = arg2;
			Content = content;
			FileName = fileName;
			MimeType = mimeType;
		}

		public int Arg1 { get; }
		public bool Arg2 { get; }
		public byte[] Content { get; }
		public string FileName { get; }
		public string MimeType { get; }
	}
}
