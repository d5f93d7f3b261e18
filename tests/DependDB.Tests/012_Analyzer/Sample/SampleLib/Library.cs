// Library types the sample application depends on.
using System;

namespace SampleLib
{
    /// <summary>
    /// Counter and Value give Consumer.Make a static and an instance field to read. Run is virtual
    /// so that Consumer can override it.
    /// </summary>
    public class BaseService
    {
        public static int Counter;
        public int Value;
        public virtual void Run() { }
        public void Do() { }
        public static void Log(string text) { }
    }

    public interface IWorker
    {
        void Work();
    }

    public class Widget
    {
    }

    public struct Point
    {
        public int X;
    }

    public class LibException : Exception
    {
    }

    public delegate void Handler(object sender);

    [AttributeUsage(AttributeTargets.All)]
    public class MarkAttribute : Attribute
    {
        public MarkAttribute(Type type) { }
    }

    /// <summary>
    /// Generic, so Consumer.Lookup refers to a constructed Repository&lt;Widget&gt; and calls its
    /// Get.
    /// </summary>
    public class Repository<T>
    {
        public virtual T Get(T key) { return key; }
    }
}
