// Stand-in for altatecDraw.exe, the outside drawing program that SampleChart starts on a
// double-click. It takes "/{data file}/{picture file}/{r when read-only}/{width}/{height}//{user}/{password}".
// Unless read-only, it writes a JPEG of the given size (a frame with the size written in it) to
// the picture file, and writes the data file: the bytes it was given with a mark of its own added.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace altatecDraw
{
    static class Program
    {
        static int Main(string[] args)
        {
            string arg = string.Join(" ", args);
            // The last six fields (read-only flag, width, height, an empty field, user, password)
            // hold no '/', so they are taken from the right; what is left is "/{data}/{picture}".
            List<string> tail = new List<string>();
            for (int i = 0; i < 6; i++)
            {
                int slash = arg.LastIndexOf('/');
                if (slash < 0) return 1;
                tail.Insert(0, arg.Substring(slash + 1));
                arg = arg.Substring(0, slash);
            }
            // Both files lie in one folder (SampleChart puts them there), so each path holds half of
            // the remaining '/' separators.
            string[] parts = arg.Substring(1).Split('/');
            int half = parts.Length / 2;
            string dataFile = string.Join("/", parts, 0, half);
            string pictureFile = string.Join("/", parts, half, parts.Length - half);
            if (tail[0] == "r") return 0;
            int width = Math.Max(1, int.Parse(tail[1]));
            int height = Math.Max(1, int.Parse(tail[2]));

            using (Bitmap bmp = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Blue, 0, 0, width - 1, height - 1);
                g.DrawString(width + "x" + height, font, Brushes.Blue, 4, 4);
                bmp.Save(pictureFile, ImageFormat.Jpeg);
            }
            byte[] given = File.Exists(dataFile) ? File.ReadAllBytes(dataFile) : new byte[0];
            byte[] mark = Encoding.UTF8.GetBytes("altatecDraw " + width + "x" + height + "\n");
            byte[] data = new byte[given.Length + mark.Length];
            given.CopyTo(data, 0);
            mark.CopyTo(data, given.Length);
            File.WriteAllBytes(dataFile, data);
            return 0;
        }
    }
}
