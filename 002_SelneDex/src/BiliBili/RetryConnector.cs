/*
 * Keeps one shared retry coordinator: callers subscribe to CallRetry, then call retry with a
 * count, or with no argument for unlimited attempts, and doTry invokes every subscriber once for
 * each accepted call. While isRetring is true, further retry calls return at once, so setRetryOver
 * must run before the next attempt can start.
 */
using System;
using System.Collections.Generic;
using SelneDex.Runtime;

namespace SelneDex.BiliBili
{
    class RetryConnector
    {
        private static RetryConnector myConnect;

        /// <summary>
        /// 重试计数器
        /// </summary>
        private RetryCounter retrycounter;

        public delegate void callRetry();

        private static callRetry retryHandler;

        //重连委托
        public static event callRetry CallRetry
        {
            // Subscribes without a lock: builds the combined delegate and swaps it in only if
            // retryHandler is unchanged, looping when another thread changed it first.
            add
            {
                callRetry _retry = retryHandler;
                callRetry _r2;
                do
                {
                    _r2 = _retry;
                    callRetry _r3 = (callRetry)Delegate.Combine(_r2, value);
                    _retry = System.Threading.Interlocked.CompareExchange(ref retryHandler, _r3, _r2);
                }
                while (_retry != _r2);
            }
            remove
            {
                callRetry _retry = retryHandler;
                callRetry _r2;
                do
                {
                    _r2 = _retry;
                    callRetry _r3 = (callRetry)Delegate.Remove(_r2, value);
                    _retry = System.Threading.Interlocked.CompareExchange(ref retryHandler, _r3, _r2);
                } while (_retry != _r2);
            }
        }

        /// <summary>
        /// Starts with MaxRetry 3, RetryCount 0 and no attempt in progress.
        /// </summary>
        private RetryConnector()
        {
            StartupHelper.Initialize();
            //New RetryCounter
            retrycounter = new RetryCounter();
            retrycounter.isRetring = false;
            retrycounter.MaxRetry = 3;
            retrycounter.needRetry = true;
            retrycounter.RetryCount = 0;
        }

        /// <summary>
        /// 执行自定义重试次数重连
        /// </summary>
        /// <param name="sum">要重试的次数</param>
        public void retry(int sum)
        {
            //重试正在进行
            if (retrycounter.isRetring) return;

            // Counts below one, such as 0 or -5, fall back to 3.
            if (sum < 1)
                sum = 3;

            this.retrycounter.MaxRetry = sum;

            doTry();
        }

        /// <summary>
        /// 执行无限重试
        /// </summary>
        public void retry()
        {
            //重试正在进行
            if (retrycounter.isRetring) return;

            // -1 marks unlimited; doTry tests for it before comparing counts.
            this.retrycounter.MaxRetry = -1;

            doTry();
        }

        /// <summary>
        /// 执行重试
        /// </summary>
        private void doTry()
        {
            // RetryCount is checked before it is incremented and is not reset here, so with
            // MaxRetry 3 calls pass at counts 0 through 3, four attempts in all. Invoking
            // retryHandler with no subscriber throws NullReferenceException.
            if (retrycounter.MaxRetry == -1 || retrycounter.RetryCount <= retrycounter.MaxRetry)
            {
                retrycounter.isRetring = true;
                retrycounter.RetryCount++;
                //调用
                retryHandler();
            }

        }

        public void setRetryOver()
        {
            // Clears the in-progress flag only while needRetry is true, and also turns needRetry
            // off, so later calls change nothing until it is set true again.
            if (retrycounter.needRetry)
            {
                retrycounter.isRetring = false;
                retrycounter.needRetry = false;
            }
        }

        /// <summary>
        /// 获取生成的实例
        /// </summary>
        /// <returns></returns>
        public static RetryConnector getConnector()
        {
            // Created on the first call; every later call returns the same instance.
            if (myConnect == null)
                myConnect = new RetryConnector();
            return myConnect;
        }
    }

    struct RetryCounter
    {
        public bool needRetry;
        public int RetryCount;
        public int MaxRetry;
        public bool isRetring;
    }
}
