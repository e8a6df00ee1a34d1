/*
 * Wraps HttpWebRequest for simple page fetches and maps small integer and string codes to base
 * addresses and request descriptions. pub_doGET and pub_doPOST both decode the whole response body
 * with the caller's encoding and strip carriage returns, line feeds and tabs. Each returns an
 * empty string when the URL is null or empty or when any exception is thrown, so callers treat an
 * empty result as a failed request. transpf and transpost are pure lookups that give empty or
 * default values for inputs they do not recognize.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace UPassistant.Fade
{
    class BrowserEyes
    {
        /// <summary>
        /// Starts empty; transpost appends it after "roomid=" for both of its modes.
        /// </summary>
        string rid = "";//房间ID
        /// <summary>
        /// Prefix that transpost joins with "ajax/msg" for one mode; it starts empty.
        /// </summary>
        string url = "";//基础URL
        /// <summary>
        /// GET访问指定URL并返回源码
        /// </summary>
        /// <param name="url">指定URL</param>
        /// <param name="_encode">返回页面编码</param>
        public string pub_doGET(string url,  Encoding _encode)
        {
            // Stays empty on every failure path, which is the only error signal callers get.
            string pagesourceEncode = "";
            if (url != null && url != string.Empty)
            {
                try
                {
                    ASCIIEncoding encoding2 = new ASCIIEncoding();
                    byte[] bytes = encoding2.GetBytes("");
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "GET";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // The empty byte array above exists only to give ContentLength a value of 0
                    // for this GET.
                    request.ContentLength = bytes.Length;
                    HttpWebResponse response2 = (HttpWebResponse)request.GetResponse();
                    // The caller's encoding decides how the bytes become text; a mismatch garbles
                    // the page rather than throwing.
                    StreamReader reader = new StreamReader(response2.GetResponseStream(), _encode);
                    string pages = reader.ReadToEnd();
                    // The result is flattened to a single line, e.g. "a\r\n\tb" becomes "ab".
                    pagesourceEncode = pages.Replace("\r", "").Replace("\n", "").Replace("\t", "");
                    HttpStatusCode statusCode2 = response2.StatusCode;
                    reader.Close();
                }
                catch (Exception)
                {
                }
            }
            return pagesourceEncode;
        }

        public string pub_doPOST(string url, string POdata, Encoding _encode)
        {
            string pagesourceEncode = "";
            if (url != null && url != string.Empty)
            {
                try
                {
                    // The form body is encoded with the same encoding later used to decode the
                    // reply, and ContentLength must equal this byte count, not the character
                    // count.
                    byte[] encodeData = _encode.GetBytes(POdata);
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = encodeData.Length;

                    // The request stream is written and closed before GetResponse sends the
                    // request and waits for the reply.
                    Stream sendData = request.GetRequestStream();
                    sendData.Write(encodeData, 0, encodeData.Length);
                    sendData.Close();

                    HttpWebResponse response2 = (HttpWebResponse)request.GetResponse();
                    StreamReader reader = new StreamReader(response2.GetResponseStream(), _encode);
                    string pages = reader.ReadToEnd();
                    // Same single-line flattening as in pub_doGET.
                    pagesourceEncode = pages.Replace("\r", "").Replace("\n", "").Replace("\t", "");
                    HttpStatusCode statusCode2 = response2.StatusCode;
                    reader.Close();
                }
                catch (Exception)
                {
                }
            }
            return pagesourceEncode;
        }

        /// <summary>
        /// 根据平台id返回平台名
        /// </summary>
        /// <param name="pfid"></param>
        /// <returns></returns>
        public string transpf(int pfid)
        {
            string s = "";
            // Ids other than 1 and 2 fall through and return an empty string.
            switch (pfid)
            {
                case 1:
                    s = "http://www.douyutv.com/";
                    break;
                case 2:
                    s = "http://live.bilibili.com/";
                    break;

            }
            return s;
        }
        public postItem transpost(string mode)
        {
            postItem pitem = new postItem();
            // GOP carries the HTTP verb the caller should use; an unmatched mode returns a
            // postItem whose fields keep their defaults.
            switch (mode)
            {
                case "bilibili-dm":
                    pitem.postData = "roomid=" + rid;
                    pitem.postUrl = url + "ajax/msg";
                    pitem.GOP = "POST";
                    break;
                case "panda-dm":
                    pitem.postData = "roomid=" + rid;
                    pitem.postUrl = "http://s.panda.tv/hit";
                    pitem.GOP = "GET";
                    break;
            }
            return pitem;
        }
    }
}
