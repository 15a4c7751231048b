// Stand-in for the Unity engine (UnityEngine): a plain replacement with only the members the mod calls; not the real engine.
// Textures keep real RGBA32 pixels (rows bottom to top); RenderTexture, Graphics.Blit (nearest or bilinear) and
// Texture2D.ReadPixels really copy pixels; Sprite is a texture plus a rect.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int w, h;
        internal byte[] data = new byte[0];
        public int width => w;
        public int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public virtual int mipmapCount => 1;

        internal void Resize(int width, int height) { w = Math.Max(0, width); h = Math.Max(0, height); data = new byte[w * h * 4]; }
        internal Color32 Get(int x, int y)
        {
            if (w == 0 || h == 0) return default;
            x = Math.Clamp(x, 0, w - 1); y = Math.Clamp(y, 0, h - 1);
            int i = (y * w + x) * 4;
            return new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
        }
        internal void Set(int x, int y, Color32 c)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            int i = (y * w + x) * 4;
            data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
        }
        internal void Fill(Color c) { for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) Set(x, y, c); }

        /// <summary>Samples at pixel coordinates (pixel centres at n + 0.5), clamped at the edges.</summary>
        internal Color Sample(float px, float py)
        {
            if (filterMode == FilterMode.Point) return Get((int)MathF.Floor(px), (int)MathF.Floor(py));
            float fx = px - 0.5f, fy = py - 0.5f;
            int x0 = (int)MathF.Floor(fx), y0 = (int)MathF.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(Get(x0, y0), Get(x0 + 1, y0), tx), b = Color.Lerp(Get(x0, y0 + 1), Get(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }
    }

    public sealed class Texture2D : Texture
    {
        readonly bool mipChain;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The linear flag is ignored in this stub, unlike Unity, which uses it to store the
        /// texture in linear rather than sRGB colour space.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat; this.mipChain = mipChain; Resize(width, height);
        }
        public TextureFormat format { get; private set; }
        public override int mipmapCount => mipChain && Math.Max(w, h) > 0 ? 1 + (int)Math.Floor(Math.Log2(Math.Max(w, h))) : 1;
        internal void LoadPixels(int width, int height, byte[] rgba) { w = width; h = height; data = rgba; format = TextureFormat.RGBA32; }

        public Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat && w > 0 && h > 0) { x = ((x % w) + w) % w; y = ((y % h) + h) % h; }
            return Get(x, y);
        }
        public void SetPixel(int x, int y, Color color) => Set(x, y, color);
        public Color[] GetPixels()
        {
            var px = new Color[w * h];
            for (int i = 0; i < px.Length; i++) px[i] = new Color32(data[4 * i], data[4 * i + 1], data[4 * i + 2], data[4 * i + 3]);
            return px;
        }
        public Color32[] GetPixels32()
        {
            var px = new Color32[w * h];
            for (int i = 0; i < px.Length; i++) px[i] = new Color32(data[4 * i], data[4 * i + 1], data[4 * i + 2], data[4 * i + 3]);
            return px;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != w * h) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) Set(i % w, i / w, colors[i]);
        }
        /// <summary>
        /// Both Apply overloads do nothing here; Unity uploads the pixels to the GPU and, with
        /// makeNoLongerReadable true, makes later GetPixels calls fail, while this stub keeps them
        /// readable.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>Copies the rect of RenderTexture.active (bottom-left origin) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            // With no active RenderTexture this stub copies nothing, whereas Unity then reads from
            // the screen.
            if (!src) return;
            int sx = (int)source.x, sy = (int)source.y, rw = (int)source.width, rh = (int)source.height;
            for (int j = 0; j < rh; j++)
                for (int i = 0; i < rw; i++)
                    if (sx + i >= 0 && sy + j >= 0 && sx + i < src.width && sy + j < src.height) Set(destX + i, destY + j, src.Get(sx + i, sy + j));
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.depth = depth; Resize(width, height); }
        public int depth { get; set; }
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Each call builds a new texture here, while Unity may return a pooled one released
        /// earlier.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { if (temp) temp.MarkDestroyed(); }
        /// <summary>
        /// Release does nothing here; Unity frees the texture's GPU memory.
        /// </summary>
        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary>Copies the whole source into dest, scaled (nearest for Point filtering, else bilinear).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (!source || !dest) return;
            float sx = (float)source.width / Math.Max(1, dest.width), sy = (float)source.height / Math.Max(1, dest.height);
            var outPx = new Color32[dest.width * dest.height];
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++) outPx[y * dest.width + x] = source.Sample((x + 0.5f) * sx, (y + 0.5f) * sy);
            for (int i = 0; i < outPx.Length; i++) dest.Set(i % dest.width, i / dest.width, outPx[i]);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>pivot is normalised (0.5, 0.5 = centre); Sprite.pivot reads back in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, textureRect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
    }
}
