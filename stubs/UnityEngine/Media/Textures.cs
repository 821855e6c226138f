// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture and Sprite (Unity is not available here): textures hold
// a pixel buffer (made on first use, origin at the bottom left as in Unity) so that ReadPixels, Blit and GL.Clear move
// real pixels, and EncodeToPNG writes a real PNG of them. Nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w = 64, h = 64;
		Color32[] pixels;

		public int width { get { return w; } }
		public int height { get { return h; } }

		internal Color32[] Pixels
		{
			get
			{
				if (pixels == null || pixels.Length != w * h) pixels = new Color32[w * h];
				return pixels;
			}
		}

		// Copies this texture's pixels into dst, scaled to dst's size by nearest pixel.
		internal void CopyScaledTo(Texture dst)
		{
			Color32[] from = Pixels, to = dst.Pixels;
			for (int y = 0; y < dst.h; y++)
				for (int x = 0; x < dst.w; x++)
					to[y * dst.w + x] = from[Math.Min(h - 1, y * h / dst.h) * w + Math.Min(w - 1, x * w / dst.w)];
		}
	}

	public class Texture2D : Texture
	{
		Texture2D() { }
		public Texture2D(int width, int height)
		{
			if (width <= 0 || height <= 0) throw new ArgumentException("Texture dimensions must be positive");
			w = width; h = height;
		}

		public void Apply() { }

		// Reads a block of pixels from the active RenderTexture (the screen, blank, when none is active) into this
		// texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			Color32[] to = Pixels;
			int sx0 = (int)source.x, sy0 = (int)source.y, sw = (int)source.width, sh = (int)source.height;
			for (int y = 0; y < sh; y++)
				for (int x = 0; x < sw; x++)
				{
					int dx = destX + x, dy = destY + y, sx = sx0 + x, sy = sy0 + y;
					if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
					Color32 c = new Color32(0, 0, 0, 255);
					if (from != null && sx >= 0 && sy >= 0 && sx < from.w && sy < from.h) c = from.Pixels[sy * from.w + sx];
					to[dy * w + dx] = c;
				}
		}

		public byte[] EncodeToPNG() { return Png.Encode(w, h, Pixels); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;

		RenderTexture() { }
		public RenderTexture(int width, int height, int depth)
		{
			w = width; h = height; this.depth = depth;
		}

		public void Release() { }
	}

	public sealed class Sprite : Object { }

	// A minimal PNG writer: 8-bit RGBA, no filtering, one zlib-compressed IDAT chunk, rows from the top.
	internal static class Png
	{
		static readonly uint[] crcTable = MakeTable();

		static uint[] MakeTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		static uint Crc(byte[] data, int start, int count)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = start; i < start + count; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		static void WriteBigEndian(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			Buffer.BlockCopy(data, 0, body, 4, data.Length);
			WriteBigEndian(s, (uint)data.Length);
			s.Write(body, 0, body.Length);
			WriteBigEndian(s, Crc(body, 0, body.Length));
		}

		internal static byte[] Encode(int width, int height, Color32[] pixels)
		{
			var output = new MemoryStream();
			output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream();
			WriteBigEndian(header, (uint)width);
			WriteBigEndian(header, (uint)height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(output, "IHDR", header.ToArray());
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * 4];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[y * width + x];
						int o = 1 + x * 4;
						row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b; row[o + 3] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			Chunk(output, "IDAT", packed.ToArray());
			Chunk(output, "IEND", new byte[0]);
			return output.ToArray();
		}
	}
}
