using SelneDex;

namespace UPassistant.Models.NewCloud
{
    /// <summary>
    /// What the cloud side needs of the main window.
    /// </summary>
    public interface IUPCSUser
    {
        void SendDMToCloud(DanmuInfo danmu);
        void ConnectToCloud();
    }
}
