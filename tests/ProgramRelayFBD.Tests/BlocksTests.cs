/*
 * Runs function blocks from Methods.Blocks directly on the stack of a generated ProgramCode, one
 * scan cycle per helper call. Each helper pushes the block's inputs as 4-byte integers and calls
 * the block, passing the cycle time for the timer. It then pops the single output and reads it as
 * a boolean. Each test sets and then clears the first-run flag before its cycles. A block keeps
 * its state from one call to the next, so the asserted outputs depend on the order of the cycles
 * in a test.
 */
using System;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Simulator;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class BlocksTests
    {
        private static ProgramCode Program()
        {
            // Builds the smallest device the generator needs: 2-byte instructions, 4-byte stack
            // cells, alignment 1 and one RAM storage.
            var description = new DeviceDescription
            {
                DeviceFamily = new DefaultSystem(),
                Architecture = { InstructionSize = 2, StackCellSize = 4, Alignment = 1 }
            };
            description.Architecture.StorageDescriptions.Add(new StorageDescription { StorageType = StorageType.Ram, Size = -1 });
            var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(description), new GeneratorFacade(description),
                new DetermineVariableStorageByReferences(), new InstanceMapBuilder(), true);
            generator.Initialize();
            return generator.CreateProgram();
        }

        /// <summary>
        /// One cycle of an on-delay timer of 1 s: the input, then the preset, as the element puts them.
        /// </summary>
        private static bool OnDelayCycle(ProgramCode program, bool input, double seconds)
        {
            // The input goes first and the preset last, so the preset is on top of the stack when
            // the block runs; 1000 is the one second in milliseconds.
            program.Stack.PushValue(BitConverter.GetBytes(input ? 1 : 0));
            program.Stack.PushValue(BitConverter.GetBytes(1000));
            Methods.Blocks[FB.TON](program, 7, TimeSpan.FromSeconds(seconds));
            // Any nonzero Int32 is read as on.
            return BitConverter.ToInt32(program.Stack.Pop().Value, 0) != 0;
        }

        [Fact]
        public void OnDelayTimer_SwitchesOnWhenTheInputHasBeenOnForItsTimeAndOffWithTheInput()
        {
            var program = Program();
            Methods.SetFirstRun(true);
            Methods.SetFirstRun(false);

            // The input first seen on at 10 s starts the delay: at 10.9 s only 0.9 s of the 1000
            // ms have passed, and at 11 s the full second has.
            Assert.False(OnDelayCycle(program, true, 10));
            Assert.False(OnDelayCycle(program, true, 10.9));
            Assert.True(OnDelayCycle(program, true, 11));
            // Dropping the input turns the output off at once. Raising it again at 12 s starts a
            // new delay, so the output is still off.
            Assert.False(OnDelayCycle(program, false, 11.5));
            Assert.False(OnDelayCycle(program, true, 12));
            // Each block takes its inputs and leaves one output, which the helper pops, so the
            // stack ends empty.
            Assert.Equal(0, program.Stack.Count);
        }

        /// <summary>
        /// One cycle of a count-up counter to 2: the count input, the reset, then the preset.
        /// </summary>
        private static bool CountUpCycle(ProgramCode program, bool count, bool reset)
        {
            // Pushed in the order count, reset, preset; 2 is the preset.
            program.Stack.PushValue(BitConverter.GetBytes(count ? 1 : 0));
            program.Stack.PushValue(BitConverter.GetBytes(reset ? 1 : 0));
            program.Stack.PushValue(BitConverter.GetBytes(2));
            Methods.Blocks[FB.CTU](program, 3);
            return BitConverter.ToInt32(program.Stack.Pop().Value, 0) != 0;
        }

        [Fact]
        public void CountUpCounter_CountsRisingEdgesToItsPresetAndTheResetClearsIt()
        {
            var program = Program();
            Methods.SetFirstRun(true);
            Methods.SetFirstRun(false);

            // Trace: the first cycle counts 1. The second is no new rising edge, so the count
            // stays 1. The off cycle rearms the edge, and the next rise makes 2, which turns the
            // output on. The reset clears it, and one rise after that is only 1.
            Assert.False(CountUpCycle(program, true, false));
            Assert.False(CountUpCycle(program, true, false));
            Assert.False(CountUpCycle(program, false, false));
            Assert.True(CountUpCycle(program, true, false));
            Assert.False(CountUpCycle(program, false, true));
            Assert.False(CountUpCycle(program, true, false));
        }

        /// <summary>
        /// One cycle of a trigger: its inputs in the block's order, the first lowest on the stack.
        /// </summary>
        private static bool TriggerCycle(ProgramCode program, FB block, params bool[] inputs)
        {
            foreach (var input in inputs)
                program.Stack.PushValue(BitConverter.GetBytes(input ? 1 : 0));
            Methods.Blocks[block](program, 11);
            return BitConverter.ToInt32(program.Stack.Pop().Value, 0) != 0;
        }

        [Fact]
        public void ResetSetTrigger_IsSetBySAndResetByRWhichWins()
        {
            var program = Program();
            Methods.SetFirstRun(true);
            Methods.SetFirstRun(false);

            // The inputs are R then S. S alone sets the output, which holds with both off; both on
            // gives off, since R wins; R alone resets.
            Assert.True(TriggerCycle(program, FB.TriggerRS, false, true));
            Assert.True(TriggerCycle(program, FB.TriggerRS, false, false));
            Assert.False(TriggerCycle(program, FB.TriggerRS, true, true));
            Assert.True(TriggerCycle(program, FB.TriggerRS, false, true));
            Assert.False(TriggerCycle(program, FB.TriggerRS, true, false));
        }

        [Fact]
        public void DTrigger_TakesDWhenCRisesAndIsSetBySAndResetByR()
        {
            var program = Program();
            Methods.SetFirstRun(true);
            Methods.SetFirstRun(false);

            // Read with the inputs S, D, C and R: C rising with D on sets the output, D off
            // without a new rise of C keeps it, and R resets it. With S and R both on the output
            // is on, and it holds with everything off.
            Assert.False(TriggerCycle(program, FB.DTrig, false, true, false, false));
            Assert.True(TriggerCycle(program, FB.DTrig, false, true, true, false));
            Assert.True(TriggerCycle(program, FB.DTrig, false, false, true, false));
            Assert.False(TriggerCycle(program, FB.DTrig, false, true, false, true));
            Assert.True(TriggerCycle(program, FB.DTrig, true, false, false, true));
            Assert.True(TriggerCycle(program, FB.DTrig, false, false, false, false));
            Assert.Equal(0, program.Stack.Count);
        }
    }
}
