// Stand-in for the game server's API (Eco.Shared.*): written from the mod's calls, not the real server.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eco.Shared
{
    public static class Mathf
    {
        public static float Pow(float value, float power) => MathF.Pow(value, power);
    }
}

namespace Eco.Shared.Math
{
    public record struct Vector2i(int X, int Y);

    public record struct Vector3i(int x, int y, int z)
    {
        public int X => x;
        public int Y => y;
        public int Z => z;
        public Vector2i XZi => new Vector2i(x, z);
        public static Vector3i operator +(Vector3i a, Vector3i b) => new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z);

        public static IEnumerable<Vector3i> XYZIterInclusive(Vector3i from, Vector3i to)
        {
            for (int x = from.x; x <= to.x; x++)
                for (int y = from.y; y <= to.y; y++)
                    for (int z = from.z; z <= to.z; z++)
                        yield return new Vector3i(x, y, z);
        }
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        /// <summary>Turns v by this rotation (q v q*), rounded to whole blocks.</summary>
        internal Vector3i Rotate(Vector3i v)
        {
            float tx = 2 * (y * v.z - z * v.y), ty = 2 * (z * v.x - x * v.z), tz = 2 * (x * v.y - y * v.x);
            return new Vector3i((int)MathF.Round(v.x + w * tx + (y * tz - z * ty)), (int)MathF.Round(v.y + w * ty + (z * tx - x * tz)), (int)MathF.Round(v.z + w * tz + (x * ty - y * tx)));
        }
    }

    public record struct Ray(Vector3i Origin, Vector3i Direction);

    /// <summary>A rectangle of columns, Min inclusive and Max exclusive.</summary>
    public record struct WorldArea(Vector2i Min, Vector2i Max)
    {
        public int Area => (Max.X - Min.X) * (Max.Y - Min.Y);
        internal bool Contains(Vector2i pos) => pos.X >= Min.X && pos.X < Max.X && pos.Y >= Min.Y && pos.Y < Max.Y;
    }
}

namespace Eco.Shared.Localization
{
    public readonly struct LocString
    {
        readonly string text;
        public LocString(string text) { this.text = text; }
        public override string ToString() => text ?? "";
        public static bool operator ==(LocString a, LocString b) => a.ToString() == b.ToString();
        public static bool operator !=(LocString a, LocString b) => !(a == b);
        public override bool Equals(object obj) => obj is LocString other && this == other;
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public static class Localizer
    {
        /// <summary>
        /// Wraps the text unchanged, while the game's localizer translates it into the reader's
        /// language, which this stub never does.
        /// </summary>
        public static LocString DoStr(string text) => new LocString(text);
        public static LocString Do(FormattableString f) => new LocString(f.ToString());
    }

    public class LocStringBuilder
    {
        readonly System.Text.StringBuilder builder = new System.Text.StringBuilder();
        public void AppendLocStr(string text) => builder.Append(text);
        public LocString ToLocString() => new LocString(builder.ToString());
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocDisplayNameAttribute(string name) : Attribute
    {
        public string Name => name;
    }
}

namespace Eco.Shared.Utils
{
    using Eco.Shared.Localization;

    public static class Log
    {
        public static void WriteLine(LocString message) => Console.WriteLine(message);
        public static void WriteWarningLine(LocString message) => Console.WriteLine("WARNING: " + message);
        public static void WriteErrorLine(LocString message) => Console.Error.WriteLine("ERROR: " + message);
    }

    public class Result
    {
        public bool Success { get; }
        public LocString Message { get; }
        public Result(LocString message, bool success) { Message = message; Success = success; }
        public static Result Succeeded => new Result(default, true);
        public static Result Succeed(LocString message) => new Result(message, true);
        public static Result Fail(LocString message) => new Result(message, false);
    }

    public static class Text
    {
        public static string Info<T>(this T value) => value.ToString();
        /// <summary>
        /// Returns the bare number, while the game's version wraps it in styling markup.
        /// </summary>
        public static string StyledNum(float value) => value.ToString();
    }

    public static class StringUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
    }

    public static class EnumerableExtensions
    {
        public static IEnumerable<T> ConcatNullSafe<T>(this IEnumerable<T> first, IEnumerable<T> second) => (first ?? Enumerable.Empty<T>()).Concat(second ?? Enumerable.Empty<T>());
        public static IEnumerable<T> SingleItemAsEnumerable<T>(this T item) => new[] { item };
    }
}

namespace Eco.Shared.Serialization
{
    [AttributeUsage(AttributeTargets.All)] public class SerializedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class ThreadSafeAttribute : Attribute { }

    /// <summary>The reply sent to the client: named values.</summary>
    public class BSONObject : Dictionary<string, object>
    {
        public static BSONObject New => new BSONObject();
    }
}

namespace Eco.Shared.Networking
{
    [AttributeUsage(AttributeTargets.All)] public class RPCAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class AutoRPCAttribute : Attribute { }
}

namespace Eco.Shared.Services
{
    public enum MessageCategory { Chat, Error }
}

namespace Eco.Shared.Items
{
    public enum AccessType { RestrictedAccess }

    public static class VoxelExtensions
    {
        public const int DefaultStorageFlags = 0;
    }
}
