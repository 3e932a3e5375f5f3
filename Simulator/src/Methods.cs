using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace Simulator
{
    /// <summary>
    /// The blocks of the relay as the simulation runs them on the stack of the program.
    /// </summary>
    /// <remarks>
    /// A cell holds a value low byte first; integers are 32 bits. Cells are counted from the top,
    /// the top being 0. A block that is not listed fails when it is looked up, so the element that
    /// uses it cannot be built.
    /// </remarks>
    public static class Methods
    {
        /// <summary>
        /// Function blocks keep the input they saw in the cycle before, by instance.
        /// </summary>
        private static readonly Dictionary<int, bool> _previousInputs = new Dictionary<int, bool>();

        private static readonly Dictionary<int, bool> _triggerStates = new Dictionary<int, bool>();

        private static readonly Dictionary<int, TimerState> _timers = new Dictionary<int, TimerState>();

        private static readonly Dictionary<int, CounterState> _counters = new Dictionary<int, CounterState>();

        private static readonly Dictionary<int, PidState> _pids = new Dictionary<int, PidState>();

        private static volatile bool _isFirstRun;

        /// <summary>
        /// The value of one empty cell.
        /// </summary>
        public static byte[] NullBytes => new byte[4];

        public static IReadOnlyDictionary<FB, FunctionalBlock> Blocks { get; } = CreateBlocks();

        /// <summary>
        /// While set, the program runs its first cycle: the function blocks take the state of their
        /// inputs and remember nothing from a run before.
        /// </summary>
        public static void SetFirstRun(bool isFirstRun)
        {
            _isFirstRun = isFirstRun;
            if (isFirstRun)
            {
                lock (_previousInputs)
                {
                    _previousInputs.Clear();
                    _triggerStates.Clear();
                    _timers.Clear();
                    _counters.Clear();
                    _pids.Clear();
                }
            }
        }

        private static Dictionary<FB, FunctionalBlock> CreateBlocks()
        {
            var blocks = new Dictionary<FB, FunctionalBlock>();

            foreach (var block in new[] { FB.Push, FB.PUSH_32, FB.CONSTANT8, FB.Const, FB.ConstLoadingOperation, FB.LoadConstant, FB.TSet, FB.LoadConst_Uint32, FB.GETVARIABLEARRAY })
                blocks.Add(block, PushConstant);
            // The copy block takes its source first and then its destination, so a copy is a load
            // followed by a store.
            foreach (var block in new[] { FB.LOAD_BY_ADR, FB.LK_D, FB.BLOAD, FB.LoadInt, FB.LOAD, FB.DVar, FB.MacroInput, FB.VarBool, FB.AutoBase, FB.ADDRESS, FB.CopyFrom, FB.LoadConst_Int, FB.NetworkRead, FB.AverageWriteRead })
                blocks.Add(block, LoadVariable);
            foreach (var block in new[] { FB.SAVE_TO_ADR, FB.POP, FB.Store, FB.STORE, FB.store, FB.COPY, FB.CopyTo, FB.GetLocalAddress })
                blocks.Add(block, StoreVariable);
            // A variable of a function block's instance is reached through the id of the instance
            // on the top, which the block takes off first.
            blocks.Add(FB.LOAD_FROM_FUNCTIONAL_BLOCK_VAR, (program, args) =>
            {
                program.Stack.Pop();
                LoadVariable(program, args.Skip(1).ToArray());
            });
            blocks.Add(FB.SET_TO_FUNCTIONAL_BLOCK_VAR, (program, args) =>
            {
                program.Stack.Pop();
                StoreVariable(program, args);
            });
            blocks.Add(FB.VALUE, StoreIfChanged);
            blocks.Add(FB.LoadDeviceArray, LoadArrayElement);
            blocks.Add(FB.LoadConst_Int_Arr, StoreArrayElement);

            blocks.Add(FB.ADD, Binary((a, b) => a + b));
            // The arithmetic of the scheme takes the type of its operands as its argument.
            blocks.Add(FB.ADD0, Binary((a, b) => a + b, (a, b) => a + b));
            blocks.Add(FB.SUB, Binary((a, b) => a - b));
            blocks.Add(FB.SUB0, Binary((a, b) => a - b, (a, b) => a - b));
            blocks.Add(FB.MUL, Binary((a, b) => a * b));
            blocks.Add(FB.MUL0, Binary((a, b) => a * b, (a, b) => a * b));
            // Division by zero gives zero, as the relay does not stop on it.
            blocks.Add(FB.DIV, Binary((a, b) => b == 0 ? 0 : a / b));
            blocks.Add(FB.DIV0, Binary((a, b) => b == 0 ? 0 : a / b, (a, b) => b == 0 ? 0 : a / b));
            blocks.Add(FB.MOD, Binary((a, b) => b == 0 ? 0 : a % b));
            blocks.Add(FB.AND, Binary((a, b) => a & b));
            blocks.Add(FB.OR, Binary((a, b) => a | b));
            blocks.Add(FB.XOR, Binary((a, b) => a ^ b));
            blocks.Add(FB.SHL, Binary((a, b) => a << b));
            blocks.Add(FB.SHR, Binary((a, b) => (int)((uint)a >> b)));
            blocks.Add(FB.ShiftLeft, Binary((a, b) => a << b));
            blocks.Add(FB.ShiftRight, Binary((a, b) => (int)((uint)a >> b)));
            // Joins the bit on the top with the cell that collects the bits below it.
            blocks.Add(FB.StackPopAndFill, Binary((a, b) => a | b));
            blocks.Add(FB.EQ, Binary((a, b) => a == b ? 1 : 0));
            blocks.Add(FB.GT, Binary((a, b) => a > b ? 1 : 0));
            blocks.Add(FB.NEQ, Binary((a, b) => a != b ? 1 : 0));
            blocks.Add(FB.NotEqual, Binary((a, b) => a != b ? 1 : 0));

            blocks.Add(FB.NOT, Unary(a => a == 0 ? 1 : 0));
            blocks.Add(FB.ToBit, Unary(a => a != 0 ? 1 : 0));
            blocks.Add(FB.TO_BIT, Unary(a => a != 0 ? 1 : 0));
            blocks.Add(FB.XOR8, Unary(a => a & 0xFF));
            blocks.Add(FB.And1, Unary(a => a & 1));
            blocks.Add(FB.DC32, Unary(a => 1 << (a & 31)));
            blocks.Add(FB.CD32, Unary(HighestBit));
            blocks.Add(FB.TimeToBool, (program, args) => Push(program, BitConverter.GetBytes(BitConverter.ToSingle(Pop(program), 0) != 0 ? 1 : 0), FB.TimeToBool));
            blocks.Add(FB.Plus1, Unary(a => a + 1));
            blocks.Add(FB.Minus1, Unary(a => a - 1));
            blocks.Add(FB.TO_FLOAT, (program, args) => Push(program, BitConverter.GetBytes((float)PopInt(program)), FB.TO_FLOAT));
            blocks.Add(FB.EXTRACT, Binary((value, index) => (value >> (index & 31)) & 1));
            // The bit number is on the top, the bit below it and the value below that.
            blocks.Add(FB.PUTBIT, (program, args) =>
            {
                var mask = 1 << (PopInt(program) & 31);
                var bit = PopInt(program) != 0;
                var value = PopInt(program);
                Push(program, BitConverter.GetBytes(bit ? value | mask : value & ~mask), FB.PUTBIT);
            });
            blocks.Add(FB.TO_INT, (program, args) => Push(program, BitConverter.GetBytes((int)BitConverter.ToSingle(Pop(program), 0)), FB.TO_INT));

            blocks.Add(FB.StackPush, (program, args) => PushCells(program, GetCount(args), () => NullBytes));
            blocks.Add(FB.Ssp, (program, args) => PushCells(program, GetCount(args), () => NullBytes));
            blocks.Add(FB.StackPushN, (program, args) => PushCells(program, GetCount(args), () => NullBytes));
            blocks.Add(FB.MultiPush, PushCopiesOfTop);
            blocks.Add(FB.StackPopN, (program, args) => PopCells(program, GetCount(args)));
            blocks.Add(FB.MultyDrop, (program, args) => PopCells(program, GetCount(args)));
            blocks.Add(FB.DROP, (program, args) => program.Stack.Pop());
            foreach (var block in new[] { FB.RewriteSipop, FB.CopyData, FB.StackPopToStackCell })
                blocks.Add(block, PopToCell);
            blocks.Add(FB.StackPushRangeFromStack, (program, args) => PushCellCopy(program, GetCount(args)));
            blocks.Add(FB.Copy, PushCellCopies);
            blocks.Add(FB.StackOverload, OverwriteCells);
            // The selector is below the two values; a set selector picks the upper one.
            blocks.Add(FB.SEL, (program, args) =>
            {
                var second = Pop(program);
                var first = Pop(program);
                Push(program, PopInt(program) != 0 ? second : first, FB.SEL);
            });
            // The new value of a container parameter comes from the container in the device, which
            // the simulation does not hold; the model only drops the operands.
            blocks.Add(FB.DynLimitVar, (program, args) => PopCells(program, 3));

            // Calls and returns leave the stack as it is; their callers model what the called
            // program does to it.
            foreach (var block in new[] { FB.Call, FB.ExitFrame, FB.ProgramCall, FB.ProgramReturn, FB.LD_DDI, FB.FB_DDD })
                blocks.Add(block, (program, args) => { });

            blocks.Add(FB.FBTR, Edge((input, previous) => input && !previous));
            blocks.Add(FB.FBTF, Edge((input, previous) => !input && previous));
            blocks.Add(FB.DTrig, DFlipFlop);
            blocks.Add(FB.TriggerRS, Trigger((reset, set, state) => !reset && (set || state)));
            blocks.Add(FB.TriggerSR, Trigger((set, reset, state) => set || (!reset && state)));

            blocks.Add(FB.TP, Timer(Pulse));
            blocks.Add(FB.TON, Timer(OnDelay));
            blocks.Add(FB.TOF, Timer(OffDelay));
            blocks.Add(FB.BLINK, Blink);
            blocks.Add(FB.CT, (program, args) => Count(program, args, 1, (state, inputs, preset) =>
            {
                if (inputs[0] && !state.Previous[0])
                    state.Value = state.Value >= preset ? 1 : state.Value + 1;
                return state.Value >= preset ? 1 : 0;
            }));
            blocks.Add(FB.CTU, (program, args) => Count(program, args, 2, (state, inputs, preset) =>
            {
                if (inputs[1])
                    state.Value = 0;
                else if (inputs[0] && !state.Previous[0] && state.Value < preset)
                    state.Value++;
                return state.Value >= preset ? 1 : 0;
            }));
            blocks.Add(FB.CTN, (program, args) => Count(program, args, 3, (state, inputs, preset) =>
            {
                if (inputs[2])
                    state.Value = 0;
                else
                {
                    if (inputs[0] && !state.Previous[0] && state.Value < preset)
                        state.Value++;
                    if (inputs[1] && !state.Previous[1] && state.Value > 0)
                        state.Value--;
                }
                return state.Value;
            }));
            blocks.Add(FB.Clock, (program, args) =>
            {
                var off = (uint)PopInt(program);
                var on = (uint)PopInt(program);
                Push(program, BitConverter.GetBytes(IsClockOn((DateTime)GetArgument(args, 0), on, off) ? 1 : 0), FB.Clock);
            });
            blocks.Add(FB.ClockWeek, (program, args) =>
            {
                var days = PopInt(program);
                var off = (uint)PopInt(program);
                var on = (uint)PopInt(program);
                var now = (DateTime)GetArgument(args, 0);
                var day = now.DayOfWeek == DayOfWeek.Sunday ? 0x80 : 1 << (int)now.DayOfWeek;
                Push(program, BitConverter.GetBytes((days & day) != 0 && IsClockOn(now, on, off) ? 1 : 0), FB.ClockWeek);
            });
            blocks.Add(FB.Pid, Pid);
            blocks.Add(FB.PidReg, PidReg);

            return blocks;
        }

        private static void PushConstant(ProgramCode program, object[] args)
        {
            var value = GetArgument(args, 0);
            Push(program, value as byte[] ?? BitConverter.GetBytes(Convert.ToInt32(value)), FB.Push);
        }

        private static void LoadVariable(ProgramCode program, object[] args)
        {
            var variable = (BaseVariable)GetArgument(args, 0);
            program.Stack.PushValue(
                VariableValueConverter.Instance.ConvertFrom(variable.Value, variable.Template.ValueType),
                variable.ToString);
        }

        private static void StoreVariable(ProgramCode program, object[] args)
        {
            var variable = (BaseVariable)GetArgument(args, 0);
            var value = VariableValueConverter.Instance.ConvertTo(Pop(program), variable.Template.ValueType);
            variable.SetSimulationValue(value);
        }

        /// <summary>
        /// Pops the tolerance, the empty marker below it and the value below that; the variable
        /// takes the value when it differs from the variable by the tolerance or more, and the
        /// block leaves 1 when it did, 0 when not.
        /// </summary>
        private static void StoreIfChanged(ProgramCode program, object[] args)
        {
            var variable = (BaseVariable)GetArgument(args, 0);
            var tolerance = PopInt(program);
            program.Stack.Pop();
            var value = Pop(program);
            var current = VariableValueConverter.Instance.ConvertFrom(variable.Value, variable.Template.ValueType);
            var changed = Math.Abs((long)ToInt(value) - ToInt(current)) >= Math.Abs((long)tolerance);
            if (changed)
                variable.SetSimulationValue(VariableValueConverter.Instance.ConvertTo(value, variable.Template.ValueType));

            Push(program, BitConverter.GetBytes(changed ? 1 : 0), FB.VALUE);
        }

        /// <summary>
        /// Pops the element index and pushes the element of the array variable.
        /// </summary>
        private static void LoadArrayElement(ProgramCode program, object[] args)
        {
            var array = (DeviceArrayVariable)GetArgument(args, 0);
            LoadVariable(program, new object[] { array.Elements[PopInt(program)] });
        }

        /// <summary>
        /// Pops the value and then the element index, and sets the element of the array variable.
        /// </summary>
        private static void StoreArrayElement(ProgramCode program, object[] args)
        {
            var array = (DeviceArrayVariable)GetArgument(args, 0);
            var value = Pop(program);
            var element = array.Elements[PopInt(program)];
            element.SetSimulationValue(VariableValueConverter.Instance.ConvertTo(value, element.Template.ValueType));
        }

        private static FunctionalBlock Binary(Func<int, int, int> operation, Func<float, float, float> real = null)
        {
            return (program, args) =>
            {
                if (real != null && args?.FirstOrDefault() is VariableType.Float32)
                {
                    var second = BitConverter.ToSingle(Pop(program), 0);
                    Push(program, BitConverter.GetBytes(real(BitConverter.ToSingle(Pop(program), 0), second)), null);
                    return;
                }
                var right = PopInt(program);
                var left = PopInt(program);
                Push(program, BitConverter.GetBytes(operation(left, right)), null);
            };
        }

        private static FunctionalBlock Unary(Func<int, int> operation)
        {
            return (program, args) => Push(program, BitConverter.GetBytes(operation(PopInt(program))), null);
        }

        private static void PushCopiesOfTop(ProgramCode program, object[] args)
        {
            var top = program.Stack.Peek().Value;
            PushCells(program, GetCount(args), () => (byte[])top.Clone());
        }

        private static void PushCells(ProgramCode program, int count, Func<byte[]> getValue)
        {
            for (var i = 0; i < count; i++)
            {
                program.Stack.PushValue(getValue());
            }
        }

        private static void PopCells(ProgramCode program, int count)
        {
            for (var i = 0; i < count; i++)
            {
                program.Stack.Pop();
            }
        }

        /// <summary>
        /// Writes the top into the cell with the given number, the top being 0, and drops the top.
        /// </summary>
        private static void PopToCell(ProgramCode program, object[] args)
        {
            var index = GetCount(args);
            var cells = new Stack<StackCell>();
            for (var i = 0; i <= index; i++)
            {
                cells.Push(program.Stack.Pop());
            }

            var top = cells.Last();
            var target = cells.Pop();
            program.Stack.PushCell(new StackCell(top.Value, target.Description) { NextInstructionNumber = target.NextInstructionNumber });
            while (cells.Count > 1)
            {
                program.Stack.PushCell(cells.Pop());
            }
        }

        /// <summary>
        /// Pushes copies of the cells from the source on, keeping their order, so that the copy of
        /// the source cell is on the top.
        /// </summary>
        private static void PushCellCopies(ProgramCode program, object[] args)
        {
            var source = Convert.ToInt32(GetArgument(args, 0));
            var count = Convert.ToInt32(GetArgument(args, 2));
            var cells = program.Stack.GetCells().Skip(source).Take(count).ToList();
            for (var i = cells.Count - 1; i >= 0; i--)
            {
                var cell = cells[i];
                program.Stack.PushValue((byte[])cell.Value.Clone(), () => cell.Description);
            }
        }

        /// <summary>
        /// Writes the cells from the source on over the cells from the destination on.
        /// </summary>
        private static void OverwriteCells(ProgramCode program, object[] args)
        {
            var source = Convert.ToInt32(GetArgument(args, 0));
            var destination = Convert.ToInt32(GetArgument(args, 1));
            var count = Convert.ToInt32(GetArgument(args, 2));
            var cells = new List<StackCell>();
            var depth = Math.Max(source, destination) + count;
            for (var i = 0; i < depth; i++)
            {
                cells.Add(program.Stack.Pop());
            }

            var values = cells.Skip(source).Take(count).Select(cell => cell.Value).ToList();
            for (var i = 0; i < count; i++)
            {
                var target = cells[destination + i];
                cells[destination + i] = new StackCell((byte[])values[i].Clone(), target.Description)
                {
                    NextInstructionNumber = target.NextInstructionNumber
                };
            }

            for (var i = cells.Count - 1; i >= 0; i--)
            {
                program.Stack.PushCell(cells[i]);
            }
        }

        private static int HighestBit(int value)
        {
            var index = 0;
            for (var bits = (uint)value >> 1; bits != 0; bits >>= 1)
            {
                index++;
            }

            return index;
        }

        private static void PushCellCopy(ProgramCode program, int index)
        {
            var cell = program.Stack.GetCells().ElementAt(index);
            program.Stack.PushValue((byte[])cell.Value.Clone(), () => cell.Description);
        }

        /// <summary>
        /// An edge detector of one instance: the first argument is the instance id. In the first
        /// cycle the input is only remembered.
        /// </summary>
        private static FunctionalBlock Edge(Func<bool, bool, bool> output)
        {
            return (program, args) =>
            {
                var instanceId = Convert.ToInt32(GetArgument(args, 0));
                var input = PopInt(program) != 0;
                bool result;
                lock (_previousInputs)
                {
                    var known = _previousInputs.TryGetValue(instanceId, out var previous);
                    result = !_isFirstRun && known && output(input, previous);
                    _previousInputs[instanceId] = input;
                }

                Push(program, BitConverter.GetBytes(result ? 1 : 0), null);
            };
        }

        /// <summary>
        /// A bistable of one instance: the first argument is the instance id; the block's second
        /// input is on the top of the stack and its first below it, and the output takes them in
        /// the block's order.
        /// </summary>
        private static FunctionalBlock Trigger(Func<bool, bool, bool, bool> output)
        {
            return (program, args) =>
            {
                var instanceId = Convert.ToInt32(GetArgument(args, 0));
                var second = PopInt(program) != 0;
                var first = PopInt(program) != 0;
                bool result;
                lock (_previousInputs)
                {
                    _triggerStates.TryGetValue(instanceId, out var state);
                    result = output(first, second, state);
                    _triggerStates[instanceId] = result;
                }

                Push(program, BitConverter.GetBytes(result ? 1 : 0), null);
            };
        }

        /// <summary>
        /// A D flip-flop of one instance: the first argument is the instance id; the inputs S, D, C
        /// and R are on the stack, R on the top. S sets the output and R resets it, S before R;
        /// else the output takes D at the rising edge of C. In the first cycle C is only remembered.
        /// </summary>
        private static void DFlipFlop(ProgramCode program, object[] args)
        {
            var instanceId = Convert.ToInt32(GetArgument(args, 0));
            var reset = PopInt(program) != 0;
            var clock = PopInt(program) != 0;
            var data = PopInt(program) != 0;
            var set = PopInt(program) != 0;
            bool result;
            lock (_previousInputs)
            {
                var rising = !_isFirstRun && _previousInputs.TryGetValue(instanceId, out var previous) && clock && !previous;
                _previousInputs[instanceId] = clock;
                _triggerStates.TryGetValue(instanceId, out var state);
                result = set || (!reset && (rising ? data : state));
                _triggerStates[instanceId] = result;
            }

            Push(program, BitConverter.GetBytes(result ? 1 : 0), null);
        }

        private sealed class TimerState
        {
            public bool Input;
            public bool Running;
            public TimeSpan Start;
        }

        private sealed class CounterState
        {
            public int Value;
            public bool[] Previous;
        }

        private sealed class PidState
        {
            public TimeSpan Time;
            public float Integral;
            public float Error;
            public bool Started;
        }

        /// <summary>
        /// A timer of one instance: the arguments are the instance id and the time of the
        /// simulation; the preset in milliseconds is on the top of the stack and the input below it.
        /// </summary>
        private static FunctionalBlock Timer(Func<TimerState, bool, TimeSpan, TimeSpan, bool> output)
        {
            return (program, args) =>
            {
                var instanceId = Convert.ToInt32(GetArgument(args, 0));
                var now = (TimeSpan)GetArgument(args, 1);
                var preset = TimeSpan.FromMilliseconds((uint)PopInt(program));
                var input = PopInt(program) != 0;
                bool result;
                lock (_previousInputs)
                {
                    var state = GetState(_timers, instanceId);
                    result = output(state, input, preset, now);
                    state.Input = input;
                }

                Push(program, BitConverter.GetBytes(result ? 1 : 0), null);
            };
        }

        /// <summary>
        /// The output goes on at the rising edge of the input for the preset time; an edge while the
        /// pulse lasts does not prolong it.
        /// </summary>
        private static bool Pulse(TimerState state, bool input, TimeSpan preset, TimeSpan now)
        {
            if (input && !state.Input && !state.Running)
            {
                state.Running = true;
                state.Start = now;
            }

            if (state.Running && now - state.Start >= preset)
                state.Running = false;
            return state.Running;
        }

        /// <summary>
        /// The output goes on when the input has been on for the preset time, and off with the input.
        /// </summary>
        private static bool OnDelay(TimerState state, bool input, TimeSpan preset, TimeSpan now)
        {
            if (!input)
            {
                state.Running = false;
                return false;
            }

            if (!state.Running)
            {
                state.Running = true;
                state.Start = now;
            }

            return now - state.Start >= preset;
        }

        /// <summary>
        /// The output goes on with the input, and off when the input has been off for the preset time.
        /// </summary>
        private static bool OffDelay(TimerState state, bool input, TimeSpan preset, TimeSpan now)
        {
            if (input)
            {
                state.Running = false;
                return true;
            }

            if (state.Input)
            {
                state.Running = true;
                state.Start = now;
            }

            if (state.Running && now - state.Start >= preset)
                state.Running = false;
            return state.Running;
        }

        /// <summary>
        /// While the input is on, the output is on for the first preset and off for the second one,
        /// over and over; the off time is on the top of the stack, the on time and the input below it.
        /// </summary>
        private static void Blink(ProgramCode program, object[] args)
        {
            var instanceId = Convert.ToInt32(GetArgument(args, 0));
            var now = (TimeSpan)GetArgument(args, 1);
            var off = TimeSpan.FromMilliseconds((uint)PopInt(program));
            var on = TimeSpan.FromMilliseconds((uint)PopInt(program));
            var input = PopInt(program) != 0;
            bool result;
            lock (_previousInputs)
            {
                var state = GetState(_timers, instanceId);
                if (!input)
                {
                    state.Running = false;
                    result = false;
                }
                else
                {
                    if (!state.Running)
                    {
                        state.Running = true;
                        state.Start = now;
                    }

                    var period = on + off;
                    result = period <= TimeSpan.Zero || (now - state.Start).Ticks % period.Ticks < on.Ticks;
                }

                state.Input = input;
            }

            Push(program, BitConverter.GetBytes(result ? 1 : 0), null);
        }

        /// <summary>
        /// A counter of one instance: the first argument is the instance id; the preset is on the
        /// top of the stack and the inputs below it, the first input lowest.
        /// </summary>
        private static void Count(ProgramCode program, object[] args, int inputCount, Func<CounterState, bool[], int, int> output)
        {
            var instanceId = Convert.ToInt32(GetArgument(args, 0));
            var preset = PopInt(program);
            var inputs = new bool[inputCount];
            for (var i = inputCount - 1; i >= 0; i--)
            {
                inputs[i] = PopInt(program) != 0;
            }

            int result;
            lock (_previousInputs)
            {
                var state = GetState(_counters, instanceId);
                state.Previous ??= new bool[inputCount];
                result = output(state, inputs, preset);
                state.Previous = inputs;
            }

            Push(program, BitConverter.GetBytes(result), null);
        }

        /// <summary>
        /// Compares the date with the packed moments of switching on and off, each by the parts of
        /// the date that its mask keeps: second in bits 0-5, minute 6-11, hour 12-16, day 17-21,
        /// month 22-25, the mask in 26-30. When the off moment comes before the on moment, the
        /// output is on across the turn of the period.
        /// </summary>
        private static bool IsClockOn(DateTime now, uint on, uint off)
        {
            var onValue = on & 0x03FFFFFF;
            var offValue = off & 0x03FFFFFF;
            var afterOn = PackDate(now, (int)(on >> 26)) >= onValue;
            var beforeOff = PackDate(now, (int)(off >> 26)) < offValue;
            return onValue <= offValue ? afterOn && beforeOff : afterOn || beforeOff;
        }

        private static uint PackDate(DateTime date, int mask)
        {
            return (uint)(((mask & 0x01) != 0 ? date.Second : 0) |
                          ((mask & 0x02) != 0 ? date.Minute : 0) << 6 |
                          ((mask & 0x04) != 0 ? date.Hour : 0) << 12 |
                          ((mask & 0x08) != 0 ? date.Day : 0) << 17 |
                          ((mask & 0x10) != 0 ? date.Month : 0) << 22);
        }

        /// <summary>
        /// A PID regulator of one instance. The arguments are the instance id, the time of the
        /// simulation, the gain, the integral and derivative times in seconds, the power while the
        /// regulator is off, the lower and upper limits of the power and whether it cools; the set
        /// point is on the top of the stack, the measured value and the enable input below it.
        /// </summary>
        private static void Pid(ProgramCode program, object[] args)
        {
            var instanceId = Convert.ToInt32(GetArgument(args, 0));
            var now = (TimeSpan)GetArgument(args, 1);
            var kp = Convert.ToSingle(GetArgument(args, 2));
            var ti = Convert.ToSingle(GetArgument(args, 3));
            var td = Convert.ToSingle(GetArgument(args, 4));
            var power = Convert.ToSingle(GetArgument(args, 5));
            var min = Convert.ToSingle(GetArgument(args, 6));
            var max = Convert.ToSingle(GetArgument(args, 7));
            var cooler = Convert.ToBoolean(GetArgument(args, 8));
            var setPoint = BitConverter.ToSingle(Pop(program), 0);
            var value = BitConverter.ToSingle(Pop(program), 0);
            var enabled = PopInt(program) != 0;
            lock (_previousInputs)
            {
                var state = GetState(_pids, instanceId);
                if (enabled)
                {
                    var error = cooler ? value - setPoint : setPoint - value;
                    var dt = state.Started ? (float)(now - state.Time).TotalSeconds : 0f;
                    if (ti > 0)
                        state.Integral += error * dt / ti;
                    var derivative = dt > 0 ? td * (error - state.Error) / dt : 0f;
                    power = kp * (error + state.Integral + derivative);
                    state.Error = error;
                    state.Started = true;
                }
                else
                {
                    state.Integral = 0;
                    state.Started = false;
                }

                state.Time = now;
            }

            Push(program, BitConverter.GetBytes(Math.Min(max, Math.Max(min, power))), FB.Pid);
        }

        /// <summary>
        /// The PID regulator that the relay holds. The arguments are its instance, whose variables
        /// hold the settings and take the outputs, whether the simulation runs, the memory of the
        /// instance and the time of the simulation; the set point is on the top of the stack, the
        /// measured value and the enable input below it. Outside the simulation the block leaves an
        /// empty output.
        /// </summary>
        private static void PidReg(ProgramCode program, object[] args)
        {
            var instance = (FunctionalBlockInstance)GetArgument(args, 0);
            var simulating = Convert.ToBoolean(GetArgument(args, 1));
            var memory = (byte[])GetArgument(args, 2);
            var now = (float)((TimeSpan)GetArgument(args, 3)).TotalSeconds;
            var setPoint = BitConverter.ToSingle(Pop(program), 0);
            var value = BitConverter.ToSingle(Pop(program), 0);
            var enabled = PopInt(program) != 0;
            if (!simulating)
            {
                program.Stack.PushValue(NullBytes);
                return;
            }

            float Setting(string name) => Convert.ToSingle(instance.GetSimulatorVariableValueByName(name));
            var integral = BitConverter.ToSingle(memory, 0);
            var previousError = BitConverter.ToSingle(memory, 4);
            var previousTime = BitConverter.ToSingle(memory, 8);
            var started = BitConverter.ToInt32(memory, 12) != 0;
            float power;
            if (enabled)
            {
                var error = Convert.ToBoolean(instance.GetSimulatorVariableValueByName("MODE")) ? value - setPoint : setPoint - value;
                if (Math.Abs(error) < Setting("POROGSP"))
                    error = 0;
                var dt = started ? now - previousTime : 0f;
                var ti = Setting("TI");
                if (ti > 0)
                    integral += error * dt / ti;
                var derivative = dt > 0 ? Setting("TD") * (error - previousError) / dt : 0f;
                power = Setting("KP") * (error + integral + derivative);
                previousError = error;
                started = true;
            }
            else
            {
                power = Setting("POWER_DEF");
                integral = 0;
                started = false;
            }

            power = Math.Min(Setting("PMAX"), Math.Max(Setting("PMIN"), power));
            Array.Copy(BitConverter.GetBytes(integral), 0, memory, 0, 4);
            Array.Copy(BitConverter.GetBytes(previousError), 0, memory, 4, 4);
            Array.Copy(BitConverter.GetBytes(now), 0, memory, 8, 4);
            Array.Copy(BitConverter.GetBytes(started ? 1 : 0), 0, memory, 12, 4);

            var band = Setting("YLUFT");
            SetOutput(instance, "OUT", power);
            SetOutput(instance, "CUR", power);
            SetOutput(instance, "POS", power > 0);
            SetOutput(instance, "NEG", power < 0);
            SetOutput(instance, "MORE", power > band);
            SetOutput(instance, "LESS", power < -band);
            Push(program, BitConverter.GetBytes(power), FB.PidReg);
        }

        private static void SetOutput(FunctionalBlockInstance instance, string name, object value)
        {
            instance.GetVariableByIndex(instance.GetVariableIndexByName(name)).SetSimulationValue(value);
        }

        private static T GetState<T>(Dictionary<int, T> states, int instanceId) where T : new()
        {
            if (!states.TryGetValue(instanceId, out var state))
            {
                state = new T();
                states.Add(instanceId, state);
            }

            return state;
        }

        private static object GetArgument(object[] args, int index)
        {
            if (args == null || args.Length <= index)
                throw new ArgumentException($"{nameof(args)}[{index}]");

            return args[index];
        }

        private static int GetCount(object[] args) => Convert.ToInt32(GetArgument(args, 0));

        private static byte[] Pop(ProgramCode program) => program.Stack.Pop().Value;

        private static int PopInt(ProgramCode program) => ToInt(Pop(program));

        private static int ToInt(byte[] value)
        {
            var bytes = new byte[4];
            Array.Copy(value, bytes, Math.Min(value.Length, bytes.Length));
            return BitConverter.ToInt32(bytes, 0);
        }

        private static void Push(ProgramCode program, byte[] value, FB? block)
        {
            program.Stack.PushValue(value, block == null ? null : block.Value.ToString);
        }
    }
}
