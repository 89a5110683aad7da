using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

public class ProgramTests
{
    /// 12x4: blocks of op 0 (transparent), op 1 (red, alpha 128), op 2 (blue; RLES: alpha 64)
    private const string RLE2 = "44585435524C45320C00040001000000240000002A000000320000003A0000003C00000004000500060000F800001F00000000000000000000008000000000000000";
    private const string RLES = "44585435524C45530C00040001000000280000002E000000360000003E000000420000004E00000004000500060000F800001F000000000000000000000080004000000000000000000000000000";

    private static string Input(string hex)
    {
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, Convert.FromHexString(hex));
        return path;
    }

    private static (int, string) Run(params string[] args)
    {
        using Process p = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "Program.dll"), .. args]) { RedirectStandardOutput = true })!;
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return (p.ExitCode, output);
    }

    private static void Check(Bitmap b, int blueAlpha)
    {
        Assert.Equal(Color.FromArgb(0, 0, 0, 0), b.GetPixel(1, 1));
        Assert.Equal(Color.FromArgb(128, 255, 0, 0), b.GetPixel(5, 2));
        Assert.Equal(Color.FromArgb(blueAlpha, 0, 0, 255), b.GetPixel(10, 3));
    }

    [Fact]
    public void WritesPngOverExistingFile()
    {
        string output = Path.GetTempFileName();
        Run(Input(RLE2), output);
        Check(new Bitmap(output), 255);
    }

    [Fact]
    public void PrintsPngAsBase64()
    {
        Check(new Bitmap(new MemoryStream(Convert.FromBase64String(Run(Input(RLES), "print").Item2))), 64);
    }

    [Fact]
    public void FailsOnBadArgumentsAndPaths()
    {
        Assert.Equal((1, "Invalid arguments lenght. Using: exe <input_file> <output_file | print>\n"), Run("print"));
        Assert.Equal((1, $"Could not find file '{Path.GetFullPath("missing.rle")}'.\n"), Run("missing.rle", "print"));
        Assert.Equal(1, Run(Input(RLE2), Path.GetTempPath()).Item1);
    }
}
