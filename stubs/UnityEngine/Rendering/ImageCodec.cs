// PNG and JPEG bytes for Texture2D (EncodeToPNG, EncodeToJPG, LoadImage): a plain PNG writer and reader (8-bit, not
// interlaced) and a baseline JPEG writer that keeps each 8 x 8 block's mean colour (exact for blank images).
// Part of the plain stand-in of the Unity engine.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    static class ImageCodec
    {
        static readonly byte[] s_PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_CrcTable;

        // ---- PNG ----

        static uint Crc(byte[] type, byte[] data)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte[] part in new[] { type, data })
            {
                foreach (byte b in part)
                    crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }

        static uint ReadUInt(byte[] d, int at)
        {
            return (uint)(d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]);
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(t, data));
        }

        // Pixels are stored from the bottom row up (Unity's y); image files go from the top row down.
        internal static byte[] EncodePng(int width, int height, Color32[] pixels)
        {
            MemoryStream file = new MemoryStream();
            file.Write(s_PngSignature, 0, 8);
            MemoryStream header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(file, "IHDR", header.ToArray());
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(file, "IDAT", compressed.ToArray());
            WriteChunk(file, "IEND", new byte[0]);
            return file.ToArray();
        }

        static bool DecodePng(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            int bitDepth = 0, colorType = 0, interlace = 0;
            MemoryStream idat = new MemoryStream();
            for (int at = 8; at + 8 <= data.Length;)
            {
                int length = (int)ReadUInt(data, at);
                string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
                if (type == "IHDR")
                {
                    width = (int)ReadUInt(data, at + 8);
                    height = (int)ReadUInt(data, at + 12);
                    bitDepth = data[at + 16];
                    colorType = data[at + 17];
                    interlace = data[at + 20];
                }
                else if (type == "IDAT")
                    idat.Write(data, at + 8, length);
                else if (type == "IEND")
                    break;
                at += 12 + length;
            }
            if (width <= 0 || height <= 0)
                return false;
            pixels = new Color32[width * height];
            int channels = colorType == 6 ? 4 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 0 ? 1 : 0;
            if (bitDepth != 8 || interlace != 0 || channels == 0)
                return true; // the size only: a blank image
            int stride = width * channels;
            byte[] raw = new byte[height * (stride + 1)];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0)
                    read += n;
            }
            byte[] prev = new byte[stride], cur = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int x = raw[y * (stride + 1) + 1 + i];
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                    }
                    cur[i] = (byte)x;
                }
                for (int px = 0; px < width; px++)
                {
                    int o = px * channels;
                    Color32 col;
                    if (channels >= 3)
                        col = new Color32(cur[o], cur[o + 1], cur[o + 2], channels == 4 ? cur[o + 3] : (byte)255);
                    else
                        col = new Color32(cur[o], cur[o], cur[o], channels == 2 ? cur[o + 1] : (byte)255);
                    pixels[(height - 1 - y) * width + px] = col;
                }
                byte[] swap = prev;
                prev = cur;
                cur = swap;
            }
            return true;
        }

        // ---- JPEG ----

        // The usual luminance DC table (categories 0..11) and an AC table holding only the end-of-block code.
        static readonly byte[] s_DcBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        static readonly byte[] s_AcBits = { 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 };

        class BitWriter
        {
            public readonly MemoryStream stream = new MemoryStream();
            int m_Bits;
            int m_Count;

            public void Write(int value, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    m_Bits = m_Bits << 1 | ((value >> i) & 1);
                    if (++m_Count == 8)
                        Flush();
                }
            }

            void Flush()
            {
                stream.WriteByte((byte)m_Bits);
                if (m_Bits == 0xFF)
                    stream.WriteByte(0);
                m_Bits = 0;
                m_Count = 0;
            }

            public void Finish()
            {
                while (m_Count != 0)
                    Write(1, 1);
            }
        }

        static void WriteSegment(Stream s, int marker, byte[] body)
        {
            s.WriteByte(0xFF);
            s.WriteByte((byte)marker);
            s.WriteByte((byte)((body.Length + 2) >> 8));
            s.WriteByte((byte)(body.Length + 2));
            s.Write(body, 0, body.Length);
        }

        internal static byte[] EncodeJpeg(int width, int height, Color32[] pixels)
        {
            MemoryStream file = new MemoryStream();
            file.WriteByte(0xFF);
            file.WriteByte(0xD8);
            WriteSegment(file, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            byte[] quant = new byte[65];
            for (int i = 1; i < 65; i++)
                quant[i] = 8;
            WriteSegment(file, 0xDB, quant);
            WriteSegment(file, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 });
            MemoryStream tables = new MemoryStream();
            tables.WriteByte(0x00);
            tables.Write(s_DcBits, 0, 16);
            for (int v = 0; v < 12; v++)
                tables.WriteByte((byte)v);
            tables.WriteByte(0x10);
            tables.Write(s_AcBits, 0, 16);
            tables.WriteByte(0x00);
            WriteSegment(file, 0xC4, tables.ToArray());
            WriteSegment(file, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 });

            // The DC codes: canonical Huffman codes from the bit counts.
            int[] dcCode = new int[12], dcLength = new int[12];
            for (int length = 1, code = 0, symbol = 0; length <= 16; length++, code <<= 1)
            {
                for (int k = 0; k < s_DcBits[length - 1]; k++, code++, symbol++)
                {
                    dcCode[symbol] = code;
                    dcLength[symbol] = length;
                }
            }

            BitWriter bits = new BitWriter();
            int[] previous = new int[3];
            for (int by = 0; by < height; by += 8)
            {
                for (int bx = 0; bx < width; bx += 8)
                {
                    // The block's mean colour; blocks over the edge repeat the edge pixels.
                    float r = 0f, g = 0f, b = 0f;
                    for (int y = 0; y < 8; y++)
                    {
                        int row = height - 1 - Math.Min(by + y, height - 1);
                        for (int x = 0; x < 8; x++)
                        {
                            Color32 c = pixels[row * width + Math.Min(bx + x, width - 1)];
                            r += c.r;
                            g += c.g;
                            b += c.b;
                        }
                    }
                    r /= 64f;
                    g /= 64f;
                    b /= 64f;
                    float[] ycc =
                    {
                        0.299f * r + 0.587f * g + 0.114f * b,
                        -0.168736f * r - 0.331264f * g + 0.5f * b + 128f,
                        0.5f * r - 0.418688f * g - 0.081312f * b + 128f
                    };
                    for (int k = 0; k < 3; k++)
                    {
                        // DC coefficient = 8 x the mean level-shifted sample; quantized by 8.
                        int dc = Math.Max(-128, Math.Min(127, (int)Math.Round(ycc[k] - 128f)));
                        int diff = dc - previous[k];
                        previous[k] = dc;
                        int magnitude = Math.Abs(diff), category = 0;
                        while ((1 << category) <= magnitude)
                            category++;
                        bits.Write(dcCode[category], dcLength[category]);
                        if (category > 0)
                            bits.Write(diff < 0 ? diff - 1 : diff, category);
                        bits.Write(0, 1); // end of block: no AC coefficients
                    }
                }
            }
            bits.Finish();
            byte[] scan = bits.stream.ToArray();
            file.Write(scan, 0, scan.Length);
            file.WriteByte(0xFF);
            file.WriteByte(0xD9);
            return file.ToArray();
        }

        // A JPEG's size from its frame header (the pixels stay blank).
        static bool DecodeJpegSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            for (int at = 2; at + 9 < data.Length;)
            {
                if (data[at] != 0xFF)
                    return false;
                int marker = data[at + 1];
                int length = data[at + 2] << 8 | data[at + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = data[at + 5] << 8 | data[at + 6];
                    width = data[at + 7] << 8 | data[at + 8];
                    return width > 0 && height > 0;
                }
                at += 2 + length;
            }
            return false;
        }

        internal static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 12)
                return false;
            bool png = true;
            for (int i = 0; i < 8; i++)
                png &= data[i] == s_PngSignature[i];
            if (png)
                return DecodePng(data, out width, out height, out pixels);
            if (data[0] == 0xFF && data[1] == 0xD8 && DecodeJpegSize(data, out width, out height))
            {
                pixels = new Color32[width * height];
                return true;
            }
            return false;
        }
    }
}
