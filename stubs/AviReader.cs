// Stand-in for RiffLib's AviReader, which no registry serves: it reads an AVI file's headers and
// its list of video frames, and decodes uncompressed 24-bit and Motion-JPEG frames.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RiffLib
{
    public class AviReader
    {
        private readonly List<long> frameOffsets = new List<long>();
        private readonly List<int> frameSizes = new List<int>();
        private BinaryReader file;
        private string videoStream;   // "00", "01" ... as the movie's chunk ids start
        private int width, height, bitCount;
        private string compression;

        /// <summary>
        /// Opens the file and reads its headers and frame list. A missing or unreadable file sets
        /// LastErrorMessage instead of throwing.
        /// </summary>
        public AviReader(string fileName)
        {
            LastErrorMessage = string.Empty;
            try
            {
                this.file = new BinaryReader(File.OpenRead(fileName));
                if (ReadFourCC() != "RIFF" || this.file.ReadUInt32() < 4 || ReadFourCC() != "AVI ")
                {
                    throw new InvalidDataException("Not an AVI file.");
                }
                ReadChunks(this.file.BaseStream.Length, 0);
                if (this.videoStream == null)
                {
                    throw new InvalidDataException("The AVI file has no video stream.");
                }
                if (!(this.compression == "MJPG" || (this.compression == "\0\0\0\0" && this.bitCount == 24)))
                {
                    throw new InvalidDataException("Only uncompressed 24-bit and Motion-JPEG AVI files can be read.");
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Close();
            }
        }

        public string LastErrorMessage { get; private set; }

        public long FrameCount
        {
            get { return this.frameOffsets.Count; }
        }

        /// <summary>
        /// The frame that ReadMovieFrame reads next.
        /// </summary>
        public long FrameNumber { get; private set; }

        public Bitmap CurrentBitmap { get; private set; }

        public void SeekFrame(long frame)
        {
            FrameNumber = frame;
        }

        /// <summary>
        /// Reads the next frame, into CurrentBitmap when decode is set; false past the last frame.
        /// </summary>
        public bool ReadMovieFrame(bool decode)
        {
            if (this.file == null || FrameNumber < 0 || FrameNumber >= FrameCount)
            {
                return false;
            }
            this.file.BaseStream.Position = this.frameOffsets[(int)FrameNumber];
            byte[] data = this.file.ReadBytes(this.frameSizes[(int)FrameNumber]);
            FrameNumber++;
            if (decode)
            {
                Bitmap frame = this.compression == "MJPG" ? DecodeJpeg(data) : DecodeRgb24(data);
                if (CurrentBitmap != null) CurrentBitmap.Dispose();
                CurrentBitmap = frame;
            }
            return true;
        }

        public void Close()
        {
            if (this.file != null)
            {
                this.file.Close();
                this.file = null;
            }
        }

        private string ReadFourCC()
        {
            return Encoding.ASCII.GetString(this.file.ReadBytes(4));
        }

        /// <summary>
        /// Walks the chunks up to end, descending into lists. strh and strf give the first video
        /// stream's format; in the movi list, that stream's data chunks are its frames.
        /// </summary>
        private void ReadChunks(long end, int streamIndex)
        {
            Stream s = this.file.BaseStream;
            bool videoHeader = false;
            while (s.Position + 8 <= end)
            {
                string id = ReadFourCC();
                long size = this.file.ReadUInt32();
                long next = s.Position + size + (size & 1);   // chunks are padded to even sizes
                if (id == "RIFF" || id == "LIST")
                {
                    // Each strl list describes the next stream, numbered from 0 in hdrl.
                    string listType = ReadFourCC();
                    ReadChunks(Math.Min(next, end), listType == "strl" ? streamIndex++ : 0);
                }
                else if (id == "strh" && this.videoStream == null)
                {
                    videoHeader = ReadFourCC() == "vids";
                }
                else if (id == "strf" && videoHeader)
                {
                    this.videoStream = streamIndex.ToString("00");
                    this.file.ReadUInt32();
                    this.width = this.file.ReadInt32();
                    this.height = this.file.ReadInt32();
                    this.file.ReadUInt16();
                    this.bitCount = this.file.ReadUInt16();
                    this.compression = ReadFourCC();
                    videoHeader = false;
                }
                else if (this.videoStream != null && id.StartsWith(this.videoStream) && (id.EndsWith("db") || id.EndsWith("dc")) && size > 0)
                {
                    this.frameOffsets.Add(s.Position);
                    this.frameSizes.Add((int)size);
                }
                s.Position = next;
            }
        }

        private static Bitmap DecodeJpeg(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            using (var image = Image.FromStream(ms))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// Rows are stored bottom-up (top-down when the height is negative), each padded to four
        /// bytes, in the bitmap's own BGR order.
        /// </summary>
        private Bitmap DecodeRgb24(byte[] data)
        {
            int h = Math.Abs(this.height);
            int stride = ((this.width * 3) + 3) & ~3;
            var bitmap = new Bitmap(this.width, h, PixelFormat.Format24bppRgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, this.width, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            for (int row = 0; row < h; row++)
            {
                int source = this.height > 0 ? h - 1 - row : row;
                Marshal.Copy(data, source * stride, bits.Scan0 + (row * bits.Stride), this.width * 3);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }
    }
}
