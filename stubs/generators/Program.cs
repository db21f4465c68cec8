// Stand-in for the tools the game's content was built with on Windows, which don't run here:
// MonoGame's effect compiler (it needs Wine) and the XACT authoring tool. It writes the
// placeholders that are committed under src/Content: the compiled background effect and the
// XACT banks with silent waves.
//   dotnet run --project stubs/generators -- src/Content
using System;
using System.IO;

namespace ContentGenerator
{
    static class Program
    {
        static void Main(string[] args)
        {
            string content = args.Length > 0 ? args[0] : Path.Combine("src", "Content");
            Directory.CreateDirectory(Path.Combine(content, "fx"));
            File.WriteAllBytes(Path.Combine(content, "fx", "bgEffect.xnb"), BgEffect.Build());
            XactBanks.Write(Path.Combine(content, "Audio"));
        }
    }
}
