// Stand-in for Unity's Debug, Gizmos, HeaderAttribute and SerializeField (UnityEngine), and one
// type of UnityEngine.PlayerLoop. Log lines go to standard output, errors to standard error;
// drawing is the renderer's and does nothing here.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception.GetType().Name + ": " + exception.Message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct Update
    {
    }
}
