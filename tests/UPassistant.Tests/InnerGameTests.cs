/*
 * Checks the overlay text that DefaultFormater builds and that ShareMem puts into a named
 * shared-memory block. The formatter tests pin the exact output: a "Set|" header line, then one
 * "#colour#text" line per row, each ending in "\r\n". The ShareMem test writes through one handle
 * and reads back through a second one, so it sees exactly what another process would see.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Text;
using InnerGame;
using InnerGame.Model;
using Xunit;

namespace UPassistant.Tests
{
    /// <summary>
    /// The in-game overlay text, formatted as INGAMEShow hands it to the shared memory.
    /// </summary>
    public class InnerGameTests
    {
        [Fact]
        public void Execute_formats_rows_with_queued_colours()
        {
            // Rows are indexed from 0, with "head" at index 0. setColor paints rows 1 and 2 ("a",
            // "b") green, and every other row keeps the font colour #FFFF0000. replaceText swaps
            // row 4 ("d") for its text.
            IFormater formater = new DefaultFormater();
            formater.setFont("微软雅黑", 20, "#FFFF0000");
            formater.setColor("#FF00FF00", 1, 2);
            formater.setHr(3);
            formater.replaceText("固定", 4);

            string text = formater.execute(new[] { "head", "a", "b", "c", "d", "e" });

            Assert.Equal(
                "Set|微软雅黑|400|0|20|#FFFFFFFF|8|400|0.0046875|0.301851851851852|full_screen_background.png|1|#7f1E1E1E|1|1|#6#\r\n" +
                "#FFFF0000#head\r\n#FF00FF00#a\r\n#FF00FF00#b\r\n#FFFF0000#c\r\n#FFFF0000#固定\r\n#FFFF0000#e\r\n", text);
        }

        [Fact]
        public void Execute_of_no_rows_is_empty()
        {
            // With no rows there is not even a header line, so the result is the empty string.
            Assert.Equal("", new DefaultFormater().execute(new string[0]));
        }

        /// <summary>
        /// The text in the named memory, read from a second opening as the overlay reads it.
        /// </summary>
        private static string Read(string name)
        {
            using (MemoryMappedFile reader = MemoryMappedFile.OpenExisting(name))
            using (MemoryMappedViewAccessor view = reader.CreateViewAccessor(0, 2048))
            {
                // Reads the whole 2048-byte block and decodes UTF-8 only up to the first zero
                // byte. A shorter write must therefore leave a zero after its text, or the end of
                // an older, longer text would show through.
                byte[] all = new byte[2048];
                view.ReadArray(0, all, 0, all.Length);
                return Encoding.UTF8.GetString(all, 0, Array.IndexOf(all, (byte)0));
            }
        }

        [Fact]
        public void ShareMem_holds_the_formatted_lines_until_replaced_or_cleared()
        {
            // A fresh GUID makes the mapping name unique, so this run cannot open a block left
            // behind by another run.
            string name = "UPassistantTest" + Guid.NewGuid().ToString("N");
            ShareMem mem = new ShareMem();
            mem.Init(name, 2048);
            Assert.True(mem.isStarted);

            mem.writeLines(new DefaultFormater(), new[] { "【人数：888】", "小明:主播好", "小红:赠送 辣条 x3" });
            Assert.Equal(new DefaultFormater().execute(new[] { "【人数：888】", "小明:主播好", "小红:赠送 辣条 x3" }), Read(name));

            // The second write is much shorter than the first, which checks that nothing of the
            // first text remains readable.
            mem.writeLines(new DefaultFormater(), new[] { "短" });
            Assert.Equal(new DefaultFormater().execute(new[] { "短" }), Read(name));

            mem.clearLines();
            Assert.Equal("", Read(name));
        }
    }
}
