/*
 * Pair of a time and an object, both fixed by the constructor since the setters are private.
 */
namespace QuadeRia.Common
{
    /// <summary>
    /// 时间与对象的配对，例如分批加载时记下加载开始的时间和要加载的对象
    /// </summary>
    public class TimedObject<T1, T2>
    {
        public TimedObject(T1 time, T2 obj)
        {
            Time = time;
            Obj = obj;
        }

        public T1 Time { get; private set; }

        public T2 Obj { get; private set; }
    }
}
