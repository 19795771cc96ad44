/*
 * Runs the ExampleParser program end to end. Each test builds source files under its own temporary
 * root, calls the program's entry point in-process while capturing console output, then checks the
 * printed lines and the .xml and .html files written next to each source. The root is deleted
 * recursively on Dispose.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace ExampleParser.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so every test gets a fresh, empty directory.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(root, true);

        private static string Run(params string[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            // The original writer is restored in finally, so a throwing entry point does not leave
            // later tests writing into this StringWriter.
            Console.SetOut(output);
            // The args array is wrapped as the single argument that Main(string[]) expects.
            try { Assembly.Load("ExampleParser").EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        private void Write(string path, string text = "")
        {
            path = Path.Combine(root, path);
            // Parent folders are created first, so nested paths such as "sub/B.fs" can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void NoArgumentPrintsUsage()
        {
            Assert.Equal("usage: ExampleParser <start directory>\n", Run());
        }

        [Fact]
        public void ConvertsCsAndFsFilesInTree()
        {
            Write("A.cs", "var s = \"<a & 'b'>\";\n");
            Write("sub/B.fs", "let x = 1 > 0\nx\n");
            Write("notes.txt");

            var output = Run(root);

            Assert.Contains("Processing A.cs, creating A.xml and A.html\n", output);
            Assert.Contains("Processing B.fs, creating B.xml and B.html\n", output);
            // The XML form escapes apostrophes as &apos;, while the HTML form below keeps them
            // literal. Both escape quotes, ampersands and angle brackets.
            Assert.Equal("<example><code lang=\"cs\">\nvar s = &quot;&lt;a &amp; &apos;b&apos;&gt;&quot;;\n</code></example>\n",
                File.ReadAllText(Path.Combine(root, "A.xml")));
            Assert.Equal("<pre lang=\"cs\">\nvar s = &quot;&lt;a &amp; 'b'&gt;&quot;;\n</pre>\n",
                File.ReadAllText(Path.Combine(root, "A.html")));
            Assert.Equal("<example><code lang=\"fs\">\nlet x = 1 &gt; 0\nx\n</code></example>\n",
                File.ReadAllText(Path.Combine(root, "sub/B.xml")));
            Assert.Equal("<pre lang=\"fs\">\nlet x = 1 &gt; 0\nx\n</pre>\n",
                File.ReadAllText(Path.Combine(root, "sub/B.html")));
            // Root holds A.cs, notes.txt, A.xml and A.html, which makes four files. notes.txt
            // produces no output.
            Assert.Equal(4, Directory.GetFiles(root).Length);
        }

        [Fact]
        public void SkipsExactlyPropertiesBinAndObj()
        {
            Write("Properties/P.cs");
            Write("bin/B.cs");
            Write("obj/O.cs");
            // Folder names are matched by case, so "Bin" is still processed.
            Write("Bin/C.cs");

            Assert.Equal("Processing C.cs, creating C.xml and C.html\n", Run(root));
        }

        [Fact]
        public void MissingStartFolderIsReported()
        {
            var missing = Path.Combine(root, "missing");
            Assert.Equal(missing + " does not exist, skipping.\n", Run(missing));
        }

        [Fact]
        public void UnreadableStartPathIsReported()
        {
            Assert.Matches("^Unable to read , error\n.+\n$", Run(""));
        }

        [Fact]
        public void UnwritableOutputIsReported()
        {
            Write("A.cs");
            // A directory named A.xml blocks the write of that output file.
            Directory.CreateDirectory(Path.Combine(root, "A.xml"));

            Assert.Matches("^error accessing " + Regex.Escape(root) + ", skipping :\n.+\n$", Run(root));
        }
    }
}
