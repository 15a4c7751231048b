// Stand-in for the Unity engine (UnityEngine): a plain replacement with only the members the mod calls; not the real engine.
// ImageConversion: a real PNG encoder (8-bit RGBA) and decoder (gray, RGB, palette, gray+alpha, RGBA; 1-16 bit;
// not interlaced). Deflate is System.IO.Compression's ZLibStream; the CRC32 is our own.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        static readonly uint[] crcTable = MakeCrcTable();
        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
            return t;
        }
        static uint Crc(byte[] buf, int start, int len, uint c = 0xFFFFFFFFu)
        {
            for (int i = start; i < start + len; i++) c = crcTable[(c ^ buf[i]) & 0xFF] ^ (c >> 8);
            return c;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[w * 4 + 1];
                for (int r = 0; r < h; r++)
                {
                    row[0] = 0; // filter None; PNG rows go top to bottom
                    Buffer.BlockCopy(tex.data, (h - 1 - r) * w * 4, row, 1, w * 4);
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] body)
        {
            var buf = new byte[body.Length + 12];
            BE(buf, 0, (uint)body.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            Buffer.BlockCopy(body, 0, buf, 8, body.Length);
            BE(buf, 8 + body.Length, Crc(buf, 4, body.Length + 4) ^ 0xFFFFFFFFu);
            s.Write(buf, 0, buf.Length);
        }

        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        /// <summary>Decodes a PNG into the texture (resizing it); false on data it cannot read.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            try
            {
                // markNonReadable is ignored and only PNG data is read in this stub, while Unity's
                // LoadImage also accepts JPG and, when markNonReadable is true, drops the
                // texture's readable CPU copy.
                var img = Decode(data);
                if (img.rgba == null) return false;
                tex.LoadPixels(img.w, img.h, img.rgba);
                return true;
            }
            catch (Exception) { return false; }
        }

        static uint U32(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);

        static (int w, int h, byte[] rgba) Decode(byte[] d)
        {
            byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (d == null || d.Length < 8) return default;
            for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return default;
            int w = 0, h = 0, depth = 0, ctype = 0, interlace = 0, pos = 8;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            while (pos + 12 <= d.Length)
            {
                int len = (int)U32(d, pos);
                string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                int body = pos + 8;
                if (len < 0 || body + len + 4 > d.Length) return default;
                if (type == "IHDR") { w = (int)U32(d, body); h = (int)U32(d, body + 4); depth = d[body + 8]; ctype = d[body + 9]; interlace = d[body + 12]; }
                else if (type == "PLTE") palette = d.AsSpan(body, len).ToArray();
                else if (type == "tRNS") trns = d.AsSpan(body, len).ToArray();
                else if (type == "IDAT") idat.Write(d, body, len);
                else if (type == "IEND") break;
                pos = body + len + 4;
            }
            int channels = ctype switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (w <= 0 || h <= 0 || channels == 0 || interlace != 0 || (ctype == 3 && palette == null)) return default;
            if (depth != 1 && depth != 2 && depth != 4 && depth != 8 && depth != 16) return default;

            var raw = new MemoryStream();
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            var src = raw.ToArray();
            int bitsPerPixel = channels * depth, stride = (w * bitsPerPixel + 7) / 8, bpp = Math.Max(1, bitsPerPixel / 8);
            if (src.Length < (stride + 1) * h) return default;

            var prev = new byte[stride]; var cur = new byte[stride];
            var rgba = new byte[w * h * 4];
            int maxV = (1 << depth) - 1;
            for (int r = 0; r < h; r++)
            {
                int f = src[r * (stride + 1)];
                Buffer.BlockCopy(src, r * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    cur[i] = (byte)(cur[i] + f switch { 0 => 0, 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => throw new InvalidDataException() });
                }
                int y = h - 1 - r;
                for (int x = 0; x < w; x++)
                {
                    int S(int ch)
                    {
                        int idx = x * channels + ch;
                        // A 16-bit sample keeps only its high byte, so 0x12AB becomes 0x12, while
                        // tRNS matching below uses the full 16-bit value from RawS.
                        if (depth == 16) return cur[idx * 2];
                        if (depth == 8) return cur[idx];
                        int bit = idx * depth, v = (cur[bit >> 3] >> (8 - depth - (bit & 7))) & maxV;
                        return ctype == 3 ? v : v * 255 / maxV;
                    }
                    int RawS(int ch) { int idx = x * channels + ch; return depth == 16 ? cur[idx * 2] << 8 | cur[idx * 2 + 1] : depth == 8 ? cur[idx] : (cur[(idx * depth) >> 3] >> (8 - depth - ((idx * depth) & 7))) & maxV; }
                    byte R, G, B, A = 255;
                    switch (ctype)
                    {
                        case 0: R = G = B = (byte)S(0); if (trns != null && trns.Length >= 2 && RawS(0) == (trns[0] << 8 | trns[1])) A = 0; break;
                        case 2:
                            R = (byte)S(0); G = (byte)S(1); B = (byte)S(2);
                            if (trns != null && trns.Length >= 6 && RawS(0) == (trns[0] << 8 | trns[1]) && RawS(1) == (trns[2] << 8 | trns[3]) && RawS(2) == (trns[4] << 8 | trns[5])) A = 0;
                            break;
                        case 3:
                            int p = S(0);
                            if (p * 3 + 2 >= palette.Length) return default;
                            R = palette[p * 3]; G = palette[p * 3 + 1]; B = palette[p * 3 + 2];
                            if (trns != null && p < trns.Length) A = trns[p];
                            break;
                        case 4: R = G = B = (byte)S(0); A = (byte)S(1); break;
                        default: R = (byte)S(0); G = (byte)S(1); B = (byte)S(2); A = (byte)S(3); break;
                    }
                    int o = (y * w + x) * 4;
                    rgba[o] = R; rgba[o + 1] = G; rgba[o + 2] = B; rgba[o + 3] = A;
                }
                (prev, cur) = (cur, prev);
            }
            return (w, h, rgba);
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
