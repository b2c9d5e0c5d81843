/*
 * Runs delayed and repeating callbacks from a hidden object that persists across scenes. SetTimer
 * creates that object on first use and adds a Timer record to its list; the Driver coroutine
 * advances every record once per frame and calls it when its wait runs out. StopAllTimers empties
 * the list, so no pending callback fires afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// 定时器：按帧的时间计时，由一个常驻物体（DontDestroyOnLoad）驱动
    /// </summary>
    public static class TimerController
    {
        class Timer
        {
            /// <summary>
            /// The float the callback returns is ignored.
            /// </summary>
            public Func<object[], float> func;
            public object[] args;
            /// <summary>
            /// wait is the time until the next call: delay before the first call, interval after
            /// that; elapsed counts toward it.
            /// </summary>
            public float wait, interval, elapsed;
            public bool loop;
            public int count;
        }

        /// <summary>
        /// 驱动：每帧在所有 Update 之后（协程）推进定时器，所以与同一帧开始的补间同时结束时，补间先走完
        /// </summary>
        class Driver : MonoBehaviour
        {
            public List<Timer> timers = new List<Timer>();

            void Awake()
            {
                StartCoroutine(Tick());
            }

            IEnumerator Tick()
            {
                while (true)
                {
                    yield return null;
                    // Looping over a copy lets callbacks add or remove timers without breaking the
                    // enumeration.
                    foreach (Timer t in timers.ToArray())
                    {
                        // Skips timers that an earlier callback removed during the same frame, for
                        // example through StopAllTimers.
                        if (!timers.Contains(t))
                        {
                            continue;
                        }
                        // Time.deltaTime is scaled time, so timers stop advancing while
                        // Time.timeScale is 0.
                        t.elapsed += Time.deltaTime;
                        if (t.elapsed < t.wait)
                        {
                            continue;
                        }
                        // elapsed is reset to zero rather than reduced by wait, so overshoot is
                        // dropped and a timer fires at most once per frame.
                        t.elapsed = 0;
                        t.wait = t.interval;
                        // Example: with count 3 and loop false, the timer is removed on its third
                        // call; a count of 0 or less still fires once.
                        if (!t.loop && --t.count <= 0)
                        {
                            // The timer is removed before the call, so an exception thrown by func
                            // can't keep a finished timer alive.
                            timers.Remove(t);
                        }
                        // Exceptions are logged rather than allowed to end the coroutine, which
                        // would stop every timer.
                        try
                        {
                            t.func(t.args);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }
        }

        private static Driver driver;
        private static ulong nextId;

        /// <summary>
        /// delay 秒后调用 func(args)，之后每 interval 秒一次，共 count 次（loop 为真则不停）
        /// </summary>
        public static ulong SetTimer(Func<object[], float> func, object[] args, float delay, float interval, bool loop, int count)
        {
            if (driver == null)
            {
                GameObject go = new GameObject("[TimerController]");
                // Keeps the driver and its timers alive across scene loads.
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<Driver>();
            }
            driver.timers.Add(new Timer { func = func, args = args, wait = delay, interval = interval, loop = loop, count = count });
            // Ids start at 1 and only count calls; Timer records don't store them.
            return ++nextId;
        }

        public static void StopAllTimers()
        {
            if (driver != null)
            {
                driver.timers.Clear();
            }
        }
    }
}
