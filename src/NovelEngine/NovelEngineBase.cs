/*
 * Runs a compiled script as a small accumulator machine. Load parses the binary image (signature,
 * code words, constant strings, variable names, labels) and then resets the registers. Run fetches
 * operator words and takes their operands either inline from the code or from the top of the
 * stack. It handles core operations itself and passes the rest to ExecBIC, which converts the
 * arguments and calls the abstract cmd methods that a subclass implements. Values are 32-bit words
 * tagged either as integers or as references into the constant strings or a reusable runtime
 * string pool. Run returns when the code ends or a command locks the engine; unlocking and calling
 * Run again resumes at the saved program counter.
 */
using System;
using System.Collections.Generic;

namespace NovelEngine
{
    public abstract class NovelEngineBase
    {
        /// <summary>
        /// Fallback results used when a value has the wrong tag or an operation fails after a
        /// warning.
        /// </summary>
        private const int DefaultInteger = 0;
        private static readonly string DefaultString = string.Empty;

        /// <summary>
        /// The pool must exceed this size, with no free slot left, before AddString runs
        /// GCStringPool.
        /// </summary>
        private const int StringPoolGCLimit = 128;

        private const uint Signature = 0x3030534E;  // "NS00"

        //
        // stack, ACM(Accumulator), args buffer 
        //
        private const int StackSize = 32;
        /// <summary>
        /// The 4-bit operand count in an operator word is at most 15, so it always fits this
        /// buffer; PushStack separately limits the stack to StackSize entries.
        /// </summary>
        private const int ArgsBufferSize = 16;

        //
        // value variations
        //
        private const uint PV_StringFlag     = 0x80000000;
        /// <summary>
        /// Value tagging: bit 31 marks a string reference and bit 30 also marks it as a pool entry,
        /// with the low 30 bits as the index. For example, 0x80000005 is constant string 5 and
        /// 0xC0000005 is pool slot 5.
        /// </summary>
        private const uint PV_StringPoolFlag = 0x40000000;
        private const uint PV_StringIdMask   = 0x3fffffff;
        /// <summary>
        /// Integers keep 31 bits with bit 31 clear, so they never test as strings.
        /// </summary>
        private const uint PV_IntegerMask    = 0x7fffffff;

        /// <summary>
        /// ToInt reads integer words at or above this value as negative by subtracting 2^31, so
        /// 0x7FFFFFFF reads as -1. Only values from -2^30 to 2^30-1 survive a ByInt/ToInt round
        /// trip.
        /// </summary>
        private const uint PV_IntegerMinus   = 0x40000000;


        //
        // Operator code
        //
        private const uint OPC_CONST = 1;
        /// <summary>
        /// Run handles these opcodes directly; every other opcode reaching its switch goes to
        /// ExecBIC.
        /// </summary>
        private const uint OPC_LOAD  = 2;
        private const uint OPC_STOR  = 3;
        private const uint OPC_JMP   = 4;
        private const uint OPC_JMP_IF = 5;
        private const uint OPC_PUSH  = 6;
        private const uint OPC_CSTK  = 7;

        private const uint OPC_DEC = 8;

        //
        // operator code format
        //
        private const uint OF_OPCFlag             = 0x80000000;
        /// <summary>
        /// Operator word layout: bit 31 marks an operator, bit 30 takes the operands from the stack
        /// instead of the following code words, bits 24-27 give the operand count and bits 0-23 the
        /// opcode. For example, 0x81000001 is OPC_CONST with one inline operand.
        /// </summary>
        private const uint OF_StackedArgsFlag     = 0x40000000;
        private const uint OF_OPCMask             = 0x00ffffff;
        private const int OF_ArgsShift = 24;
        private const uint OF_ArgsMask = 0x0f;


        //
        // system values
        //
        public const uint S_No     = 0;
        /// <summary>
        /// All of these are below 0x40000000, so they pass through ByInt and ToInt unchanged and
        /// never test as strings.
        /// </summary>
        public const uint S_Yes    = 1;
        public const uint S_White  = 0xffffff;
        public const uint S_Gray   = 0x7f7f7f;
        public const uint S_Black  = 0;
        public const uint S_All    = 0x20001001;
        public const uint S_Center = 0x20001002;
        public const uint S_Left   = 0x20001003;
        public const uint S_Right  = 0x20001004;
        public const uint S_Heart  = 0x20001021;
        public const uint S_Shine  = 0x20001022;
        public const uint S_Angry  = 0x20001023;
        public const uint S_Laugh  = 0x20001024;
        public const uint S_Sad    = 0x20001025;
        public const uint S_Normal = 0x20001031;
        public const uint S_Shadow = 0x20001032;

        /// <summary>
        /// With DefaultNovelEngineDebugger, FatalError throws, so code after a failed check in this
        /// class does not run; a debugger whose FatalError returns lets it run on.
        /// </summary>
        protected NovelEngineDebugger debugger;

        public NovelEngineBase(NovelEngineDebugger debugger)
        {
            this.debugger = debugger;
        }

        public void Load(byte[] bytes)
        {
            BytesReader reader = new BytesReader(bytes, debugger);

            if (reader.ReadUInt32() != Signature)
            {
                debugger.FatalError("invalid sigunature");
            }

            // The code length is in bytes and must be a whole number of 32-bit words, so a length
            // of 12 gives 3 entries in codes.
            uint codeLength = reader.ReadUInt32();
            if (codeLength % 4 != 0)
            {
                debugger.FatalError("invalid bytecode size: " + codeLength);
            }
            codes = reader.ReadUInt32Array((int)codeLength / 4);

            uint stringsLength = reader.ReadUInt32();
            strings = new string[stringsLength];
            for (int i = 0; i < stringsLength; i++)
            {
                strings[i] = reader.ReadText();
            }

            // LOAD and STOR operands index this name table; the values themselves live in subclass
            // storage, reached through GetVariable and SetVariable.
            uint varsLength = reader.ReadUInt32();
            variables = new string[varsLength];
            for (int i = 0; i < varsLength; i++)
            {
                variables[i] = reader.ReadText();
            }

            uint labelsLength = reader.ReadUInt32();
            labels = new Dictionary<string, uint>();
            for (int i = 0; i < labelsLength; i++)
            {
                // Each label record is an offset followed by its name; a repeated name makes
                // Dictionary.Add throw ArgumentException.
                uint offset = reader.ReadUInt32();
                string label = reader.ReadText();
                labels.Add(label, offset);
            }

            // Clears the registers so a newly loaded script starts at its first code word.
            Reset();
        }

        public void Reset()
        {
            // Only the registers and the lock are reset: the stack contents, the string pool and
            // the loaded tables stay as they are.
            locked = false;
            pc = 0;
            sp = 0;
            acm = 0;
        }

        public bool IsEndOfProgram()
        {
            // Returns true before any Load because codes is still null, so Run does nothing until
            // a script is loaded.
            return (codes == null) || (pc >= codes.Length);
        }


        private uint GetNextValue()
        {
            // Operator fetches and inline operand fetches both go through here, so reading past
            // the last word is reported the same way for both.
            if (IsEndOfProgram())
            {
                debugger.FatalError("invalid read codes");
            }

            uint value = codes[pc];
            pc++;

            return value;
        }

        private void PushStack(uint value)
        {
            // OPC_PUSH is the only thing that pushes; stacked operands pop from the top, and
            // OPC_CSTK clears the stack.
            if (sp >= stack.Length)
            {
                debugger.FatalError("stack is full");
            }

            stack[sp] = value;
            sp++;
        }


        /// <summary>
        /// Operand stack, where sp is the next free slot. GCStringPool scans every slot of this
        /// array to find live pool strings.
        /// </summary>
        private uint[] stack = new uint[StackSize];
        /// <summary>
        /// Reads operand index of the current instruction; it is valid only while that instruction
        /// executes, because the next one overwrites argsBuffer.
        /// </summary>
        protected uint GetArg(int index)
        {
            return argsBuffer[index];
        }

        /// <summary>
        /// Copies count operands starting at index, so a command can take a variable-length list
        /// such as the choices of cmdSelect.
        /// </summary>
        protected uint[] GetVArgs(int index, int count)
        {
            uint[] args = new uint[count];
            Array.Copy(argsBuffer, index, args, 0, count);

            return args;
        }


        private uint[] argsBuffer = new uint[ArgsBufferSize];

        public void Run()
        {
            // The lock is checked before each fetch, so a command that calls LockEngine still
            // finishes its own instruction before the loop stops.
            while (!(IsEngineLocked() || IsEndOfProgram()))
            {
                uint code = GetNextValue();
                if (!IsOperator(code))
                {
                    debugger.FatalError("not code: " + code.ToString("X"));
                }

                int argsCount = GetArgsCount(code);

                if (IsArgsFromStack(code))
                {
                    // Stack operands keep their push order: with stack [a, b, c] and two operands,
                    // argsBuffer gets [b, c] and sp drops from 3 to 1.
                    Array.Copy(stack, sp - argsCount, argsBuffer, 0, argsCount);
                    sp -= argsCount;
                }
                else
                {
                    for (int i = 0; i < argsCount; i++)
                    {
                        // Inline operands follow the operator word and are consumed here, so pc
                        // ends at the next operator word.
                        argsBuffer[i] = GetNextValue();
                    }
                }

                uint opcode = GetOperatorCode(code);

                switch (opcode)
                {

                    // of引数         の数値をACMに積む
                    // ofインデックス  の変数の値をACMに積む
                    case OPC_CONST:
                        acm = GetArg(0);
                        break;
                    case OPC_LOAD:
                        acm = LoadVariable(GetArg(0));
                        break;

                    // of変数のインデックス の変数をACMの値で置き換える
                    case OPC_STOR:
                        StoreVariable(GetArg(0), acm);
                        break;

                    // of分岐先のバイトコード上の位置 に無条件にPCを移す
                    case OPC_JMP:
                        // Jump targets are byte offsets into the code section while pc indexes
                        // 32-bit words, hence the division: target 40 sets pc to 10.
                        pc = (int)GetArg(0) / 4;
                        break;

                    // ACMの値が0のとき of分岐先のバイトコード上の位置 にジャンプする
                    case OPC_JMP_IF:
                        // A value also counts as false if it is an empty string, because ToBool
                        // decides.
                        if (!ToBool(acm))
                        {
                            pc = (int)GetArg(0) / 4;
                        }
                        break;

                    // ACMの値をスタックにプッシュする
                    case OPC_PUSH:
                        PushStack(acm);
                        break;

                    // スタックを空にする
                    case OPC_CSTK:
                        sp = 0;
                        break;

                    case OPC_DEC:
                        // The result is masked back to 31 bits: 0 becomes -1, stored as
                        // 0x7FFFFFFF.
                        acm = ByInt(ToInt(acm) - 1);
                        break;

                    // それ以外のビルトインコマンドの処理
                    default:
                        // argsCount is passed along so that commands with a variable operand list
                        // know how many operands were supplied.
                        ExecBIC(opcode, argsCount);
                        break;
                }
            }
        }

        private static bool IsOperator(uint code)
        {
            return (code & OF_OPCFlag) != 0;
        }

        private static int GetArgsCount(uint code)
        {
            // Four bits, so an instruction has at most 15 operands.
            return (int)((code >> OF_ArgsShift) & OF_ArgsMask);
        }

        private static bool IsArgsFromStack(uint code)
        {
            return (code & OF_StackedArgsFlag) != 0;
        }

        private static uint GetOperatorCode(uint code)
        {
            return code & OF_OPCMask;
        }


        private uint LoadVariable(uint index)
        {
            // index is an operand selecting a name from the loaded variable table; the subclass
            // supplies the value by that name.
            string name = variables[index];
            VarEntry entry = GetVariable(name);
            switch (entry.Type)
            {
                case VarEntry.VarType.Integer:
                    return ByInt(entry.IntValue);

                case VarEntry.VarType.String:
                    // A string value is turned back into an ID by its text, so a string not among
                    // the constants takes a pool slot.
                    return ByString(entry.StringValue);

                default:
                    debugger.FatalError("invalid var type: " + entry.Type);
                    return ByInt(DefaultInteger);
            }
        }

        private void StoreVariable(uint index, uint value)
        {
            string name = variables[index];

            if (IsString(value))
            {
                // Strings are stored by text, not by ID, so a stored variable does not depend on
                // pool slots that GCStringPool may clear.
                SetVariable(name, new VarEntry(ToString(value)));
            }
            else
            {
                SetVariable(name, new VarEntry(ToInt(value)));
            }
        }


        /// <summary>
        /// Constant strings from the script image, addressed by string IDs without the pool bit.
        /// </summary>
        private string[] strings;

        public static bool IsString(uint v)
        {
            return (v & PV_StringFlag) != 0;
        }

        public static bool IsStringPool(uint v)
        {
            // Both tag bits must be set; a constant string ID has only bit 31.
            uint checkValue = PV_StringFlag | PV_StringPoolFlag;
            return (v & checkValue) == checkValue;
        }

        public static int GetStringIndex(uint v)
        {
            return (int)(v & PV_StringIdMask);
        }

        public static uint MakeStringId(int index)
        {
            // The index must fit in 30 bits, or it would spill into the tag bits.
            return (uint)(PV_StringFlag | index);
        }

        public static uint MakeStringPoolId(int index)
        {
            return (uint)(PV_StringFlag | PV_StringPoolFlag | index);
        }

        /// <summary>
        /// A string reads as DefaultInteger (0) instead of failing.
        /// </summary>
        public static int ToInt(uint v)
        {
            if (IsString(v))
            {
                return DefaultInteger;
            }
            else if (v >= PV_IntegerMinus)
            {
                // In C#'s default unchecked context this wraps: 0x7FFFFFFF gives -1 and 0x40000000
                // gives -2^30.
                return (int)v - (1 << 31);
            }
            else
            {
                return (int)v;
            }
        }

        public static uint ByInt(int v)
        {
            // Clearing bit 31 always tags the result as an integer; -1 becomes 0x7FFFFFFF, and
            // results outside -2^30 to 2^30-1 wrap.
            return (uint)(v & PV_IntegerMask);
        }

        /// <summary>
        /// A non-string reads as the empty string; pool IDs index stringPool and all other string
        /// IDs index the constant table.
        /// </summary>
        protected string ToString(uint value)
        {
            if (!IsString(value))
            {
                return DefaultString;
            }

            int index = GetStringIndex(value);
            if (IsStringPool(value))
            {
                return stringPool[index];
            }
            else
            {
                return strings[index];
            }
        }

        protected string[] ToStrings(uint[] values)
        {
            string[] strings = new string[values.Length];
            for (int i = 0; i < strings.Length; i++)
            {
                strings[i] = ToString(values[i]);
            }
            return strings;
        }


        /// <summary>
        /// Reuses an existing ID for the same text, so equal strings made at run time share one
        /// slot instead of growing the pool.
        /// </summary>
        private uint ByString(string text)
        {
            uint? id = FindStringId(text);
            if (id == null)
            {
                return AddString(text);
            }
            else
            {
                return id.Value;
            }
        }

        private uint? FindStringId(string text)
        {
            // Constants are searched first, so text that matches a constant never enters the pool;
            // both searches are linear in the number of strings.
            for (int i = 0; i < strings.Length; i++)
            {
                if (strings[i] == text)
                {
                    return MakeStringId(i);
                }
            }

            for (int i = 0; i < stringPool.Count; i++)
            {
                if (stringPool[i] == text)
                {
                    return MakeStringPoolId(i);
                }
            }

            return null;
        }

        /// <summary>
        /// Strings created at run time, by concatenation or by LOAD of a string variable; null
        /// entries are free slots that AddString refills before appending.
        /// </summary>
        private List<string> stringPool = new List<string>();

        private uint AddString(string text)
        {
            // Free slots left by GCStringPool are filled first. Entries never move, so existing
            // IDs stay valid.
            for (int i = 0; i < stringPool.Count; i++)
            {
                if (stringPool[i] == null)
                {
                    stringPool[i] = text;
                    return MakeStringPoolId(i);
                }
            }

            // Collection runs only when no slot is free and the pool holds more than 128 entries.
            // The new string is still appended afterwards, and the freed slots serve later calls.
            if (stringPool.Count > StringPoolGCLimit)
            {
                GCStringPool();
            }

            stringPool.Add(text);
            return MakeStringPoolId(stringPool.Count - 1);
        }

        private void GCStringPool()
        {
            // Liveness comes only from the stack array: every slot is scanned, including stale
            // ones above sp, and any pool entry not referenced there is set to null.
            bool[] alive = new bool[stringPool.Count];
            for (int i = 0; i < stack.Length; i++)
            {
                uint value = stack[i];
                if (IsStringPool(value))
                {
                    alive[GetStringIndex(value)] = true;
                }
            }

            for (int i = 0; i < alive.Length; i++)
            {
                if (!alive[i])
                {
                    stringPool[i] = null;
                }
            }
        }

        protected bool ToBool(uint v)
        {
            if (IsString(v))
            {
                // An empty string is false and any other string is true.
                return ToString(v) != string.Empty;
            }
            else
            {
                return ToInt(v) != 0;
            }
        }

        protected static uint ByBool(bool v)
        {
            return ByInt(v ? 1 : 0);
        }

        /// <summary>
        /// Returns null when a string is compared with an integer. The ExecBIC comparison cases
        /// then get lifted nullable results: == 0, &lt;, &lt;=, &gt; and &gt;= give false, and != 0
        /// gives true.
        /// </summary>
        private int? Compare(uint a, uint b)
        {
            bool isAString = IsString(a);
            bool isBString = IsString(b);

            if (isAString != isBString)
            {
                debugger.Warning(string.Format("invalid operate {0:X} {1:X}", a, b));
                return null;
            }

            if (isAString)
            {
                // string.CompareTo uses culture-sensitive ordering of the current culture.
                return ToString(a).CompareTo(ToString(b));
            }
            else
            {
                return ToInt(a).CompareTo(ToInt(b));
            }
        }

        private uint CalcAdd(uint a, uint b)
        {
            bool isAString = IsString(a);
            bool isBString = IsString(b);

            if (isAString != isBString)
            {
                debugger.Warning(string.Format("invalid operate {0:X} {1:X}", a, b));
                return ByInt(DefaultInteger);
            }

            // Two strings are joined and the result goes through ByString, which may add a pool
            // entry; two integers add and wrap to 31 bits.
            if (isAString)
            {
                return ByString(ToString(a) + ToString(b));
            }
            else
            {
                return ByInt(ToInt(a) + ToInt(b));
            }
        }

        private uint CalcSub(uint a, uint b)
        {
            return IntCalc(a, b, (x, y) => x - y);
        }

        private uint CalcMul(uint a, uint b)
        {
            return IntCalc(a, b, (x, y) => x * y);
        }

        private uint CalcDiv(uint a, uint b)
        {
            // Division by zero warns and yields 0 instead of throwing; C# integer division
            // truncates toward zero, so -7 / 2 gives -3.
            return IntCalc(a, b, (x, y) =>
            {
                if (y == 0)
                {
                    debugger.Warning("divide by zero");
                    return DefaultInteger;
                }
                else
                {
                    return x / y;
                }
            });
        }

        private uint CalcMod(uint a, uint b)
        {
            return IntCalc(a, b, (x, y) =>
            {
                if (y == 0)
                {
                    debugger.Warning("modulo by zero");
                    return DefaultInteger;
                }
                else
                {
                    // The remainder takes the sign of the dividend: -7 % 2 gives -1.
                    return x % y;
                }
            });
        }

        private uint IntCalc(uint a, uint b, Func<int, int, int> f)
        {
            // Any string operand warns and yields 0, so subtraction, multiplication, division and
            // modulo work on integers only.
            if (IsString(a) || IsString(b))
            {
                debugger.Warning(string.Format("invalid operate {0:X} {1:X}", a, b));
                return ByInt(DefaultInteger);
            }

            return ByInt(f(ToInt(a), ToInt(b)));
        }

        /// <summary>
        /// Script arguments are scaled integers: text speed and scale are in hundredths (150 gives
        /// 1.5) and durations in milliseconds (1500 gives 1.5 seconds).
        /// </summary>
        protected static float SVToTextSpeed(int value)
        {
            return value / 100f;
        }

        protected static float SVToScale(int value)
        {
            return value / 100f;
        }

        protected static float SVToSecond(int value)
        {
            return value / 1000f;
        }

        protected int GetIntArg(int index)
        {
            return ToInt(GetArg(index));
        }

        protected bool GetBoolArg(int index)
        {
            return ToBool(GetArg(index));
        }

        protected string GetStringArg(int index)
        {
            return ToString(GetArg(index));
        }


        /// <summary>
        /// Run sends each opcode outside its own cases here. Each one maps either to a subclass
        /// command or to an arithmetic, comparison or logic result stored in acm. Operands are read
        /// from argsBuffer by position and converted as each command needs them, and an unknown
        /// opcode is fatal.
        /// </summary>
        public void ExecBIC(uint opcode, int argsCount)
        {
            switch (opcode)
            {
                case 8396801: cmdR(); break;
                case 8396802: cmdP(); break;
                case 8396803: cmdT(); break;

                case 8396804:
                    cmdWait(SVToSecond(GetIntArg(0)));
                    break;

                case 8396817:
                    cmdTextSpeed(SVToTextSpeed(GetIntArg(0)));
                    break;

                case 8396818:
                    cmdName(GetStringArg(0));
                    // Setting a name also makes the name display visible.
                    cmdNameVisible(true);
                    break;

                case 8396819:
                    cmdNameVisible(true);
                    break;

                case 8396820:
                    cmdNameVisible(false);
                    break;

                case 8396833:
                    cmdChar(GetStringArg(0), GetIntArg(1), GetArg(2), GetArg(3));
                    break;

                case 8396834:
                    cmdHideChar(GetArg(0));
                    break;

                case 8396835:
                    cmdFace(GetIntArg(0), GetArg(1));
                    break;

                case 8396849:
                    // Position, rotation and priority pass through as integers, with position and
                    // rotation converted to float; only scale is divided by 100.
                    cmdObject(GetStringArg(0), GetIntArg(1), GetIntArg(2), GetIntArg(3), SVToScale(GetIntArg(4)), GetIntArg(5));
                    break;

                case 8396850:
                    cmdHideObject(GetStringArg(0));
                    break;

                case 8396851:
                    cmdMoveObjectTo(GetStringArg(0), GetIntArg(1), GetIntArg(2), SVToSecond(GetIntArg(3)));
                    break;

                case 8396852:
                    cmdRotateObjectTo(GetStringArg(0), GetIntArg(1), SVToSecond(GetIntArg(2)));
                    break;

                case 8396853:
                    cmdScaleObjectTo(GetStringArg(0), SVToScale(GetIntArg(1)), SVToSecond(GetIntArg(2)));
                    break;

                case 8396865:
                    cmdBackground(GetStringArg(0));
                    break;

                case 8396866:
                    cmdBackgroundColor(GetArg(0));
                    break;

                case 8396881:
                    cmdFadeOut(GetArg(0), SVToSecond(GetIntArg(1)));
                    break;

                case 8396882:
                    cmdFadeIn(GetArg(0), SVToSecond(GetIntArg(1)));
                    break;

                case 8396883:
                    cmdShakeScreen(SVToSecond(GetIntArg(0)));
                    break;

                case 8396885:
                    cmdUpDownWipeClose(SVToSecond(GetIntArg(0)));
                    break;

                case 8396886:
                    cmdUpDownWipeOpen(SVToSecond(GetIntArg(0)));
                    break;

                case 8396887:
                    cmdEffect(GetArg(0), GetArg(1));
                    break;

                case 8396888:
                    cmdHideEffect(GetArg(0), GetArg(1));
                    break;

                case 8396897:
                    cmdBGM(GetStringArg(0));
                    break;

                case 8396898:
                    cmdStopBGM();
                    break;

                case 8396899:
                    cmdSE(GetStringArg(0));
                    break;

                case 8396900:
                    cmdVibrate();
                    break;

                case 8397057:
                    cmdText(GetStringArg(0));
                    break;

                case 8397058:
                    // Every operand of this instruction is a choice, so the number of choices
                    // equals argsCount.
                    cmdSelect(ToStrings(GetVArgs(0, argsCount)));
                    break;

                case 8397313:
                    // Results land in acm, where a following PUSH, STOR or JMP_IF can use them.
                    acm = CalcAdd(GetArg(0), GetArg(1));
                    break;

                case 8397314:
                    acm = CalcSub(GetArg(0), GetArg(1));
                    break;

                case 8397315:
                    acm = CalcMul(GetArg(0), GetArg(1));
                    break;

                case 8397316:
                    acm = CalcDiv(GetArg(0), GetArg(1));
                    break;

                case 8397317:
                    acm = CalcMod(GetArg(0), GetArg(1));
                    break;

                case 8397318:
                    acm = ByBool(Compare(GetArg(0), GetArg(1)) == 0);
                    break;

                case 8397319:
                    acm = ByBool(Compare(GetArg(0), GetArg(1)) != 0);
                    break;

                case 8397320:
                    acm = ByBool(Compare(GetArg(0), GetArg(1)) < 0);
                    break;

                case 8397321:
                    acm = ByBool(Compare(GetArg(0), GetArg(1)) <= 0);
                    break;

                case 8397328:
                    acm = ByBool(Compare(GetArg(0), GetArg(1)) > 0);
                    break;

                case 8397329:
                    acm = ByBool(Compare(GetArg(0), GetArg(1)) >= 0);
                    break;

                case 8397330:
                    // Operands are tested with ToBool, and the result is integer 1 or 0.
                    acm = ByBool(GetBoolArg(0) && GetBoolArg(1));
                    break;

                case 8397331:
                    acm = ByBool(GetBoolArg(0) || GetBoolArg(1));
                    break;

                case 8397332:
                    acm = ByBool(!GetBoolArg(0));
                    break;


                default:
                    debugger.FatalError("invalid opcode: " + opcode.ToString("X"));
                    break;
            }
        }

        #region BIC command

        /// <summary>
        /// The host implements these; ExecBIC calls them with arguments already converted to
        /// strings, integers, seconds or scale factors. A command that must wait for the host can
        /// call LockEngine to pause Run.
        /// </summary>
        protected abstract void cmdR();

        protected abstract void cmdText(string text);

        protected abstract void cmdSelect(params string[] args);

        protected abstract void cmdP();

        protected abstract void cmdT();

        protected abstract void cmdWait(float second);

        protected abstract void cmdTextSpeed(float speed);

        protected abstract void cmdName(string name);

        protected abstract void cmdNameVisible(bool s);

        protected abstract void cmdChar(string filename, int faceNo, uint position, uint effect);

        protected abstract void cmdHideChar(uint position);

        protected abstract void cmdFace(int faceNo, uint position);

        protected abstract void cmdObject(string filename, float x, float y, float rotation, float scale, int priority);

        protected abstract void cmdHideObject(string filename);

        protected abstract void cmdMoveObjectTo(string filename, float x, float y, float second);

        protected abstract void cmdRotateObjectTo(string filename, float rotation, float second);

        protected abstract void cmdScaleObjectTo(string filename, float scale, float second);

        protected abstract void cmdBackground(string filename);

        protected abstract void cmdBackgroundColor(uint color);

        protected abstract void cmdFadeOut(uint color, float second);

        protected abstract void cmdFadeIn(uint color, float second);

        protected abstract void cmdShakeScreen(float second);

        protected abstract void cmdUpDownWipeClose(float second);

        protected abstract void cmdUpDownWipeOpen(float second);

        protected abstract void cmdEffect(uint effect, uint position);

        protected abstract void cmdHideEffect(uint effect, uint position);

        protected abstract void cmdBGM(string filename);

        protected abstract void cmdStopBGM();

        protected abstract void cmdSE(string filename);

        protected abstract void cmdVibrate();

        #endregion


        //
        // load/save
        //
        protected abstract VarEntry GetVariable(string name);

        /// <summary>
        /// The subclass owns variable storage: LOAD reads through GetVariable and STOR writes
        /// through SetVariable, both keyed by the variable name.
        /// </summary>
        protected abstract void SetVariable(string name, VarEntry value);

        private bool locked;

        /// <summary>
        /// Lets a subclass place a result in acm for the next instruction to use.
        /// </summary>
        protected void SetACM(uint value)
        {
            acm = value;
        }

        /// <summary>
        /// While the engine is locked, Run stops before its next fetch; Reset also clears the lock.
        /// </summary>
        protected void LockEngine()
        {
            locked = true;
        }

        protected void UnlockEngine()
        {
            locked = false;
        }

        public bool IsEngineLocked()
        {
            return locked;
        }

        #region instance variables

        /// <summary>
        /// Bytecode as 32-bit words; jump operands are byte offsets into it.
        /// </summary>
        private uint[] codes;
        private string[] variables;

        private int pc;  // program counter
        private int sp;  // stack pointer
        private uint acm;  // accumulator

        private Dictionary<string, uint> labels; // label entry name => program pointer

        #endregion
    }

    /// <summary>
    /// A variable value as the subclass stores it. Type decides whether IntValue or StringValue is
    /// meaningful, and each constructor sets the other field to a neutral value.
    /// </summary>
    public struct VarEntry
    {
        public enum VarType
        {
            Integer,
            String
        }

        public VarType Type;
        public int IntValue;
        public string StringValue;

        public VarEntry(int value)
        {
            Type = VarType.Integer;
            IntValue = value;
            StringValue = string.Empty;
        }

        public VarEntry(string value)
        {
            Type = VarType.String;
            StringValue = value;
            IntValue = 0;
        }

        public override string ToString()
        {
            switch (Type)
            {
                case VarType.Integer:
                    return IntValue.ToString();

                case VarType.String:
                    return StringValue;

                default:
                    Log.Warn("invalid var type: " + Type);
                    return "invalid type";
            }
        }
    }
}
