/*
 * Declares the formatter contract and MsgInfo, the per-row rule record that DefaultFormater
 * stores.
 */
namespace InnerGame.Model
{
    public interface IFormater
    {
        /// <summary>
        /// 新开一行并添加水平线
        /// </summary>
        void setHr(int row);
        void setFont(string fontStyle, int fontSize, string fontColor);
        void setColor(string hexColor);
        void setColor(string hexColor, int startRow, int endRow);
        void replaceText(string msg, int row);
        string execute(string[] msg);
    }
    /// <summary>
    /// When isReplace is set, execute outputs this rule's message instead of the input line.
    /// </summary>
    public struct MsgInfo
    {
        public string message;
        public int row;
        public bool isReplace;
    }

}
