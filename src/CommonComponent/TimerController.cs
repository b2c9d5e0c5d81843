using System;

namespace CommonComponent
{
    /// <summary>
    /// 定时器
    /// </summary>
    public static class TimerController
    {
        public static ulong SetTimer(Func<object[], float> func, object[] args, float delay, float interval, bool loop, int count)
        {
            throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
        }

        public static void StopAllTimers()
        {
            throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
        }
    }
}
