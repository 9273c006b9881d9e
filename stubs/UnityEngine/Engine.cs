// Stand-in for the Unity engine (Unity does not run here): values, assets, time, screen, log,
// saved settings and audio that the game's scripts call. Written from those callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;
		public static Vector2 zero => new Vector2(0, 0);

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => "(" + x + ", " + y + ")";
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;
		public static Quaternion identity => new Quaternion { w = 1 };

		/// <summary>
		/// Angles in degrees, turned about z, then x, then y.
		/// </summary>
		internal static Quaternion Euler(Vector3 angles)
		{
			double half = Math.PI / 360;
			double cx = Math.Cos(angles.x * half), sx = Math.Sin(angles.x * half);
			double cy = Math.Cos(angles.y * half), sy = Math.Sin(angles.y * half);
			double cz = Math.Cos(angles.z * half), sz = Math.Sin(angles.z * half);
			return new Quaternion
			{
				x = (float)(sx * cy * cz + cx * sy * sz),
				y = (float)(cx * sy * cz - sx * cy * sz),
				z = (float)(cx * cy * sz - sx * sy * cz),
				w = (float)(cx * cy * cz + sx * sy * sz)
			};
		}

		/// <summary>
		/// The angles in degrees that Euler turns back into this rotation.
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				double degrees = 180 / Math.PI;
				return new Vector3(
					(float)(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1)) * degrees),
					(float)(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) * degrees),
					(float)(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) * degrees));
			}
		}
	}

	public class Sprite : Object { }
	public class Material : Object { }
	public class AudioClip : Object { }
	public class RenderTexture : Object { }
	public class Canvas : Behaviour { }

	public class AudioSource : Behaviour
	{
		public bool mute;

		/// <summary>
		/// The player hears the clip as a line on standard output.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (!mute)
			{
				Console.WriteLine("sound: " + clip.name);
			}
		}
	}

	/// <summary>
	/// A fixed window that holds the 17 x 8 board.
	/// </summary>
	public static class Screen
	{
		public const int width = 1280;
		public const int height = 960;
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();
		public static float value => (float)random.NextDouble();
	}

	/// <summary>
	/// The player's log is standard error.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("error: " + message);
		}
	}

	public static class Application
	{
		public static void Quit()
		{
			Environment.Exit(0);
		}
	}

	/// <summary>
	/// Kept as KEY=VALUE lines in a file beside the program, so they survive a restart.
	/// </summary>
	public static class PlayerPrefs
	{
		private static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

		public static int GetInt(string key, int defaultValue)
		{
			return Read().TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> values = Read();
			values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(path, lines);
		}

		private static Dictionary<string, int> Read()
		{
			Dictionary<string, int> values = new Dictionary<string, int>();
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string[] parts = line.Split('=');
					values[parts[0]] = int.Parse(parts[1]);
				}
			}
			return values;
		}
	}
}
