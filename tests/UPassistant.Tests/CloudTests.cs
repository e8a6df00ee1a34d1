/*
 * Tests UpcsClient against the cloud socket of the StandIn server, on its port plus two, and reads
 * sign-in answers through the HTMLDocumentClass of the mshtml stub. The cloud server prints each
 * line it reads, with "cloud message: " before lines that start with "{" and "cloud heartbeat: "
 * before the rest. The tests look for those printouts with Printed. POST cloud/drop closes every
 * cloud connection the server holds, so the client sees a drop it did not ask for.
 */
using System.Net;
using System.Text;
using System.Threading;
using mshtml;
using SelneDex;
using UPassistant.CloudLib;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// The cloud client and the sign-in answers, against the stand-in.
    /// </summary>
    [Collection("StandIn")]
    public class CloudTests
    {
        private readonly StandIn standIn;

        public CloudTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>
        /// Base is followed directly by the path, so paths are given without a leading slash.
        /// </summary>
        private string Post(string path, string form)
        {
            using (WebClient web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return web.UploadString(standIn.Base + path, form);
            }
        }

        [Fact]
        public void Heartbeat_and_comments_reach_the_cloud_and_a_drop_is_reported()
        {
            // Each test uses its own heartbeat text so that Printed matches this test's connection
            // and not one opened by another test on the same server.
            UpcsClient client = new UpcsClient(new CloudConfig { sIp = IPAddress.Loopback, port = standIn.Port + 2, heartBeat = "SELVOTIA" });
            ManualResetEventSlim dropped = new ManualResetEventSlim();
            client.Socket_Disconnected += (s, e) => dropped.Set();
            client.Connect();

            Assert.True(standIn.Printed("cloud heartbeat: SELVOTIA"));
            Assert.True(client.IsConnected);
            client.SendMessage(new DanmuInfo { nickname = "小明", logtext = "云端见", type = "danmu" });
            Assert.True(standIn.Printed("cloud message: {\"nickname\":\"小明\",\"logtext\":\"云端见\""));

            // The server closes its side, so Socket_Disconnected has to come from the client
            // noticing the closed socket; the wait allows up to 5 s.
            Post("cloud/drop", "");
            Assert.True(dropped.Wait(5000));
            Assert.False(client.IsConnected);
        }

        [Fact]
        public void Disconnect_raises_no_drop()
        {
            UpcsClient client = new UpcsClient(new CloudConfig { sIp = IPAddress.Loopback, port = standIn.Port + 2, heartBeat = "HB-DISCONNECT" });
            bool dropped = false;
            client.Socket_Disconnected += (s, e) => dropped = true;
            client.Connect();
            Assert.True(standIn.Printed("cloud heartbeat: HB-DISCONNECT"));

            client.Disconnect();
            // The pause gives a late Socket_Disconnected time to fire before the test asserts that
            // none was raised.
            Thread.Sleep(500);
            Assert.False(dropped);
            Assert.False(client.IsConnected);
        }

        [Fact]
        public void Sign_in_answers_parse_as_the_login_control_reads_them()
        {
            IHTMLDocument2 right = new HTMLDocumentClass();
            // The answer is read the way the login control reads it: written into the document,
            // then looked up by id.
            right.write(Post("ucenter/softwareapi/do_soft_login.html", "username=xiaoming&password=123456"));
            IHTMLDocument2 wrong = new HTMLDocumentClass();
            wrong.write(Post("ucenter/softwareapi/do_soft_login.html", "username=xiaoming&password=000000"));

            // Expects the account line for xiaoming to carry the access id AC-1001; the cast is
            // needed because IHTMLDocument2 here declares only write.
            Assert.Equal("AC-1001", ((HTMLDocumentClass)right).getElementById("sec_content").innerHTML);
            Assert.Equal("true", ((HTMLDocumentClass)right).getElementById("accept_content").innerHTML);
            // The page for a wrong password has no sec_content element, so getElementById returns
            // null.
            Assert.Null(((HTMLDocumentClass)wrong).getElementById("sec_content"));
        }
    }
}
