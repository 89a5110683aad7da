using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Pfim;
using s4pi.ImageResource;

internal class Program
{
    private static void Main(string[] args)
    {
        /// Check if correct aguments were passed in
        if (args.Length < 2)
        {
            Console.WriteLine("Invalid arguments lenght. Using: exe <input_file> <output_file | print>");
            // Exits before args[0] or args[1] are read, since both are indexed below.
            Environment.Exit(1);
        }
        
        /// try to read the input file
        FileStream inputFile = null!;
        try
        {
            // FileMode.Open throws FileNotFoundException when the file is absent, which is the
            // only case reported below.
            inputFile = new FileStream(args[0], FileMode.Open, FileAccess.Read);
        }
        catch (FileNotFoundException e)
        {
            Console.WriteLine(e.Message);
            Environment.Exit(1);
        }
        
        /// Read in RLES and define images
        RLEResource rleFile = new(1, inputFile);
        inputFile.Close();
        IImage image = Pfim.Pfim.FromStream(rleFile.ToDDS());

        /// Copy the pixel data into unmanaged memory for the bitmap
        IntPtr ip = Marshal.AllocHGlobal(image.DataLen);
        Marshal.Copy(image.Data, 0, ip, image.DataLen);

        /// Create bitmap based on IntPtr and dimensions to write to stdout or file
        using (Bitmap bCrossplatform = new(image.Width, image.Height, image.Stride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, ip))
        {
            // "print" is matched exactly and case-sensitively, so any other value is taken as an
            // output path.
            if (args[1] == "print")
            {
                
                using (MemoryStream ms = new())
                {
                    bCrossplatform.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    Console.WriteLine(Convert.ToBase64String(ms.ToArray()));
                }
            }
            else
            {
                try
                {
                    // FileMode.Create overwrites an existing file at this path.
                    using (FileStream outputFile = new(args[1], FileMode.Create))
                    {
                        bCrossplatform.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    Console.WriteLine(e.Message);
                    Environment.Exit(1);
                }
            }
        }

        /// Free up the memory
        Marshal.FreeHGlobal(ip);
    }
}
