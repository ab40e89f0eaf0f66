// Stands in for the engine's media assets: Texture, Texture2D and RenderTexture with their pixels in
// memory (PNG/JPG through StbImageSharp and StbImageWriteSharp), AudioClip read from WAV bytes
// (no sound device: only its length and format), and TextAsset.
using System;
using System.IO;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        // RGBA, four bytes a pixel, row by row.
        internal byte[] m_pixels = new byte[0];
        internal int m_width;
        internal int m_height;

        protected Texture()
        {
        }

        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }

        internal void Resize(int w, int h, byte fill, byte alpha)
        {
            m_width = Math.Max(w, 0);
            m_height = Math.Max(h, 0);
            m_pixels = new byte[m_width * m_height * 4];
            for (int i = 0; i < m_pixels.Length; i += 4)
            {
                m_pixels[i] = fill;
                m_pixels[i + 1] = fill;
                m_pixels[i + 2] = fill;
                m_pixels[i + 3] = alpha;
            }
        }
    }

    public enum TextureFormat
    {
        RGB24,
        RGBA32,
        ARGB32,
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            Resize(width, height, 0, 255);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height, 0, 255);
        }

        // For the resource loader: the texture of an image file, or null when it is not one.
        public static Texture2D FromImageBytes(string name, byte[] bytes)
        {
            Texture2D tex = new Texture2D(2, 2);
            if (!tex.LoadImage(bytes))
            {
                return null;
            }
            tex.name = name;
            return tex;
        }

        // Copies the source rectangle of RenderTexture.active to (destX, destY); what falls outside
        // either texture is skipped. Without an active render texture the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            if (src == null)
            {
                return;
            }
            int sx = (int)source.x;
            int sy = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int row = 0; row < h; row++)
            {
                int fromY = sy + row;
                int toY = destY + row;
                if (fromY < 0 || fromY >= src.m_height || toY < 0 || toY >= m_height)
                {
                    continue;
                }
                for (int col = 0; col < w; col++)
                {
                    int fromX = sx + col;
                    int toX = destX + col;
                    if (fromX < 0 || fromX >= src.m_width || toX < 0 || toX >= m_width)
                    {
                        continue;
                    }
                    Buffer.BlockCopy(src.m_pixels, (fromY * src.m_width + fromX) * 4, m_pixels, (toY * m_width + toX) * 4, 4);
                }
            }
        }

        // Pixels live in memory only, so there is nothing to upload.
        public void Apply()
        {
        }

        // Decodes PNG or JPG data and takes its size; false, with the texture unchanged, when the
        // data is not an image.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
            {
                return false;
            }
            m_width = image.Width;
            m_height = image.Height;
            m_pixels = image.Data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(m_pixels, m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        // Nothing draws here, so the buffer stays opaque black.
        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height, 0, 255);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        AudioClip()
        {
        }

        // For the resource loader: a clip described by a RIFF/WAVE file's "fmt " and "data" chunks.
        // A file too short or not WAVE gives a clip of length 0.
        public static AudioClip FromWav(string name, byte[] wavBytes)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            byte[] b = wavBytes ?? new byte[0];
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                return clip;
            }
            int blockAlign = 0;
            int pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                long size = BitConverter.ToUInt32(b, pos + 4);
                int body = pos + 8;
                // A chunk that claims more than is left (a streamed file) ends at the file's end.
                long avail = Math.Min(size, b.Length - body);
                if (id == "fmt " && avail >= 16)
                {
                    clip.channels = BitConverter.ToUInt16(b, body + 2);
                    clip.frequency = (int)BitConverter.ToUInt32(b, body + 4);
                    blockAlign = BitConverter.ToUInt16(b, body + 12);
                }
                else if (id == "data")
                {
                    if (blockAlign > 0)
                    {
                        clip.samples = (int)(avail / blockAlign);
                    }
                    break;
                }
                pos = (int)Math.Min(b.Length, body + size + (size & 1));
            }
            if (clip.frequency > 0)
            {
                clip.length = clip.samples / (float)clip.frequency;
            }
            return clip;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public byte[] bytes { get; private set; }

        public TextAsset(string text)
        {
            this.text = text ?? "";
            bytes = Encoding.UTF8.GetBytes(this.text);
        }

        TextAsset()
        {
        }

        // For the resource loader: the file's bytes as they are, its text read as UTF-8 (a byte
        // order mark is dropped).
        public static TextAsset FromBytes(string name, byte[] bytes)
        {
            TextAsset asset = new TextAsset();
            asset.name = name;
            asset.bytes = bytes ?? new byte[0];
            using (StreamReader reader = new StreamReader(new MemoryStream(asset.bytes), Encoding.UTF8, true))
            {
                asset.text = reader.ReadToEnd();
            }
            return asset;
        }
    }
}
