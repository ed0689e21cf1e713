using Java.IO;

namespace GallaLor.Droid
{
	public static class IOUtil
	{
		/**
		 * Reads the file into a byte array
		 * @param file The file to read
		 * @return The content of the file
		 */
		public static byte[] readFile(string file) {
	        return readFile(new File(file));
	    }

	    /**
	     * Reads the file into a byte array
	     * @param file The file to read
	     * @return The content of the file
	     */
		public static byte[] readFile(File file) {
	        // Open file
	        RandomAccessFile f = new RandomAccessFile(file, "r");
	        // Close runs in finally, so the handle is released even when reading fails.
	        try {
	            // Get and check length
	            long longlength = f.Length();
	            // A length above int.MaxValue changes when narrowed, e.g. 3 GB becomes negative,
	            // and this check catches it.
	            int length = (int) longlength;
	            if (length != longlength)
	                throw new IOException("File size >= 2 GB");
	            // Read file and return data
				byte[] data = new byte[length];
	            // ReadFully fills the whole buffer or throws at end of file.
	            f.ReadFully(data);
	            return data;
	        } finally {
	            f.Close();
	        }
	    }
	}
}
