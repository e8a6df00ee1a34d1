/*
 * Declares the overlay's display modes and the properties and methods that each overlay display
 * mode implements.
 */
namespace UPassistant.ViewModels
{
    /// <summary>
    /// 弹幕显示模式, in the order of ConfigWindow's DMTypeComboBox.
    /// </summary>
    public enum DMTypeEnum
    {
        /// <summary>
        /// Without explicit numbers the values run 0 to 3 in declared order.
        /// </summary>
        DesktopDM,
        MusicList,
        GameDM,
        Null
    }

    /// <summary>
    /// One display mode of the overlay window (danmushow).
    /// </summary>
    public interface IOsd
    {
        double textopt { get; set; }
        int xiaoshi_time { get; set; }
        string hex_color { get; set; }
        int font_size { get; set; }

        void AddDM(string v, bool IsNewNow, DMTypeEnum NowMode);
        void ClearDM();
        int GetDMQCount();
        System.Windows.Media.FontFamily GetNowFont();
        bool GetOFF();
        int GetTt_row();
        void InitDM();
        void SetNowFont(System.Windows.Media.FontFamily NowFont);
        void SetOFF(bool off);
        void SetTimerStart();
        void SetTimerStop();
        void SetTt_row(int row);
        void ShowGroup();
        void ShowOne();
        void TestAndApplication(string FontName, double _textopt);
        void Wait_DMTW();
    }
}
