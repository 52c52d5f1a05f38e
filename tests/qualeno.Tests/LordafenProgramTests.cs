/*
 * These tests run the built program as a separate dotnet process with three arguments (input,
 * mode, output name), then check the files it leaves in its working folder. The mode word picks
 * the behaviour: crc32 writes lower-case hex, SHA3512 writes upper-case hex, and any other word is
 * used as a key to decrypt. A failure writes no output file and instead appends its message to an
 * error log in the working folder. One test calls Crc32.Compute directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace qualeno.Tests
{
    public class LordafenProgramTests
    {
        // Runs the built program as a user does, in a fresh working folder, and returns that folder.
        private static string Run(params string[] args)
        {
            // A new temporary folder per run keeps each run's relative output paths and error log
            // apart from every other test.
            string dir = Directory.CreateTempSubdirectory("qualeno").FullName;
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "qualeno.dll"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            // Waiting for exit makes sure the output is complete before it is read; the exit code
            // is never checked.
            using (var process = Process.Start(start)) process.WaitForExit();
            return dir;
        }

        // heldOpen: this process keeps the input open for reading while the program runs.
        private static string RunOnFile(string content, string mode, bool heldOpen = false)
        {
            string dir = Directory.CreateTempSubdirectory("qualeno-in").FullName;
            string input = Path.Combine(dir, "in.txt");
            File.WriteAllText(input, content);
            // A using over null is allowed, so the handle from OpenRead stays open only when
            // heldOpen is set, until the read below returns.
            using (heldOpen ? File.OpenRead(input) : null)
                return File.ReadAllText(Path.Combine(Run(input, mode, "out.txt"), "out.txt"));
        }

        [Fact]
        public void Crc32ModeWritesLowerCaseHexAndTakesTheModeWordCaseBlind()
        {
            Assert.Equal("cbf43926", RunOnFile("123456789", "crc32"));
            Assert.Equal("cbf43926", RunOnFile("123456789", "CRC32", heldOpen: true));
        }

        [Fact]
        public void Sha3512ModeWritesUpperCaseHex()
        {
            Assert.Equal("B751850B1A57168A5693CD924B6B096E08F621827444F70D884F5D0240D2712E10E116E9192AF3C91A7EC57647E3934057340B4CF408D5A56592F8274EEC53F0",
                RunOnFile("abc", "SHA3512"));
        }

        [Fact]
        public void Sha3512ModeHashesAnUnreadableInputAsEmptyText()
        {
            string dir = Run("missing.txt", "SHA3512", "out.txt");
            Assert.Equal("A69F73CCA23A9AC5C8B567DC185A756E97C982164FE25859E0D1DCC1475C80A615B2123AF1F5F94C11E3E9402C3AC558F500199D95B6D3E301758586281DCD26",
                File.ReadAllText(Path.Combine(dir, "out.txt")));
        }

        [Fact]
        public void AnyOtherModeWordIsAKeyThatDecryptsTheCiphertext()
        {
            // In this mode the first argument is the Base64 text itself, not a file path.
            string dir = Run("/Z96+ThKkRyeo2TXBWYTpiL8qAvan4FUwAZtYQtju38=", "0123456789abcdef", "plain.txt");
            Assert.Equal("Titkos szöveg 123", File.ReadAllText(Path.Combine(dir, "plain.txt")));
        }

        [Fact]
        public void AFailureIsAppendedToTheErrorLogAndWritesNoOutput()
        {
            string dir = Run("not base64!", "0123456789abcdef", "plain.txt");
            Assert.False(File.Exists(Path.Combine(dir, "plain.txt")));
            // The runtime's own message for the same bad input is captured so the log check does
            // not depend on fixed wording.
            string message = Assert.Throws<FormatException>(() => Convert.FromBase64String("not base64!")).Message;
            Assert.Contains(message, File.ReadAllText(Path.Combine(dir, "ifoxtitkositas.txt")));
        }

        [Fact]
        public void Crc32ComputeUsesTheDefaultOrAGivenPolynomial()
        {
            byte[] bytes = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0xCBF43926u, LordafenProgram.Crc32.Compute(bytes));
            Assert.Equal(0xE3069283u, LordafenProgram.Crc32.Compute(0x82F63B78, 0xFFFFFFFF, bytes));
        }
    }
}
