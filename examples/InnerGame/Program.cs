using System;
using System.IO.MemoryMappedFiles;
using System.Text;
using InnerGame;
using InnerGame.Model;

namespace InnerGameExample
{
    /// <summary>
    /// Writes the lines given on the command line into the overlay's shared memory, then reads the
    /// memory back from a second opening by name, as the game's overlay does, and prints it.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            ShareMem mem = new ShareMem();
            mem.Init("ForObsAPPCSWrite", 2048);
            if (!mem.isStarted)
            {
                Console.Error.WriteLine("the shared memory could not be opened");
                return;
            }
            mem.writeLines(new DefaultFormater(), args);

            using (MemoryMappedFile reader = MemoryMappedFile.OpenExisting("ForObsAPPCSWrite"))
            using (MemoryMappedViewStream view = reader.CreateViewStream(0, 2048))
            {
                byte[] all = new byte[2048];
                view.Read(all, 0, all.Length);
                int end = Array.IndexOf(all, (byte)0);
                Console.Write(Encoding.UTF8.GetString(all, 0, end < 0 ? all.Length : end));
            }
        }
    }
}
