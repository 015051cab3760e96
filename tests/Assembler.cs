using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Runs the program's own entry point (Driver.Main) in a fresh folder and reads what it wrote.
    /// </summary>
    public class Assembler
    {
        public string Dir = Directory.CreateTempSubdirectory("asm").FullName;
        public string Output = "";
        public int ExitCode;

        public string PathOf(string name) => Path.Combine(Dir, name);

        public Assembler File(string name, string text)
        {
            System.IO.File.WriteAllText(PathOf(name), text);
            return this;
        }

        public Assembler File(string name, byte[] data)
        {
            System.IO.File.WriteAllBytes(PathOf(name), data);
            return this;
        }

        public byte[] Read(string name) => System.IO.File.ReadAllBytes(PathOf(name));

        public Assembler Run(params string[] args)
        {
            var console = Console.Out;
            var text = new StringWriter();
            string cwd = Environment.CurrentDirectory;
            Console.SetOut(text);
            Environment.ExitCode = 0;
            Environment.CurrentDirectory = Dir;
            try
            {
                typeof(App.Tokenizer).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Console.SetOut(console);
            }
            Output = text.ToString();
            ExitCode = Environment.ExitCode;
            Environment.ExitCode = 0;
            return this;
        }

        /// <summary>
        /// Assembles source as prog.asm into prog.bin and gives the bytes written (none on errors).
        /// </summary>
        public static byte[] Bytes(string source, out Assembler run)
        {
            run = new Assembler().File("prog.asm", source).Run("prog.asm", "prog.bin");
            return System.IO.File.Exists(run.PathOf("prog.bin")) ? run.Read("prog.bin") : new byte[0];
        }

        public static byte[] Bytes(string source) => Bytes(source, out _);

        /// <summary>
        /// The error lines printed for source (lines naming the source file), and the exit code.
        /// </summary>
        public static string[] Errors(string source, out int exitCode)
        {
            Bytes(source, out Assembler run);
            exitCode = run.ExitCode;
            return run.Output.Split('\n').Where(l => l.Contains("prog.asm")).Select(l => l.Trim()).ToArray();
        }

        public static string Hex(byte[] data) => Convert.ToHexString(data);
    }
}
