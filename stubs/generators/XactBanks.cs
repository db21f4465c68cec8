// Writes XACT placeholders as the XACT tool would: Allegory.xgs with the global variables
// FXVolume and MusicVolume, and for each bank AudioManager loads a sound bank and a wave bank
// holding exactly the cues the game plays from it, each on a short silent wave. The Music
// bank's cues loop until they are stopped.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentGenerator
{
    /// <summary>
    /// Write turns each row of Banks into a pair of files: the row's first string names both the
    /// sound bank and the wave bank, and the rest are its cues. SoundBank puts that same name in
    /// its 64-byte wave-bank name block, and it gives cue i a sound that plays wave i, which is the
    /// ith silent entry WaveBank writes. So a cue's place in its row fixes its wave. Each wave is
    /// 2205 samples at 22050 Hz, a tenth of a second of zeros. The row named "Music" is the only
    /// one whose cues loop.
    /// </summary>
    static class XactBanks
    {
        const byte ZeroDecibels = 0xB4;
        const int SampleRate = 22050;
        const int Samples = 2205;

        static readonly string[][] Banks =
        {
            new[] { "Music", "Allegory", "gameMode" },
            new[] { "FX", "cannot", "intro", "levelup", "menuExit", "menuSelect", "menuvalue", "menuvoice", "newslowdown", "slowdown", "start", "gameover" },
            new[] { "Drum", "bd", "ch", "crash", "perc", "ride", "rim", "snare" },
            new[] { "Latin", "latin1", "latin2", "latin3" },
            new[] { "Adre", "cmaj2" },
            new[] { "junkie", "bd", "ch", "combo", "snare" },
            new[] { "Bass", "cmaj" }, new[] { "Organ", "cmaj" }, new[] { "PianoL", "cmaj" },
            new[] { "EbassL", "cmaj" }, new[] { "K", "cmaj" }, new[] { "Ebasss", "cmaj" },
            new[] { "mb", "cmaj" }, new[] { "beavis", "cmaj" }, new[] { "around", "cmaj" },
            new[] { "ultra", "cmaj" }, new[] { "Lead", "cmaj" }, new[] { "bell", "cmaj" },
        };

        public static void Write(string folder)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "Allegory.xgs"), Settings("Default", "FXVolume", "MusicVolume"));
            foreach (string[] bank in Banks)
            {
                string[] cues = bank[1..];
                File.WriteAllBytes(Path.Combine(folder, bank[0] + ".xsb"), SoundBank(bank[0], cues, bank[0] == "Music"));
                File.WriteAllBytes(Path.Combine(folder, bank[0] + ".xwb"), WaveBank(bank[0], cues.Length));
            }
        }

        static byte[] Settings(string category, params string[] variables)
        {
            const int header = 77;
            byte[] categoryNames = Names(category);
            byte[] variableNames = Names(variables);
            int categories = header;
            int vars = categories + 10;
            int categoryNamesAt = vars + 13 * variables.Length;
            int variableNamesAt = categoryNamesAt + categoryNames.Length;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(0x46534758u);
            writer.Write((ushort)0);
            writer.Write((ushort)42);
            writer.Write((ushort)0);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write((byte)1);
            writer.Write((ushort)1);
            writer.Write((ushort)variables.Length);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0);    // RPCs
            writer.Write((ushort)0);    // DSP presets
            writer.Write((ushort)0);    // DSP parameters
            foreach (int offset in new[] { categories, vars, 0, 0, 0, 0, categoryNamesAt, variableNamesAt, 0, 0, 0 })
                writer.Write(offset);

            writer.Write((byte)0xFF);   // max instances
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((byte)0);
            writer.Write((ushort)0);
            writer.Write(ZeroDecibels);
            writer.Write((byte)0);
            foreach (string variable in variables)
            {
                writer.Write((byte)1);  // public, global
                writer.Write(10f);
                writer.Write(0f);
                writer.Write(10f);
            }
            writer.Write(categoryNames);
            writer.Write(variableNames);
            writer.Flush();
            return stream.ToArray();
        }

        static byte[] SoundBank(string name, string[] cues, bool looping)
        {
            const int header = 74;
            byte[] cueNames = Names(cues);
            int waveBankNames = header;
            int cueNamesAt = waveBankNames + 64;
            int cueTable = cueNamesAt + cueNames.Length;
            int sounds = cueTable + cues.Length * (looping ? 15 : 5);
            int soundSize = looping ? 10 + 9 + 17 : 12;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(0x4B424453u);
            writer.Write((ushort)0);
            writer.Write((ushort)43);
            writer.Write((ushort)0);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write((byte)1);
            writer.Write((ushort)(looping ? 0 : cues.Length));
            writer.Write((ushort)(looping ? cues.Length : 0));
            writer.Write((ushort)0);
            writer.Write((ushort)cues.Length);
            writer.Write((byte)1);
            writer.Write((ushort)cues.Length);
            writer.Write((ushort)cueNames.Length);
            writer.Write((ushort)0);
            foreach (int offset in new[] { looping ? 0 : cueTable, looping ? cueTable : 0, cueNamesAt, 0, 0, 0, waveBankNames, 0, 0, sounds })
                writer.Write(offset);

            byte[] bankName = new byte[64];
            Encoding.ASCII.GetBytes(name).CopyTo(bankName, 0);
            writer.Write(bankName);
            writer.Write(cueNames);
            for (int i = 0; i < cues.Length; i++)
            {
                if (looping)
                {
                    writer.Write((byte)4);  // complex cue with one sound
                    writer.Write(sounds + i * soundSize);
                    writer.Write(0);
                    writer.Write((byte)0xFF);
                    writer.Write((ushort)0);
                    writer.Write((ushort)0);
                    writer.Write((byte)0);
                }
                else
                {
                    writer.Write((byte)0);
                    writer.Write(sounds + i * soundSize);
                }
            }
            for (int i = 0; i < cues.Length; i++)
            {
                writer.Write((byte)(looping ? 1 : 0));
                writer.Write((ushort)0);    // category
                writer.Write(ZeroDecibels);
                writer.Write((short)0);
                writer.Write((byte)0);
                writer.Write((ushort)0);
                if (!looping)
                {
                    writer.Write((ushort)i);
                    writer.Write((byte)0);
                    continue;
                }
                writer.Write((byte)1);      // one clip
                writer.Write(ZeroDecibels);
                writer.Write((int)stream.Position + 8);
                writer.Write((ushort)0);
                writer.Write((ushort)0);
                writer.Write((byte)1);      // one event: play wave, looping
                writer.Write(1u);
                writer.Write((ushort)0);
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write((ushort)i);
                writer.Write((byte)0);
                writer.Write((byte)255);
                writer.Write((ushort)0);
                writer.Write((ushort)0);
            }
            writer.Flush();
            return stream.ToArray();
        }

        static byte[] WaveBank(string name, int waves)
        {
            const int header = 52;
            const int bankData = 96;
            const int entrySize = 24;
            const int waveLength = Samples * 2;
            int entries = header + bankData;
            int data = entries + waves * entrySize;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("WBND"));
            writer.Write(46);
            writer.Write(44);
            foreach (int value in new[] { header, bankData, entries, waves * entrySize, 0, 0, 0, 0, data, waves * waveLength })
                writer.Write(value);

            writer.Write(0u);
            writer.Write(waves);
            byte[] bankName = new byte[64];
            Encoding.ASCII.GetBytes(name).CopyTo(bankName, 0);
            writer.Write(bankName);
            writer.Write(entrySize);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0L);
            // PCM, one channel, 16 bits: block align 2.
            uint format = (1u << 2) | ((uint)SampleRate << 5) | (2u << 23);
            for (int i = 0; i < waves; i++)
            {
                writer.Write((uint)Samples << 4);
                writer.Write(format);
                writer.Write(i * waveLength);
                writer.Write(waveLength);
                writer.Write(0);
                writer.Write(0);
            }
            writer.Write(new byte[waves * waveLength]);
            writer.Flush();
            return stream.ToArray();
        }

        static byte[] Names(params string[] names)
        {
            return Encoding.ASCII.GetBytes(string.Join("\0", names) + "\0");
        }
    }
}
