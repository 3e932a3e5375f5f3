/*
 * Handles a change-target-platform rule command asynchronously and returns a Task for the caller
 * to await.
 */
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Commands;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IExecuteChangeTargetPlatformRuleProcessor
{
	Task Handle(ChangeTargetPlatformRuleCommand command);
}
