/*
 * Compiles the user program into memory, pads it and splits it into device frames, then passes the
 * frames to a programming controller along with a ProjectDeviceLoader that carries the
 * configuration parameters. While the write runs, handlers throw CompilerException for
 * out-of-memory and device-incompatible element events. A CompilerException found at the base of
 * an AggregateException is shown to the user and reported as a false result instead of being
 * propagated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    public sealed class DefaultBuildEnvironment: IBuildEnvironment
    {
        readonly IProjectSettingsFacade _projectSettingsFacade;

        readonly IFormView _mainView;

        public DefaultBuildEnvironment(IProjectSettingsFacade projectSettingsFacade, IFormView mainView)
        {
            _projectSettingsFacade = projectSettingsFacade;
            _mainView = mainView;
        }


        static void PackUserProgramAsync(Stream framesStream, IEnumerable<byte> userProgram, DeviceDescription deviceDescription)
        {
            List<byte> userProgramList = userProgram.ToList();
            // Pads with 0xFF until the length is a nonzero multiple of 8: 13 bytes become 16, an
            // empty program becomes eight 0xFF bytes, and 16 bytes are left unchanged.
            while (userProgramList.Count == 0 || userProgramList.Count % 8 != 0)
            {
                userProgramList.Add(0xFF);
            }

            new Frames().MakeFrames(deviceDescription, userProgramList.ToArray(),
                userProgramList.Count, new BinaryWriter(framesStream));
        }

        public async Task<bool> WriteUserProgram(DomainLayer.Compilers.BaseCompiler compiler, IProgrammingController programmingController, IProgrammingView programmingView,
            DeviceDescription deviceDescription, IEnumerable<IConfigurationParameters> configurationParameters, IMessageStreamOut messenger)
        {
            try
            {
                // The handlers stay registered only until eventToken is disposed at the end of the
                // try block, so these events throw CompilerException only during this write.
                using var eventToken = DomainEvents.RegisterHandler((OutOfMemoryEvent ev) =>
                {
                    throw new CompilerException(ev.Message);

                }).Union(DomainEvents.RegisterHandler((ElementNotCompatibleWithDeviceEvent ev) => { throw new CompilerException(ev.Message, new[] { ev.Element }); }));
                using var memoryStream = new MemoryStream();
                using var framesStream = new MemoryStream();

                await compiler.RunAsync(memoryStream, null, default).WithAggregatedExceptions();

                PackUserProgramAsync(framesStream, memoryStream.ToArray(), deviceDescription);

                var loader = new ProjectDeviceLoader(programmingView, configurationParameters, _projectSettingsFacade);
                return await programmingController.Programming(framesStream, loader, messenger);
            }
            catch (AggregateException ex)
            {
                // Only a CompilerException at the base of the flattened aggregate is handled here.
                // Any other AggregateException is rethrown, and exceptions of other types are not
                // caught at all.
                if (ex.Flatten()
                    .GetBaseException() is CompilerException compilerEx)
                {
                    new CompilerExceptionHandler(_mainView).Handle(compilerEx, compiler);
                    messenger.WriteMessage(Resources.ST_RemoveCompilerErrorsBeforeWriting);
                    return false;
                }

                throw;
            }
        }
    }
}
