/*
 * Builds one command string from a header template (font, size, background colour, line count)
 * plus one colour-prefixed line per input string. Per-row rules registered beforehand are stored
 * and applied by row index when execute runs.
 */
using System;
using System.Collections.Generic;

namespace InnerGame.Model
{
    public class DefaultFormater : IFormater
    {
        /// <summary>
        /// Find returns the first entry for a row, so earlier rules win, and entries persist across
        /// execute calls.
        /// </summary>
        List<MsgInfo> messages;
        string message;
        string fontStyle;
        int fontSize;
        string fontColor;

        public DefaultFormater()
        {
            fontStyle = "Microsoft YaHei";
            fontSize = 15;
            fontColor = "#FFFFFFFF";

            messages = new List<MsgInfo>();
            initMsg();
        }

        void initMsg()
        {
            // Placeholders filled in execute: {0} font style, {1} size, {2} background colour, {3}
            // number of input lines.
            message = "Set|{0}|400|0|{1}|#FFFFFFFF|8|400|0.0046875|0.301851851851852|full_screen_background.png|1|{2}|1|1|#{3}#\r\n";
        }

        public void replaceText(string msg, int row)
        {
            // The current font colour is captured here, so a later setColor(string) does not
            // affect this row.
            messages.Add(new MsgInfo { message = fontColor + "#" + msg, row = row, isReplace = true });
        }

        public string execute(string[] msg)
        {
            initMsg();
            if (msg.Length < 1)
            {
                return "";
            }
            for (int i = 0; i < msg.Length; i++)
            {
                string m = msg[i];
                try
                {
                    // Rows are zero-based indexes into msg; with no match, Find returns a default
                    // MsgInfo whose isReplace is false.
                    MsgInfo mif = messages.Find(s => s.row.Equals(i));
                    if (mif.isReplace)
                    {
                        // A colour-range entry holds "colour#*_", so the input line fills the
                        // marker; replaceText entries have no marker and output their stored text.
                        m = mif.message.Replace("*_", msg[i]);
                        message += m + "\r\n";
                        continue;
                    }
                }
                catch (ArgumentNullException e)
                {
                    //NO-ERROR
                }
                message += fontColor + "#" + m + "\r\n";
            }
            message = string.Format(message, fontStyle, fontSize, "#7f1E1E1E", msg.Length);
            return message;
        }

        public void setColor(string hexColor)
        {
            fontColor = hexColor;
        }

        public void setColor(string hexColor, int startRow, int endRow)
        {
            // Adds one entry per row from startRow to endRow inclusive, for example 1..3 gives
            // rows 1, 2 and 3.
            for (; endRow >= startRow; startRow++)
            {
                messages.Add(new MsgInfo { message = hexColor + "#*_", isReplace = true, row = startRow });
            }
        }

        public void setFont(string fontStyle, int fontSize, string fontColor)
        {
            this.fontStyle = fontStyle;
            this.fontSize = fontSize;
            this.fontColor = fontColor;
        }

        public void setHr(int row)
        {
            string hr = "---------------------";
            messages.Add(new MsgInfo { isReplace = false, message = hr, row = row });
        }
    }

}
