/*
 * Converts dotted version strings of up to four parts to an 8-byte Binary or to a number, and
 * converts the Binary back to a string.
 */
using System.Data.Linq;
using System.Text;
using System.Linq;

namespace DependDB.Util {
	public static class VersionSerializer {
		private static readonly int[] s_bytesPerPart = { 2, 2, 2, 2 };

		public static Binary ToBinary(string version) {
			byte[] bytes = new byte[8];
			int index = 0;
			// Each part must be within 0 to 65535, or ushort.Parse throws.
			foreach(ushort u in version.Split('.').Select(ushort.Parse)) {
				bytes[index] = (byte)(u >> 8);
				bytes[index + 1] = (byte)(u);
				index += 2;
			}
			return new Binary(bytes);
		}

		public static ulong ToNumber(string version) {
			string[] parts = version.Split('.');
			return parts.Select((s, i) => ulong.Parse(s) << (16 * (3 - i))).Aggregate((x1, x2) => x1 + x2);
		}

		public static string ToString(Binary version) {
			byte[] bytes = version.ToArray();
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < 8; i += 2) {
				int part = (bytes[i] << 8) + bytes[i + 1];
				sb.Append(part);
				sb.Append('.');
			}
			return sb.ToString().TrimEnd('.');
		}
	}
}
