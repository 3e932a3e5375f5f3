/*
 * Checks a chain of command processors in which each link's HandleCommand either answers a command
 * or throws UnhandledCommandException, and the tests expect the chain to hand a refused command to
 * the next link. A command that no link answers is expected to end in an ErrorResult holding an
 * UnhandledCommandException that names the command. A link that throws any other exception is
 * expected to end the chain with an ErrorResult holding the innermost exception. The results are
 * read through As<T> and ThrowIfCommandExecutedWithException, and both are expected to throw
 * ContractException on a wrong type or an error.
 */
using System;
using Xunit;

namespace CommandProcessor.Tests
{
    public class CommandChainTests
    {
        private sealed class Ping : Command
        {
        }

        private sealed class Pong : Command
        {
        }

        private sealed class Broken : Command
        {
        }

        private sealed class Answer : CommandResult
        {
            public string Text { get; }

            public Answer(string text)
            {
                Text = text;
            }
        }

        private sealed class PingProcessor : BaseCommandProcessor
        {
            public PingProcessor(BaseCommandProcessor next = null) : base(next)
            {
            }

            protected override CommandResult HandleCommand(Command command)
            {
                if (command is Ping)
                    return new Answer("ping");
                // Throwing UnhandledCommandException is how a link refuses a command, and the
                // tests expect the chain to pass such a command on.
                throw new UnhandledCommandException(command);
            }
        }

        private sealed class PongProcessor : BaseCommandProcessor
        {
            public PongProcessor(BaseCommandProcessor next = null) : base(next)
            {
            }

            protected override CommandResult HandleCommand(Command command)
            {
                switch (command)
                {
                    case Pong _:
                        return new Answer("pong");
                    case Broken _:
                        // FormatException is the innermost exception here, and the third test
                        // expects the error result to carry it rather than the outer one.
                        throw new InvalidOperationException("outer", new FormatException("inner"));
                    default:
                        throw new UnhandledCommandException(command);
                }
            }
        }

        [Fact]
        public void Command_PassesAlongTheChainToItsProcessor_AndTheResultConverts()
        {
            // PingProcessor is the head, so a Pong is first refused there and then answered by
            // PongProcessor.
            ICommandProcessor chain = new PingProcessor(new PongProcessor());

            var result = chain.Handle(new Pong()).ThrowIfCommandExecutedWithException().As<Answer>();

            Assert.Equal("pong", result.Text);
            // A Ping does get an Answer, so the exception comes only from asking for the wrong
            // result type, and its message is expected to name Answer.
            var wrongType = Assert.Throws<ContractException>(() => chain.Handle(new Ping()).As<SuccessfulWithMessageResult>());
            Assert.Contains(nameof(Answer), wrongType.Message);
        }

        [Fact]
        public void Command_NoLinkHandles_EndsInErrorResult_ThatThrowsContractException()
        {
            ICommandProcessor chain = new PingProcessor(new PongProcessor());

            var result = chain.Handle(new Unknown());

            var error = Assert.IsType<ErrorResult>(result);
            var unhandled = Assert.IsType<UnhandledCommandException>(error.Exception);
            Assert.Contains(nameof(Unknown), unhandled.Message);
            // The ContractException is expected to wrap the very exception held in the error
            // result.
            var thrown = Assert.Throws<ContractException>(() => result.ThrowIfCommandExecutedWithException());
            Assert.Same(unhandled, thrown.InnerException);
        }

        [Fact]
        public void Processor_ThatFails_EndsTheChainWithTheBaseException()
        {
            // PongProcessor is the head, so Broken fails at the first link, and the failure is
            // expected to end the chain there.
            ICommandProcessor chain = new PongProcessor(new PingProcessor());

            var error = Assert.IsType<ErrorResult>(chain.Handle(new Broken()));

            Assert.Equal("inner", Assert.IsType<FormatException>(error.Exception).Message);
        }

        private sealed class Unknown : Command
        {
        }
    }
}
