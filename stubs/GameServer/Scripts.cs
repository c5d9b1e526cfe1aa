// Stand-in for the game's novel scripts (written fresh from the client's script reader, src/NovelEngine): a small assembler that turns plain listings into the ".vipscript.bytes" files the client runs, plus blank placeholders for the art and sounds they name.
//
// A listing is a file "<resources>/<bundle>/<path>.vipscript.txt" (e.g. Bundles/adv/adv_sample2.
// vipscript.txt); it becomes the entry "<path>.vipscript.bytes" of that bundle. One command a line:
//   text "こんにちは、*name*さん。"     a command and its arguments, separated by spaces
//   done:                               a label (a jump target)
//   ; ...                               a comment, to the end of the line (outside quotes)
// Arguments: a "quoted" string, a bare word (a file name), an integer (decimal or 0x hex), or a
// named constant: center left right all (positions), heart shine angry laugh sad (effects), normal
// shadow (character effects), black white gray (colours), yes no.
//
// Commands, as NovelEngineBase runs them (times in ms, scale in %, colours 0xRRGGBB):
//   const V / load VAR / stor VAR / push / cstk / dec      accumulator, variables and stack
//   jmp LABEL / jmp_false LABEL                            jump; jump when the accumulator is 0 or ""
//   add sub mul div mod eq ne lt le gt ge and or  V V      result to the accumulator; without
//   not V                                                  operands they take the last pushed values
//   text S / r (line feed) / p (new page) / t (wait for a touch) / wait MS / textspeed N
//   select S S ...                                         a choice; its index goes to the accumulator
//   name S / showname / hidename                           the name plate
//   char FILE FACE POSITION EFFECT / hidechar POSITION / face FACE POSITION
//   object FILE X Y ROTATION SCALE PRIORITY / hideobject FILE
//   moveto FILE X Y MS / rotateto FILE DEGREES MS / scaleto FILE SCALE MS
//   bg FILE / bgcolor COLOUR / fadeout COLOUR MS / fadein COLOUR MS / shake MS
//   wipeclose MS / wipeopen MS / effect EFFECT POSITION / hideeffect EFFECT POSITION
//   bgm FILE / stopbgm / se FILE / vibrate
// The file "NS00", code length in bytes, code words; strings, variable names and labels, each a
// count and then (byte length, UTF-16LE text), labels with their byte offset first.
//
// Placeholders for the "bundle:path" files the commands name: a character prefab (char), a blank
// PNG (bg, object), a prefab with an AudioSource and a silent WAV (bgm, se); also the characters'
// stand prefabs the server names for dates and stage actions (Data.Character.StandPath) and the
// files of the date's stage steps (Data.DateSteps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GameServer
{
	public static class Scripts
	{
		public const string ListingExt = ".vipscript.txt";
		const string ScriptExt = ".vipscript.bytes";

		public sealed class Entry
		{
			public string Bundle, Path;
			public byte[] Data;
		}

		public static bool IsListing(string file) { return file.EndsWith(ListingExt, StringComparison.OrdinalIgnoreCase); }

		// The assembled scripts of every listing under the resource folder, and the placeholders.
		public static List<Entry> Build(string resourcesDir, byte[] png)
		{
			var entries = new List<Entry>();
			var named = new SortedDictionary<string, string>(StringComparer.Ordinal);
			foreach (Data.Character c in Data.Characters) named[c.StandPath] = "char";
			foreach (object[] a in Data.DateSteps.SelectMany(n => n))
			{
				string kind = (string)a[0] == "showObject" ? "image" : (string)a[0] == "playBgm" ? "bgm" : (string)a[0] == "playSe" ? "se" : null;
				if (kind != null) named[(string)a[2]] = kind;
			}
			if (resourcesDir != null && Directory.Exists(resourcesDir))
				foreach (string dir in Directory.GetDirectories(resourcesDir).OrderBy(d => d, StringComparer.Ordinal))
					foreach (string file in Directory.GetFiles(dir, "*" + ListingExt, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					{
						string rel = Path.GetRelativePath(dir, file).Replace('\\', '/');
						var script = new Assembler(rel);
						script.Read(File.ReadAllLines(file));
						entries.Add(new Entry { Bundle = Path.GetFileName(dir), Path = rel.Substring(0, rel.Length - ListingExt.Length) + ScriptExt, Data = script.Bytes() });
						foreach (var n in script.Files) named[n.Key] = n.Value;
					}
			foreach (var n in named)
			{
				int colon = n.Key.IndexOf(':');
				if (colon < 0) continue;
				string bundle = n.Key.Substring(0, colon), path = n.Key.Substring(colon + 1);
				string leaf = path.Substring(path.LastIndexOf('/') + 1);
				switch (n.Value)
				{
					case "char": entries.Add(new Entry { Bundle = bundle, Path = path + ".prefab", Data = Text(CharacterPrefab(leaf)) }); break;
					case "image": entries.Add(new Entry { Bundle = bundle, Path = path + ".png", Data = png }); break;
					case "bgm":
					case "se":
						entries.Add(new Entry { Bundle = bundle, Path = path + ".prefab", Data = Text(SoundPrefab(leaf, path, n.Value == "bgm")) });
						entries.Add(new Entry { Bundle = bundle, Path = path + ".wav", Data = SilentWav(n.Value == "bgm" ? 1f : 0.1f) });
						break;
				}
			}
			return entries;
		}

		// A character's stand: a body, faces 0-2 under "Face" (cNovelSprite.SetFace shows one), and
		// a "Center" point for the emotion effects.
		static string CharacterPrefab(string name)
		{
			const string image = "{\"type\":\"UnityEngine.UI.Image\"}", rect = "{\"type\":\"UnityEngine.RectTransform\"}";
			string faces = string.Join(",", Enumerable.Range(0, 3).Select(i => "{\"name\":\"face_" + i + "\",\"components\":[" + image + "]}"));
			return "{\"name\":\"" + name + "\",\"active\":true,\"components\":[" + rect + "],\"children\":["
				+ "{\"name\":\"Body\",\"components\":[" + image + "]},"
				+ "{\"name\":\"Face\",\"components\":[" + rect + "],\"children\":[" + faces + "]},"
				+ "{\"name\":\"Center\",\"components\":[" + rect + "]}]}";
		}

		// What cADVGameResourceLoader registers with the audio manager: an AudioSource named like
		// the file, its clip the WAV beside it.
		static string SoundPrefab(string name, string path, bool loop)
		{
			return "{\"name\":\"" + name + "\",\"active\":true,\"components\":[{\"type\":\"UnityEngine.AudioSource\",\"fields\":"
				+ "{\"m_Clip\":\"" + path + "\",\"m_Loop\":" + (loop ? "true" : "false") + ",\"m_PlayOnAwake\":false}}]}";
		}

		// 16-bit mono PCM at 8 kHz, all zero.
		static byte[] SilentWav(float seconds)
		{
			int dataSize = (int)(8000 * seconds) * 2;
			using (var ms = new MemoryStream())
			using (var w = new BinaryWriter(ms))
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + dataSize); w.Write(Encoding.ASCII.GetBytes("WAVE"));
				w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
				w.Write(Encoding.ASCII.GetBytes("data")); w.Write(dataSize); w.Write(new byte[dataSize]);
				w.Flush();
				return ms.ToArray();
			}
		}

		static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }

		//=================================
		// The assembler
		//=================================

		// Argument kinds: V a value, S a string (quoted or a bare word), F a file name, N a variable,
		// L a label, "*" any number of strings; "?" after the kinds: may come from the stack instead.
		sealed class Op
		{
			public uint Code;
			public string Args;
			public string File;	// what a file argument names: char, image, bgm, se
			public Op(uint code, string args, string file = null) { Code = code; Args = args; File = file; }
		}

		static readonly Dictionary<string, Op> s_Ops = new Dictionary<string, Op>
		{
			["const"] = new Op(1, "V"), ["load"] = new Op(2, "N"), ["stor"] = new Op(3, "N"), ["jmp"] = new Op(4, "L"),
			["jmp_false"] = new Op(5, "L"), ["push"] = new Op(6, ""), ["cstk"] = new Op(7, ""), ["dec"] = new Op(8, ""),
			["r"] = new Op(0x802001, ""), ["p"] = new Op(0x802002, ""), ["t"] = new Op(0x802003, ""), ["wait"] = new Op(0x802004, "V"),
			["textspeed"] = new Op(0x802011, "V"), ["name"] = new Op(0x802012, "S"), ["showname"] = new Op(0x802013, ""), ["hidename"] = new Op(0x802014, ""),
			["char"] = new Op(0x802021, "FVVV", "char"), ["hidechar"] = new Op(0x802022, "V"), ["face"] = new Op(0x802023, "VV"),
			["object"] = new Op(0x802031, "FVVVVV", "image"), ["hideobject"] = new Op(0x802032, "S"), ["moveto"] = new Op(0x802033, "SVVV"),
			["rotateto"] = new Op(0x802034, "SVV"), ["scaleto"] = new Op(0x802035, "SVV"),
			["bg"] = new Op(0x802041, "F", "image"), ["bgcolor"] = new Op(0x802042, "V"),
			["fadeout"] = new Op(0x802051, "VV"), ["fadein"] = new Op(0x802052, "VV"), ["shake"] = new Op(0x802053, "V"),
			["wipeclose"] = new Op(0x802055, "V"), ["wipeopen"] = new Op(0x802056, "V"),
			["effect"] = new Op(0x802057, "VV"), ["hideeffect"] = new Op(0x802058, "VV"),
			["bgm"] = new Op(0x802061, "F", "bgm"), ["stopbgm"] = new Op(0x802062, ""), ["se"] = new Op(0x802063, "F", "se"), ["vibrate"] = new Op(0x802064, ""),
			["text"] = new Op(0x802101, "S"), ["select"] = new Op(0x802102, "*"),
			["add"] = new Op(0x802201, "VV?"), ["sub"] = new Op(0x802202, "VV?"), ["mul"] = new Op(0x802203, "VV?"), ["div"] = new Op(0x802204, "VV?"),
			["mod"] = new Op(0x802205, "VV?"), ["eq"] = new Op(0x802206, "VV?"), ["ne"] = new Op(0x802207, "VV?"), ["lt"] = new Op(0x802208, "VV?"),
			["le"] = new Op(0x802209, "VV?"), ["gt"] = new Op(0x802210, "VV?"), ["ge"] = new Op(0x802211, "VV?"),
			["and"] = new Op(0x802212, "VV?"), ["or"] = new Op(0x802213, "VV?"), ["not"] = new Op(0x802214, "V?"),
		};

		// NovelEngineBase's system values.
		static readonly Dictionary<string, uint> s_Constants = new Dictionary<string, uint>
		{
			["no"] = 0, ["yes"] = 1, ["black"] = 0, ["white"] = 0xffffff, ["gray"] = 0x7f7f7f,
			["all"] = 0x20001001, ["center"] = 0x20001002, ["left"] = 0x20001003, ["right"] = 0x20001004,
			["heart"] = 0x20001021, ["shine"] = 0x20001022, ["angry"] = 0x20001023, ["laugh"] = 0x20001024, ["sad"] = 0x20001025,
			["normal"] = 0x20001031, ["shadow"] = 0x20001032,
		};

		sealed class Assembler
		{
			readonly string m_Name;
			readonly List<string> m_Strings = new List<string>();
			readonly List<string> m_Vars = new List<string>();
			readonly List<KeyValuePair<string, int>> m_Labels = new List<KeyValuePair<string, int>>();
			// Each instruction: its words, and the label a jump's last word waits for.
			readonly List<Tuple<List<uint>, string, int>> m_Code = new List<Tuple<List<uint>, string, int>>();
			int m_Words;
			public readonly Dictionary<string, string> Files = new Dictionary<string, string>();

			public Assembler(string name) { m_Name = name; }

			public void Read(string[] lines)
			{
				for (int i = 0; i < lines.Length; i++)
				{
					List<string> tokens = Tokens(lines[i], i + 1);
					if (tokens.Count == 0) continue;
					if (tokens.Count == 1 && tokens[0].EndsWith(":") && tokens[0][0] != '"')
					{
						string label = tokens[0].TrimEnd(':');
						if (m_Labels.Any(l => l.Key == label)) throw Error(i + 1, "label " + label + " twice");
						m_Labels.Add(new KeyValuePair<string, int>(label, m_Words));
						continue;
					}
					Instruction(tokens, i + 1);
				}
				foreach (var c in m_Code.Where(c => c.Item2 != null))
				{
					int at = m_Labels.FindIndex(l => l.Key == c.Item2);
					if (at < 0) throw Error(c.Item3, "no label " + c.Item2);
					c.Item1[c.Item1.Count - 1] = (uint)(m_Labels[at].Value * 4);
				}
			}

			void Instruction(List<string> tokens, int line)
			{
				if (!s_Ops.TryGetValue(tokens[0], out Op op)) throw Error(line, "unknown command " + tokens[0]);
				string kinds = op.Args.TrimEnd('?');
				var args = tokens.Skip(1).ToList();
				bool stacked = op.Args.EndsWith("?") && args.Count == 0;
				if (!stacked && kinds != "*" && args.Count != kinds.Length) throw Error(line, tokens[0] + " takes " + kinds.Length + " arguments");
				int count = stacked ? kinds.Length : args.Count;
				var words = new List<uint> { 0x80000000u | (stacked ? 0x40000000u : 0u) | ((uint)count << 24) | op.Code };
				string jump = null;
				for (int i = 0; !stacked && i < args.Count; i++)
				{
					char kind = kinds == "*" ? 'S' : kinds[i];
					switch (kind)
					{
						case 'L': jump = args[i]; words.Add(0); break;
						case 'N': words.Add((uint)Index(m_Vars, args[i])); break;
						case 'F': Files[args[i]] = op.File; words.Add(String(args[i])); break;
						case 'S': words.Add(String(args[i])); break;
						default: words.Add(Value(args[i], line)); break;
					}
				}
				m_Code.Add(Tuple.Create(words, jump, line));
				m_Words += words.Count;
			}

			uint String(string token) { return 0x80000000u | (uint)Index(m_Strings, Unquote(token)); }

			static int Index(List<string> list, string s)
			{
				int i = list.IndexOf(s);
				if (i < 0) { list.Add(s); i = list.Count - 1; }
				return i;
			}

			// An integer keeps 31 bits, bit 30 its sign (NovelEngineBase.ByInt).
			uint Value(string token, int line)
			{
				if (token.StartsWith("\"")) return String(token);
				if (s_Constants.TryGetValue(token, out uint c)) return c;
				if (token.StartsWith("0x") && uint.TryParse(token.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out uint hex)) return hex & 0x7fffffff;
				if (int.TryParse(token, out int n)) return (uint)n & 0x7fffffff;
				throw Error(line, "not a value: " + token);
			}

			static string Unquote(string token) { return token.StartsWith("\"") ? token.Substring(1, token.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\") : token; }

			// Words split at spaces; "..." is one token (\" and \\ inside); ';' starts a comment.
			List<string> Tokens(string line, int number)
			{
				var tokens = new List<string>();
				int i = 0;
				while (i < line.Length)
				{
					char ch = line[i];
					if (char.IsWhiteSpace(ch)) { i++; continue; }
					if (ch == ';') break;
					int start = i;
					if (ch == '"')
					{
						for (i++; i < line.Length && line[i] != '"'; i++) if (line[i] == '\\') i++;
						if (i >= line.Length) throw Error(number, "unclosed string");
						i++;
					}
					else while (i < line.Length && !char.IsWhiteSpace(line[i]) && line[i] != ';') i++;
					tokens.Add(line.Substring(start, i - start));
				}
				return tokens;
			}

			Exception Error(int line, string message) { return new FormatException(m_Name + ":" + line + ": " + message); }

			public byte[] Bytes()
			{
				using (var ms = new MemoryStream())
				using (var w = new BinaryWriter(ms))
				{
					w.Write(0x3030534Eu);	// "NS00"
					w.Write((uint)(m_Words * 4));
					foreach (var c in m_Code) foreach (uint word in c.Item1) w.Write(word);
					Texts(w, m_Strings);
					Texts(w, m_Vars);
					w.Write((uint)m_Labels.Count);
					foreach (var l in m_Labels) { w.Write((uint)(l.Value * 4)); Texts(w, new[] { l.Key }, false); }
					w.Flush();
					return ms.ToArray();
				}
			}

			static void Texts(BinaryWriter w, IList<string> texts, bool count = true)
			{
				if (count) w.Write((uint)texts.Count);
				foreach (string s in texts)
				{
					byte[] b = Encoding.Unicode.GetBytes(s);
					w.Write((uint)b.Length);
					w.Write(b);
				}
			}
		}
	}
}
