/*
 * Sorts chat command text into a command kind and pulls out its argument. RQM_CMD builds one
 * anchored regex per command from the user prefix, the admin prefix and a separator character.
 * GetFuncCode tests these in a fixed order and returns the first kind that matches. A caller then
 * passes that kind back into GetMatchValueOne, which runs the same regex again to take capture
 * group 1.
 */
using System.Text.RegularExpressions;

namespace UPassistant.Models
{
    /// <summary>
    /// 处理弹幕指令
    /// </summary>
    abstract public class CMDClass
    {
        public class RQM_CMD
        {
            public enum Ptr
            {
                RequestMusic,
                AdminCutMusic,  //代替秘书切歌
                CancelMusic,
                AdminDeleteMusic,
                AdminCallRobot, //管理员要求秘书机器人上车
                None
            }

            private Regex ex;           //普通用户
            private Regex adminex;      //房管
            private Regex cancel;
            private Regex admindl;
            private Regex adminrb;      //阿Q上车控制

            /// <summary>
            /// spt and adminspt go into the pattern unescaped, so any regex metacharacters in them
            /// act as pattern syntax. With the defaults the user pattern is "^233 (.*)?" and the
            /// delete pattern is "^666 删歌(.*)?".
            /// </summary>
            public RQM_CMD(char spc = ' ', string spt = "233", string adminspt = "666")
            {
                this.ex = new Regex(string.Concat("^", spt, spc.ToString(), "(.*)?"));
                this.adminex = new Regex(string.Concat("^", adminspt, spc.ToString(), "切歌.*?"));
                this.admindl = new Regex(string.Concat("^", adminspt, spc.ToString(), "删歌(.*)?"));
                // "车?" makes the last character optional, so "666 开" matches as well as "666 开车".
                this.adminrb = new Regex(string.Concat("^", adminspt, spc.ToString(), "开车?"));
                this.cancel = new Regex("^取消点歌.*?");
            }

            public Ptr GetFuncCode(string text)
            {

                // Order decides ties: if spt equals adminspt, "666 切歌" is matched by ex first and
                // returns RequestMusic, not AdminCutMusic.
                if (cancel.IsMatch(text))
                {
                    return Ptr.CancelMusic;
                }
                else if (ex.IsMatch(text))
                {
                    return Ptr.RequestMusic;
                }
                else if (adminex.IsMatch(text))
                {
                    return Ptr.AdminCutMusic;
                }
                else if (admindl.IsMatch(text))
                {
                    return Ptr.AdminDeleteMusic;
                }
                else if (adminrb.IsMatch(text))
                {
                    return Ptr.AdminCallRobot;
                }
                return Ptr.None;
            }

            /// <summary>
            /// Only RequestMusic and AdminDeleteMusic produce a value; other kinds give an empty
            /// string. With defaults, "233 晴天" gives "晴天", and text that does not match gives an
            /// empty group value.
            /// </summary>
            public string GetMatchValueOne(Ptr ExPtr, string text)
            {
                string ret = string.Empty;
                if (ExPtr == Ptr.RequestMusic)
                {
                    ret = ex.Match(text).Groups[1].Value;
                }

                if (ExPtr == Ptr.AdminDeleteMusic)
                {
                    ret = admindl.Match(text).Groups[1].Value;
                }
                return ret;
            }

        }
        public class Action
        {
            //是否响应命令交给UC
            public void GetFuncCode()
            {
            }
        }
    }
}
