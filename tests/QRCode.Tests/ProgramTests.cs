/*
 * Runs QRCode.exe under Mono and checks what a user would see: the text it prints, the pictures it
 * writes and the Result.dec file it leaves after decoding. xUnit builds a new instance for every
 * test, so each test gets its own empty temporary working folder, which the constructor creates
 * and Dispose deletes with its contents. Run passes the arguments and returns standard output.
 * Width gives the expected picture width from a version and a module size.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace QRCode.Tests
{
    // Starts QRCode.exe under Mono as a user does, from a working folder of its own.
    public class ProgramTests : IDisposable
    {
        const string Usage = "Usage: QRCode.exe type=encode data=Doe";
        static readonly string AppDir = AppDomain.CurrentDomain.BaseDirectory;
        readonly string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProgramTests()
        {
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        string Run(params string[] args)
        {
            // The arguments are joined with single spaces and not quoted, so an argument that
            // holds a space would reach the program split in two.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDir, "QRCode.exe") + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = work
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before waiting for exit, because a child that fills
                // the redirected pipe would otherwise block while the test waits on it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        // Modules a side of the given version, plus the stand-in's quiet zone of 4 on each side.
        static int Width(int version, int size)
        {
            // A version v symbol is 17 + 4v modules a side, plus 4 quiet modules on each side.
            // Version 2 at size 3 gives (17 + 8 + 8) * 3 = 99 pixels, and the defaults 7 and 4
            // give (17 + 28 + 8) * 4 = 212.
            return (17 + 4 * version + 2 * 4) * size;
        }

        [Theory]
        [InlineData("byte", "Hello=World")]
        [InlineData("alphanumeric", "HELLO")]
        public void EncodeThenDecodeWritesTheTextToResultDec(string encoding, string data)
        {
            // Result.dec is looked for beside the program, not in the working folder, and it is
            // deleted first so that a file from an earlier run cannot pass the check.
            string result = Path.Combine(AppDir, "Result.dec");
            File.Delete(result);
            Directory.CreateDirectory(Path.Combine(work, "Dir"));

            Run("type=encode", "data=" + data, "encoding=" + encoding, "output=Dir/QR.PNG");
            // Exactly one file, named as given with an upper-case extension, must appear in the
            // subfolder.
            Assert.Equal(new[] { "QR.PNG" }, Directory.GetFiles(Path.Combine(work, "Dir")).Select(Path.GetFileName));
            Run("type=decode", "output=Dir/QR.PNG");

            Assert.Equal(data, File.ReadAllText(result));
        }

        [Fact]
        public void EachExtensionWritesItsOwnFormatAndAnotherWritesNone()
        {
            var formats = new[] { ("png", ImageFormat.Png), ("jpg", ImageFormat.Jpeg), ("bmp", ImageFormat.Bmp), ("gif", ImageFormat.Gif) };
            foreach (var (extension, format) in formats)
            {
                Run("type=encode", "data=Doe", "output=qr." + extension);
                using (Image image = Image.FromFile(Path.Combine(work, "qr." + extension)))
                {
                    Assert.Equal(format.Guid, image.RawFormat.Guid);
                }
            }

            // An extension outside png, jpg, bmp and gif must leave no file behind.
            Run("type=encode", "data=Doe", "output=qr.tif");
            Assert.False(File.Exists(Path.Combine(work, "qr.tif")));
        }

        [Fact]
        public void VersionAndSizeSetThePictureWidth()
        {
            Run("type=encode", "data=Doe", "version=2", "size=3", "output=qr.png");
            using (Image image = Image.FromFile(Path.Combine(work, "qr.png")))
            {
                Assert.Equal(Width(2, 3), image.Width);
            }
        }

        [Theory]
        [InlineData("type=encode data=Doe")]
        [InlineData("type=encode output=qr.png")]
        [InlineData("type=print data=Doe output=qr.png")]
        public void MissingOrUnknownArgumentsPrintTheUsageLine(string args)
        {
            Assert.Contains(Usage, Run(args.Split(' ')));
            // No picture may be written when the usage line is printed.
            Assert.Empty(Directory.GetFiles(work));
        }

        [Fact]
        public void InvalidSizeWritesNothingAndInvalidVersionKeepsTheDefault()
        {
            Assert.Contains("Invalid size!", Run("type=encode", "data=Doe", "size=big", "output=size.png"));
            Assert.False(File.Exists(Path.Combine(work, "size.png")));

            Assert.Contains("Invalid version !", Run("type=encode", "data=Doe", "version=big", "output=version.png"));
            // The invalid version still writes a picture, and its width matches version 7 at size
            // 4.
            using (Image image = Image.FromFile(Path.Combine(work, "version.png")))
            {
                Assert.Equal(Width(7, 4), image.Width);
            }
        }

        [Fact]
        public void DecodingAPictureWithoutACodePrintsTheMessage()
        {
            // A plain white picture with no code in it makes the decoder find nothing.
            using (var blank = new Bitmap(60, 60))
            {
                using (Graphics g = Graphics.FromImage(blank))
                {
                    g.Clear(Color.White);
                }
                blank.Save(Path.Combine(work, "blank.png"), ImageFormat.Png);
            }

            Assert.Contains("No QR code was found in the picture.", Run("type=decode", "output=blank.png"));
        }
    }
}
