// Stand-in for the engine's assets and the components that would render or play them
// (UnityEngine): nothing is drawn or heard, so textures are the blank screen, sounds are printed
// and animators keep their triggers and run the clip actions a prefab builder gives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly byte[] pixels;

        /// <summary>
        /// The format and mipChain arguments are ignored, and the buffer always holds three bytes
        /// per pixel, so a width of 4 and a height of 2 give 24 bytes. Unity sizes the buffer by
        /// the format instead.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        internal static Texture2D FromPng(byte[] png)
        {
            int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
            int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            return new Texture2D(width, height);
        }

        /// <summary>Copies the screen, which nothing draws on here: blank, black pixels.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // The whole buffer is cleared whatever source, destX and destY say. In Unity,
            // ReadPixels copies the given screen rectangle into the texture at that offset.
            Array.Clear(pixels, 0, pixels.Length);
        }

        /// <summary>
        /// The body is empty here. In Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>An RGB PNG: signature, IHDR, one zlib IDAT of filter-0 rows, IEND.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < height; y++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(pixels, y * width * 3, width * 3);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void BigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] length = new byte[4];
            BigEndian(length, 0, data.Length);
            png.Write(length, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            png.Write(typeAndData, 0, typeAndData.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] crcBytes = new byte[4];
            BigEndian(crcBytes, 0, (int)~crc);
            png.Write(crcBytes, 0, 4);
        }
    }

    public class Sprite : Object
    {
        public Sprite(Texture2D texture)
        {
            this.texture = texture;
        }

        public Texture2D texture { get; private set; }
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Nothing is heard here: the clip is printed.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Player.Report("sound", clip.name + (volumeScale != 1f ? " at " + volumeScale : string.Empty));
        }
    }

    /// <summary>Keeps its triggers and floats; a prefab builder may give it clip actions, which a
    /// trigger runs as its animation would.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, Action> clips = new Dictionary<string, Action>();
        public readonly List<string> Triggers = new List<string>();
        public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();

        public void AddClip(string trigger, Action clip)
        {
            clips[trigger] = clip;
        }

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            if (enabled && clips.TryGetValue(name, out Action clip))
            {
                clip();
            }
        }

        public void SetFloat(string name, float value)
        {
            Floats[name] = value;
        }
    }

    public class Camera : Behaviour
    {
        private static Camera mainCamera;

        public static Camera main
        {
            get
            {
                // A camera is created and kept on first use, so this never gives null. In Unity,
                // Camera.main is null when no enabled camera is tagged MainCamera.
                if (mainCamera == null)
                {
                    mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
                    DontDestroyOnLoad(mainCamera);
                }
                return mainCamera;
            }
        }

        /// <summary>The screen-space canvas: screen points are world points.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class LineRenderer : Component
    {
        public Material material;
        public readonly List<Vector3> Points = new List<Vector3>();

        /// <summary>
        /// Both colours are ignored in this stub. In Unity they set the colour at the line's start
        /// and end.
        /// </summary>
        public void SetColors(Color start, Color end)
        {
        }

        /// <summary>
        /// Both widths are ignored in this stub. In Unity they set the line's thickness at its
        /// start and end.
        /// </summary>
        public void SetWidth(float start, float end)
        {
        }

        public void SetVertexCount(int count)
        {
            while (Points.Count < count)
            {
                Points.Add(Vector3.zero);
            }
            Points.RemoveRange(count, Points.Count - count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            Points[index] = position;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    /// <summary>Hit by Physics2D.Raycast inside its object's RectTransform.</summary>
    public class BoxCollider2D : Collider2D
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
