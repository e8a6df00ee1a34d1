/*
 * Runs LiveDanmuClient against the StandIn server's room 123. Each test starts the client, drives
 * the room through HTTP posts (a comment, a gift or a dropped connection), then waits on events
 * for the results. The "StandIn" collection gives these tests the same server process as the song
 * tests and keeps them from running in parallel with them, since both classes write conf.ini.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using SelneDex;
using SelneDex.BiliBili;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// The comment engine against the stand-in live room (room 123, fans 4321, popularity 888).
    /// </summary>
    [Collection("StandIn")]
    public class LiveDanmuClientTests : IDisposable
    {
        private readonly StandIn standIn;
        private readonly LiveDanmuClient client = new LiveDanmuClient();
        private readonly BlockingCollection<DanmuInfo> received = new BlockingCollection<DanmuInfo>();

        public LiveDanmuClientTests(StandIn standIn)
        {
            this.standIn = standIn;
            // Points the client's LiveApi setting in conf.ini at the StandIn port; this must be
            // done before Start.
            IniHelper.WriteIniKeys("user", "LiveApi", "http://127.0.0.1:" + standIn.Port, AppDomain.CurrentDomain.BaseDirectory + "conf.ini");
            // Leaves out "system" entries, so Next only returns comments and gifts, in the order
            // they arrived.
            client.ReceivedDanmu += info => { if (info.type != "system") received.Add(info); };
        }

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so every test gets
        /// its own client and ends with it stopped.
        /// </summary>
        public void Dispose()
        {
            client.Stop();
        }

        private void Post(string what, string form)
        {
            using (WebClient web = new WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                // The endpoint is room/123/<what>; for example "danmu" makes the server push a
                // comment and "drop" makes it cut the connection.
                web.UploadString(standIn.Base + "room/123/" + what, form);
            }
        }

        /// <summary>
        /// Starts the client and waits until the stand-in has it joined (its heartbeat reply came).
        /// </summary>
        private void Connect()
        {
            ManualResetEventSlim joined = new ManualResetEventSlim();
            client.RPCHasChanged += rpc => joined.Set();
            client.Start("123");
            // Fails the test if no popularity update arrives within 10 seconds.
            Assert.True(joined.Wait(10000), "no heartbeat reply");
        }

        private DanmuInfo Next()
        {
            DanmuInfo info;
            // Waits up to 10 seconds for the next queued item.
            Assert.True(received.TryTake(out info, 10000), "nothing arrived");
            return info;
        }

        [Fact]
        public void Comments_and_gifts_arrive_as_DanmuInfo()
        {
            Connect();
            Post("danmu", "nickname=小明&text=主播好");
            Post("gift", "nickname=小红&gift=辣条&num=3");

            DanmuInfo comment = Next(), gift = Next();
            Assert.Equal(new[] { "小明", "主播好", "danmu" }, new[] { comment.nickname, comment.logtext, comment.type });
            // A gift's logtext is built from the gift name and the count, giving "赠送 辣条 x3".
            Assert.Equal(new[] { "小红", "赠送 辣条 x3", "gift" }, new[] { gift.nickname, gift.logtext, gift.type });
        }

        [Fact]
        public void Popularity_and_fans_come_from_the_room()
        {
            int rpc = 0;
            // Registered before Connect, so it records the value that the join itself reports
            // (888).
            client.RPCHasChanged += r => rpc = r;
            Connect();

            Assert.Equal(888, rpc);
            Assert.Equal(888, client.RoomPeopleCount);
            Assert.Equal(4321, client.GetRoomFans());
        }

        [Fact]
        public void Reconnects_after_a_drop_and_receives_again()
        {
            Connect();
            ManualResetEventSlim dropped = new ManualResetEventSlim(), rejoined = new ManualResetEventSlim();
            client.ReceivedDanmu += info =>
            {
                // "已连接" only counts once "连接中断" has been seen. That way the signal marks a
                // reconnect after the drop, not any earlier connect message.
                if (info.logtext.StartsWith("连接中断")) dropped.Set();
                else if (dropped.IsSet && info.logtext.StartsWith("已连接")) rejoined.Set();
            };
            Post("drop", "");

            Assert.True(rejoined.Wait(10000), "no reconnect");
            Post("danmu", "nickname=小明&text=又见面了");
            Assert.Equal("又见面了", Next().logtext);
            // After the reconnect the client still reports itself in process.
            Assert.True(client.InProcess);
        }

        [Fact]
        public void Nothing_arrives_after_Stop()
        {
            Connect();
            client.Stop();
            Post("danmu", "nickname=小明&text=还在吗");

            Assert.False(client.InProcess);
            DanmuInfo info;
            // A one-second wait with nothing queued shows that Stop stopped delivery.
            Assert.False(received.TryTake(out info, 1000));
        }
    }
}
