/*
 * Reads an image's width and height from its first bytes without loading the whole image.
 * GetDimensions reads the stream one byte at a time until the bytes read so far match a signature
 * key in imageFormatDecoders. The matching decoder then reads on from that position, skipping to
 * the size fields. Input that matches no signature raises an ArgumentException carrying
 * errorMessage, and the path overload re-raises that error against its own parameter.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

public static class ImageHelper
{
    const string errorMessage = "Could not recognise image format.";

    /// <summary>
    /// Each key is a leading signature. Its decoder is called with the reader placed just after
    /// those bytes.
    /// </summary>
    static Dictionary<byte[], Func<BinaryReader, Size>> imageFormatDecoders = new Dictionary<byte[], Func<BinaryReader, Size>>()
    {
        { new byte[]{ 0x42, 0x4D }, DecodeBitmap },
        { new byte[]{ 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 }, DecodeGif },
        { new byte[]{ 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }, DecodeGif },
        { new byte[]{ 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, DecodePng },
        { new byte[]{ 0xff, 0xd8 }, DecodeJfif },
    };

    public struct Size
    {
		public int width;
		public int height;
        public Size(int w, int h)
        {
			width = w; height = h;
		}
	}

    public static Size GetDimensions(string path)
    {
        using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(path)))
        {
            try
            {
                return GetDimensions(binaryReader);
            }
            catch (ArgumentException e)
            {
                // ArgumentException adds the parameter name to Message, so only the prefix is
                // compared. Format errors are re-raised naming path; other ArgumentExceptions pass
                // on unchanged.
                if (e.Message.StartsWith(errorMessage))
                {
                    throw new ArgumentException(errorMessage, "path", e);
                }
                else
                {
                    throw e;
                }
            }
        }
    }

    public static Size GetDimensions(BinaryReader binaryReader)
    {
        // The longest key sets how many bytes may be read, which is 8 with the shown table.
        int maxMagicBytesLength = imageFormatDecoders.Keys.OrderByDescending(x => x.Length).First().Length;

        byte[] magicBytes = new byte[maxMagicBytesLength];

        // Keys are checked after each byte, so a 2-byte key matches after two reads. Unread slots
        // are still zero, and no shown key contains a zero byte, so a longer key cannot match too
        // early.
        for (int i = 0; i < maxMagicBytesLength; i += 1)
        {
            magicBytes[i] = binaryReader.ReadByte();

            foreach (var kvPair in imageFormatDecoders)
            {
                if (StartsWith(magicBytes, kvPair.Key))
                {
                    return kvPair.Value(binaryReader);
                }
            }
        }

		throw new ArgumentException(errorMessage, "binaryReader");
    }
  
    private static bool StartsWith(this byte[] thisBytes, byte[] thatBytes)
    {
        for (int i = 0; i < thatBytes.Length; i += 1)
        {
            if (thisBytes[i] != thatBytes[i])
            {
                return false;
            }
        }
        return true;
    }

	/// <summary>
	/// The bytes are stored in reverse order before BitConverter, so on a little-endian host the
	/// first byte read is the most significant. For example, 0x01, 0x02 gives 0x0102 = 258.
	/// </summary>
	private static short ReadLittleEndianInt16(this BinaryReader binaryReader)
	{
		byte[] bytes = new byte[sizeof(short)];
		for (int i = 0; i < sizeof(short); i += 1)
		{
			bytes[sizeof(short) - 1 - i] = binaryReader.ReadByte();
		}
		return BitConverter.ToInt16(bytes, 0);
	}

    private static int ReadLittleEndianInt32(this BinaryReader binaryReader)
    {
		byte[] bytes = new byte[sizeof(int)];
        for (int i = 0; i < sizeof(int); i += 1)
        {
			bytes[sizeof(int) - 1 - i] = binaryReader.ReadByte();
        }
        return BitConverter.ToInt32(bytes, 0);
    }

    /// <summary>
    /// The reader is at offset 2. Skipping 16 bytes puts width at offset 18 and height at 22, both
    /// read as little-endian by ReadInt32.
    /// </summary>
    private static Size DecodeBitmap(BinaryReader binaryReader)
    {
        binaryReader.ReadBytes(16);
        int width = binaryReader.ReadInt32();
        int height = binaryReader.ReadInt32();
        return new Size(width, height);
    }

    private static Size DecodeGif(BinaryReader binaryReader)
    {
        int width = binaryReader.ReadInt16();
        int height = binaryReader.ReadInt16();
        return new Size(width, height);
    }

    /// <summary>
    /// The 8 signature bytes plus the 8 skipped bytes put width at offset 16 and height at 20, both
    /// read with the byte reversal above.
    /// </summary>
    private static Size DecodePng(BinaryReader binaryReader)
    {
		binaryReader.ReadBytes(8);
        int width = binaryReader.ReadLittleEndianInt32();
		int height = binaryReader.ReadLittleEndianInt32();
		return new Size(width, height);
	}

    /// <summary>
    /// Walks segments made of a 0xff byte, a marker byte and a 2-byte length that counts itself,
    /// which is why chunkLength - 2 bytes are skipped. For marker 0xc0, one byte is skipped, then
    /// height and width are read. A segment that does not start with 0xff ends the walk with
    /// errorMessage.
    /// </summary>
    private static Size DecodeJfif(BinaryReader binaryReader)
    {
        while (binaryReader.ReadByte() == 0xff)
        {
            byte marker = binaryReader.ReadByte();
			short chunkLength = binaryReader.ReadLittleEndianInt16();

            if (marker == 0xc0)
            {
                binaryReader.ReadByte();

                int height = binaryReader.ReadLittleEndianInt16();
                int width = binaryReader.ReadLittleEndianInt16();
                return new Size(width, height);
            }

            binaryReader.ReadBytes(chunkLength - 2);
        }

        throw new ArgumentException(errorMessage);
    }
}
