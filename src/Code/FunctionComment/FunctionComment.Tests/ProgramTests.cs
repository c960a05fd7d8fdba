using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace FunctionComment.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// The executable is expected next to the test assembly.
        /// </summary>
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FunctionComment.exe");
        /// <summary>
        /// xUnit creates a new instance per test, so every test gets a fresh random folder.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// 像µVision那样启动FunctionComment.exe, 返回其输出。
        /// </summary>
        private static string Run(string exe, params string[] args)
        {
            // Each argument is wrapped in double quotes so that a path with spaces stays one
            // argument.
            var info = new ProcessStartInfo(exe, string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                // Shell execution must be off for standard output to be redirected.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process process = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking the child.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void CommentsFunctionAfterLine()
        {
            string file = Path.Combine(dir, "a.c");
            string before = "#include \"a.h\"\n\nint count;\n";
            string function = "static void\nsetNames(char **names,\n\tint  n)\n{\n}\n\nvoid tick(void)\n{\n}\n";
            File.WriteAllText(file, before + function);

            Run(Exe, file, "3");
            // The first byte must still be '#', so no byte order mark was added.
            Assert.Equal((byte)'#', File.ReadAllBytes(file)[0]);
            string text = File.ReadAllText(file).Replace("\r\n", "\n");
            Assert.StartsWith(before + "/*", text);
            Assert.EndsWith("*/\n" + function, text);
            string comment = text.Substring(before.Length, text.Length - before.Length - function.Length);
            Assert.Contains(": setNames\n", comment);
            Assert.Contains(" names: [输入/出]", comment);
            Assert.Contains(" n: [输入/出]", comment);
            Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd"), comment);

            // The value passed is the 1-based number of the closing brace above the blank line,
            // yet the expected block still sits directly above tick.
            int blankLine = Array.IndexOf(text.Split('\n'), "void tick(void)") - 1;
            Run(Exe, file, blankLine.ToString());
            text = File.ReadAllText(file).Replace("\r\n", "\n");
            // [^/]* keeps each match inside one comment block, and "None" stands for a function
            // with no parameters.
            Assert.Matches(@"\}\n\n/\*[^/]*: tick\n[^/]*: None\n[^/]*\*/\nvoid tick\(void\)\n\{\n\}\n$", text);
        }

        [Fact]
        public void RefusesWithoutArgumentsFileOrTemplate()
        {
            string file = Path.Combine(dir, "a.c");
            File.WriteAllText(file, "void tick(void)\n{\n}\n");
            // A lone copy has no function.c template beside it, which triggers the template error.
            string alone = Path.Combine(dir, "FunctionComment.exe");
            File.Copy(Exe, alone);

            Assert.Contains("参数错误, 参数1为!E, 参数2为~E", Run(Exe));
            Assert.Contains("未能获取到文件路径", Run(Exe, Path.Combine(dir, "none.c"), "0"));
            Assert.Contains("模板文件[" + Path.Combine(dir, "function.c") + "]未找到", Run(alone, file, "0"));
            // Neither failure may change the source file or create the missing one.
            Assert.Equal("void tick(void)\n{\n}\n", File.ReadAllText(file));
            Assert.False(File.Exists(Path.Combine(dir, "none.c")));
        }

        [Theory]
        [InlineData(1200)]
        [InlineData(1201)]
        [InlineData(65001)]
        public void KeepsEncoding(int codePage)
        {
            Encoding encoding = Encoding.GetEncoding(codePage);
            string file = Path.Combine(dir, "a.c");
            File.WriteAllText(file, "#include \"a.h\"\n// 中文\nint add(int a, int b)\n{\n}\n", encoding);

            Run(Exe, file, "2");
            byte[] bytes = File.ReadAllBytes(file);
            byte[] mark = encoding.GetPreamble();
            Assert.Equal(mark, bytes.Take(mark.Length));
            string text = encoding.GetString(bytes, mark.Length, bytes.Length - mark.Length).Replace("\r\n", "\n");
            Assert.Matches(@"^#include ""a.h""\n// 中文\n/\*[^{]*: add\n[^{]*\*/\nint add\(int a, int b\)\n\{\n\}\n$", text);
        }
    }
}
