/*
 * Queues spoken announcements of chat messages and plays them one at a time through the Windows
 * SAPI.SpVoice COM object, bound late through dynamic. Speak enqueues a message and, when nothing
 * is playing, starts the first item through an asynchronous delegate call. SpeekCallBack then
 * dequeues the next item after each one finishes and clears the busy flag once the queue is empty.
 * Switch gates only new input, while Stop empties the queue.
 */
using System;
using System.Collections.Generic;



namespace UPassistant.Fade
{
    public class TTS
    {
        private const string HuiHui = "Micrsoft HUihui Desktop";
        private const string Zira = "Micrsoft Zira Desktop";
        /// <summary>
        /// Late-bound COM voice, so members such as Speak, Rate and Volume are resolved at run time
        /// and a wrong name fails only when it is called.
        /// </summary>
        private dynamic spVoice;
        private BGJ _bgj;
        /// <summary>
        /// 语音播报是否繁忙
        /// </summary>
        private bool IsON = false;

        /// <summary>
        /// 是否开启机械娘
        /// </summary>
        public bool Switch = true;
        /// <summary>
        /// 队列
        /// </summary>
        private Queue<string> ttsas = new Queue<string>();

        /// <summary>
        /// 绑定默认语音
        /// </summary>
        public TTS()
        {
            Type t = Type.GetTypeFromProgID("SAPI.SpVoice");
            spVoice = Activator.CreateInstance(t);
            spVoice.Rate = 0;
        }

        /// <summary>
        /// 语音播报
        /// </summary>
        /// <param name="msg"></param>
        private void _speak(string msg)
        {
            spVoice.Speak(msg);
        }


        /// <summary>
        /// 异步播报
        /// </summary>
        /// <param name="h_text"></param>
        /// <param name="u_nickname"></param>
        public void Speak(string h_text="", string u_nickname="隐藏BOSS")
        {
            if (Switch)
            {
                // Trim removes any of the listed characters from both ends, not the prefix as a
                // whole: "昵称：Tom" and "弹幕：hello" give "Tom说hello".
                string msg = u_nickname.Trim("昵称：".ToCharArray()) + "说" + h_text.Trim("弹幕：".ToCharArray());
                ttsas.Enqueue(msg);
                if (!IsON)
                {
                    _bgj = new BGJ(_speak);
                    // BeginInvoke runs _speak asynchronously, so Speak returns at once and
                    // SpeekCallBack continues the chain.
                    _bgj.BeginInvoke(ttsas.Dequeue(), new AsyncCallback(SpeekCallBack), null);
                    IsON = true;
                }
            }
        }

        private void SpeekCallBack(IAsyncResult ar)
        {

            if (ttsas.Count > 0)
            {
                string msg = ttsas.Dequeue();
                // Reuses the delegate created in Speak; each finished sentence starts exactly one
                // next sentence, which keeps playback sequential.
                _bgj.BeginInvoke(msg, new AsyncCallback(SpeekCallBack), null);
            }
            else
            {
                IsON = false;
            }

        }
        /// <summary>
        /// 停止播报
        /// </summary>
        public void Stop()
        {
            ttsas.Clear();
            // With the queue cleared, the next callback finds nothing left and ends the chain once
            // the current sentence is done.
            IsON = false;
        }

        /// <summary>
        /// 音量设置
        /// </summary>
        /// <param name="vol">0=小 16=标准 32=大</param>
        /// <returns></returns>
        public void SetVol(int vol)
        {
            spVoice.Volume = vol;
        }

        /// <summary>
        /// 播报速度设置
        /// </summary>
        /// <param name="rate">-10到+10</param>
        /// <returns></returns>
        public void SetRate(int rate)
        {
            spVoice.Rate = rate;
        }

        /// <summary>
        /// 播报代理
        /// </summary>
        /// <param name="h_text"></param>
        delegate void BGJ(string h_text);
    }

}
