/*
 * These tests read back saved connector store models and saved projects. The first two serialize
 * an array typed as the base store model through System.Text.Json, with ConnectorConverter among
 * the options, and expect each element to come back as its own subtype and to rebuild the same
 * kind of connector with its id, route and execution order. The last two run the main window with
 * the save-file dialog rebound to a fixed temporary path: they place an element, save the project,
 * open the file again and check that the element's setting came back.
 */
using System;
using System.Linq;
using System.Text.Json;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Ninject;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// One options instance serves both writing and reading; the converter has to be there on
        /// both sides, because the array is declared as the base type and each element must come
        /// back as its subtype.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new() { Converters = { new ConnectorConverter() } };

        /// <summary>
        /// Builds a new array on every call, so the expected points are never the same objects the
        /// connector was given. The route runs right and then down: (10,20) to (40,20) to (40,60).
        /// </summary>
        private static NPointF[] Route() => new[] { new NPointF(10, 20), new NPointF(40, 20), new NPointF(40, 60) };

        [Fact]
        public void SavedConnectionsReadBackAsTheSameKindOfLine()
        {
            var simple = new Connector(RoutableConnectorType.DynamicHV, Route()) { UniqueId = Guid.NewGuid() };
            var feedback = new FeedBackConnector(RoutableConnectorType.DynamicHV, Route()) { UniqueId = Guid.NewGuid(), Order = 3 };
            // The array is typed as the base model, so the simple and the feedback models are
            // written through the same element type.
            BaseConnectorStoreModel[] saved = { SimpleConnectorStoreModel.From(simple), FeedBackConnectorStoreModel.From(feedback) };

            var json = JsonSerializer.Serialize(saved, Options);
            var read = JsonSerializer.Deserialize<BaseConnectorStoreModel[]>(json, Options);

            var readSimple = Assert.IsType<SimpleConnectorStoreModel>(read[0]).CreateConnector();
            var readFeedback = Assert.IsType<FeedBackConnectorStoreModel>(read[1]);
            // The connector's Order of 3 is carried as OrderExecution on the store model.
            Assert.Equal(3, readFeedback.OrderExecution);
            Assert.IsType<FeedBackConnector>(readFeedback.CreateConnector());
            Assert.Equal(simple.UniqueId, readSimple.UniqueId);
            // Points are compared as (X, Y) tuples in order, which checks each coordinate of the
            // route.
            Assert.Equal(Route().Select(p => (p.X, p.Y)), readSimple.Points.Select(p => (p.X, p.Y)));
        }

        /// <summary>
        /// A feedback line read back keeps its place in the execution order.
        /// </summary>
        [Fact]
        public void AFeedbackLineReadBackKeepsItsExecutionOrder()
        {
            var feedback = new FeedBackConnector(RoutableConnectorType.DynamicHV, Route()) { UniqueId = Guid.NewGuid(), Order = 3 };
            var json = JsonSerializer.Serialize(new BaseConnectorStoreModel[] { FeedBackConnectorStoreModel.From(feedback) }, Options);

            var read = JsonSerializer.Deserialize<BaseConnectorStoreModel[]>(json, Options);

            // Here the order is checked on the connector rebuilt from the model, not only on the
            // model.
            Assert.Equal(3, Assert.IsType<FeedBackConnectorStoreModel>(read[0]).CreateConnector().Order);
        }

        /// <summary>
        /// The not-equal compare of the library, saved with the project, comes back when the
        /// project is opened.
        /// </summary>
        [Fact]
        public void ANotEqualCompareSavedWithTheProjectOpensAgain()
        {
            // A fresh GUID file name in the temp folder keeps runs from colliding; this is the
            // path the rebound dialog gives when the project is saved.
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            // Rebinding IShowSaveFileDialog to a fixed answer lets SaveProject write to file
            // without a dialog being shown.
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SchemeEditorJobsTests.SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var view = await SchemeEditorJobsTests.NewProjectAsync(kernel, form);
                SchemeEditorJobsTests.PlaceFromPalette(form, view, "NE", 300, 100);
                // The project is saved to file through the rebound dialog and then opened from the
                // same file.
                await form.SerializationPresenter.SaveProject((DrawingDocument)view.Document, true);
                await form.OpenProjectFileAsync(file);
                Assert.Empty(MainWindow.Messages);
                // Single requires exactly one compare element after reopening, and its TypeFB must
                // still be NotEqual.
                Assert.Equal(FB.NotEqual, form.GetProjectDocument().ActiveLayer.Nodes.OfType<ElementCompare>().Single().TypeFB);
            });
        }

        /// <summary>
        /// A constant keeps its comment when the project is saved and opened again.
        /// </summary>
        [Fact]
        public void AConstantKeepsItsCommentWhenTheProjectIsOpenedAgain()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".owle");
            MainWindow.Run(rebind: kernel => kernel.Rebind<ApplicationLayer.IShowSaveFileDialog>().ToConstant(new SchemeEditorJobsTests.SaveFileDialogAnswer(file)), job: async (kernel, form) =>
            {
                MainWindow.JoinStModule(kernel);
                var view = await SchemeEditorJobsTests.NewProjectAsync(kernel, form);
                // Presses the command that, together with the Place call below, puts on the scheme
                // the one constant that the next line finds.
                await CommandsJobsTests.Press(form, "nCommand47");
                CommandsJobsTests.Place(view, new NPointF(150, 50));
                view.Document.ActiveLayer.Nodes.OfType<ElementConstant>().Single().Property.Comment = "setpoint";
                await form.SerializationPresenter.SaveProject((DrawingDocument)view.Document, true);
                await form.OpenProjectFileAsync(file);
                // The opened document must be a new object, so the comment checked next comes from
                // the file and not from the document still in memory.
                Assert.NotSame(view.Document, form.GetProjectDocument());
                Assert.Equal("setpoint", form.GetProjectDocument().ActiveLayer.Nodes.OfType<ElementConstant>().Single().Property.Comment);
            });
        }
    }
}
