using System;
using System.IO;

namespace ExampleParser
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: ExampleParser <start directory>");
                return;
            }
            // Building a DirectoryInfo does not check that the folder exists; ProcessDirectory
            // reports a folder that is not there.
            DirectoryInfo dir;
            try
            {
                dir = new DirectoryInfo(args[0]);
            }
            catch (Exception e) // this is so bad
            {
                Console.WriteLine("Unable to read " + args[0] + ", error\n" + e.Message);
                return;
            }
            ProcessDirectory(dir);
        }

        private static void ProcessDirectory(DirectoryInfo dir)
        {
            try
            {
                if (!dir.Exists)
                {
                    Console.WriteLine(dir.FullName + " does not exist, skipping.");
                    return;
                }
                // The name match is exact and case-sensitive, so a folder called "Bin" or "OBJ" is
                // still walked.
                if (dir.Name.Equals("Properties") ||
                    dir.Name.Equals("bin") ||
                    dir.Name.Equals("obj")) return;

                var files = dir.GetFiles();
                foreach (var file in files)
                {
                    if (file.Extension.Equals(".cs") || file.Extension.Equals(".fs"))
                    {
                        ProcessFile(file);
                    }
                }
                var dirs = dir.GetDirectories();
                foreach (var d in dirs)
                {
                    ProcessDirectory(d);
                }
            }
            catch (Exception e) // this is so bad
            {
                Console.WriteLine("error accessing " + dir.FullName + ", skipping :\n" + e.Message);
            }
            return;
        }

        private static void ProcessFile(FileInfo file)
        {
            if (!file.Exists) return;
            // The outputs sit next to the source with its extension swapped, so an existing
            // Foo.xml or Foo.html beside Foo.cs is overwritten.
            var xmlFile      = Path.ChangeExtension(file.FullName,  ".xml"); // this is what goes to the file
            var xmlName      = Path.ChangeExtension(file.Name,      ".xml"); // this is just for console output..
            var htmlFile     = Path.ChangeExtension(file.FullName,  ".html"); // and the html
            var htmlName     = Path.ChangeExtension(file.Name,      ".html"); // and the html
            var open_html    = "<pre>"; // little html opening tag
            var open_code    = "<code>"; // little code opening tag
            if (file.Extension.Equals(".cs"))
                open_html = "<pre lang=\"cs\">"; // little html opening tag only for C# ofc
            if (file.Extension.Equals(".fs"))
                open_html = "<pre lang=\"fs\">"; // little html opening tag only for F# ofc
            if (file.Extension.Equals(".cs"))
                open_code = "<code lang=\"cs\">"; // little code opening tag only for C# ofc
            if (file.Extension.Equals(".fs"))
                open_code = "<code lang=\"fs\">"; // little code opening tag only for F# ofc
            using (var reader = file.OpenText())
            using (var writer = new StreamWriter(xmlFile))
            using (var hwriter = new StreamWriter(htmlFile))
            {
                Console.WriteLine("Processing " + file.Name + ", creating " + xmlName + " and " + htmlName);
                // Write rather than WriteLine keeps <example> and the opening code tag on one
                // line, while each source line comes out on a line of its own.
                writer.Write("<example>"); // open the xml example tags
                writer.WriteLine(open_code); // open the code tags
                hwriter.WriteLine(open_html); // open the html
                
                var currentLine = reader.ReadLine();

                while (currentLine != null)
                {
                    // Ampersands are escaped first; done later, it would turn the entities
                    // produced by the other replacements into &amp;lt; and similar.
                    currentLine = currentLine.Replace("&", "&amp;");
                    currentLine = currentLine.Replace("\"", "&quot;");
                    currentLine = currentLine.Replace("<", "&lt;");
                    currentLine = currentLine.Replace(">", "&gt;");
                    hwriter.WriteLine(currentLine);
                    // The apostrophe is escaped only after the HTML line is written, so the XML
                    // copy gets &apos; while the HTML copy keeps plain quotes.
                    currentLine = currentLine.Replace("'", "&apos;");
                    writer.WriteLine(currentLine);
                    currentLine = reader.ReadLine();
                }
                writer.WriteLine("</code></example>"); // close the example
                hwriter.WriteLine("</pre>"); // close the html
            }
        }
    }
}
