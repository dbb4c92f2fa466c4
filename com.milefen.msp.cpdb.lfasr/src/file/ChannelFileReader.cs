using System.IO;

namespace com.milefen.msp.cpdb.lfasr.@file
{
    /// <summary>Reads a file piece by piece, each piece pieceSize bytes except the last.</summary>
    public class ChannelFileReader : java.lang.Object
    {
        private FileStream stream;
        private int pieceSize;

        public ChannelFileReader(java.io.File file, int pieceSize)
        {
            this.stream = File.OpenRead(file.getAbsolutePath());
            this.pieceSize = pieceSize;
        }

        /// <summary>The next piece, or null at the end of the file.</summary>
        public virtual byte[] read()
        {
            byte[] piece = new byte[pieceSize];
            int n = 0;
            int r;
            while (n < pieceSize && (r = stream.Read(piece, n, pieceSize - n)) > 0)
            {
                n += r;
            }
            if (n == 0)
            {
                return null;
            }
            if (n < pieceSize)
            {
                System.Array.Resize(ref piece, n);
            }
            return piece;
        }

        public virtual void close()
        {
            stream.Dispose();
        }
    }
}
