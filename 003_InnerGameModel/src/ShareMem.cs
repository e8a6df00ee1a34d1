using System;
using System.IO.MemoryMappedFiles;
using System.Text;
using InnerGame.Model;

namespace InnerGame
{
    /// <summary>
    /// 共享内存: the named memory the in-game overlay reads. It holds the formatted text as UTF-8
    /// bytes ending in a NUL byte, the rest of the memory zero, so a reader in another process
    /// decodes it as a NUL-terminated UTF-8 string.
    /// </summary>
    public class ShareMem
    {
        /// <summary>
        /// True once Init opened the memory.
        /// </summary>
        public bool isStarted;

        private MemoryMappedFile mmf;
        private MemoryMappedViewAccessor view;
        private int size;

        /// <summary>
        /// 打开或创建共享内存
        /// </summary>
        public void Init(string name, int size)
        {
            try
            {
                this.size = size;
                mmf = MemoryMappedFile.CreateOrOpen(name, size);
                view = mmf.CreateViewAccessor(0, size);
                isStarted = true;
            }
            catch (Exception ex)
            {
                isStarted = false;
            }
        }

        /// <summary>
        /// 写入格式化后的行 (what the formatter makes of the lines, cut to fit the memory)
        /// </summary>
        public void writeLines(IFormater formater, string[] lines)
        {
            write(Encoding.UTF8.GetBytes(formater.execute(lines)));
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void clearLines()
        {
            write(new byte[0]);
        }

        private void write(byte[] text)
        {
            byte[] all = new byte[size];
            Array.Copy(text, all, Math.Min(text.Length, size - 1));
            view.WriteArray(0, all, 0, size);
            view.Flush();
        }
    }
}
