using System.Collections.Generic;
using Jalmenex.STLanguage.Simulation.Application;

namespace Jalmenex.STLanguage.Application.Simulation
{
    partial class Simulator
    {
        /// <summary>
        /// The relay's memory, one 32-bit word per address. It lives as long as the simulator, so
        /// what one run saves the next one loads; a word never saved reads as 0.
        /// </summary>
        private readonly Dictionary<int, uint> _memory = new Dictionary<int, uint>();

        uint ReadMemory(int address)
        {
            return _memory.TryGetValue(address, out var value) ? value : 0;
        }

        /// <summary>
        /// The address is the operand word before the opcode.
        /// </summary>
        SimulationResult Load()
        {
            var address = _code.GetCode(_programCounter - 2, _networkPointer);
            _stack.Push(ReadMemory(address));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        SimulationResult Save()
        {
            CheckForStackCorruption();

            var address = _code.GetCode(_programCounter - 2, _networkPointer);
            _memory[address] = _stack.Pop();

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops an element index and loads the word that many addresses after the operand's one.
        /// </summary>
        SimulationResult RLoad()
        {
            CheckForStackCorruption();

            var address = _code.GetCode(_programCounter - 2, _networkPointer);
            var index = _stack.Pop();
            _stack.Push(ReadMemory((int)(address + index)));

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Pops the value first and the element index second, as RSaveI does.
        /// </summary>
        SimulationResult RSave()
        {
            CheckForStackCorruption(1);

            var address = _code.GetCode(_programCounter - 2, _networkPointer);
            var value = _stack.Pop();
            var index = _stack.Pop();
            _memory[(int)(address + index)] = value;

            _programCounter += 2;
            return SimulationResult.InProgress;
        }

        /// <summary>
        /// Like StackToStack on memory: the three operand words before the opcode are the source
        /// address, the destination address and the word count.
        /// </summary>
        SimulationResult MemoryToMemory()
        {
            var from = _code.GetCode(_programCounter - 6, _networkPointer);
            var to = _code.GetCode(_programCounter - 4, _networkPointer);
            var size = _code.GetCode(_programCounter - 2, _networkPointer);

            // Read before writing, so overlapping ranges copy the old words.
            var words = new uint[size];
            for (var i = 0; i < size; i++)
            {
                words[i] = ReadMemory(from + i);
            }
            for (var i = 0; i < size; i++)
            {
                _memory[to + i] = words[i];
            }

            _programCounter += 2;
            return SimulationResult.InProgress;
        }
    }
}
