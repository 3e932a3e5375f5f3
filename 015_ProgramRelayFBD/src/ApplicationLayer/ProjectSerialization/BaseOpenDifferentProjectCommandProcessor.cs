/*
 * Initializes deserialized elements one at a time, in the order given. Before each element the
 * progress host is advanced by one, so three elements starting at 0 end at 3. Each element's
 * initialization tasks are awaited together on the default scheduler. Failures that are only
 * ChildPropertyMacroException are absorbed; any other failure is rethrown and stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public abstract class BaseOpenDifferentProjectCommandProcessor
    {
        protected static async Task InitializeElements(IEnumerable<Element> elements, IProgressHost<int> progressHost, IInitializeElementService initializeElement)
        {
            var taskFactory = new TaskFactory(TaskScheduler.Default);

            foreach (var element in elements)
            {
                progressHost.Report(progressHost.Value + 1);

                var tasks = initializeElement.InitializeDeserializedElement(element).ToArray();

                // Elements that return no tasks are skipped without awaiting.
                if (tasks.Length != 0)
                {
                    try
                    {
                        await taskFactory.WhenAll(tasks).WithAggregatedExceptions();
                    }
                    catch (AggregateException ae)
                    {
                        // Handle rethrows an AggregateException holding the exceptions the
                        // predicate rejects, so one failure that is not
                        // ChildPropertyMacroException leaves the remaining elements uninitialized.
                        ae.Flatten().Handle(item => item is ChildPropertyMacroException);
                    }
                }
            }
        }
    }
}
