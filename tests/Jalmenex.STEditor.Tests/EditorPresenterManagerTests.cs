/*
 * Drives an editor presenter manager through three scenarios: renaming several selections at once,
 * entering and leaving simulation mode, and navigating. The manager is wired to one in-memory fake
 * that stores the source documents and ignores every output notification. Each test stores a
 * document under "unit" before it creates the manager. The tests check both the stored source and
 * the editor text read back by line number.
 */
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using CommunityToolkit.Mvvm.Messaging;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.ApplicationLayer;
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Editor;
using Jalmenex.STEditor.Editor.Text;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Jalmenex.STEditor.Infrastructure.Adapters.Converters;
using Jalmenex.STEditor.Infrastructure.Adapters.Simulation;
using Jalmenex.STLanguage.Application.BoundaryObjects;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Infrastructure.Adapters.Compilation;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using Xunit;

namespace Jalmenex.STEditor.Tests
{
    public class EditorPresenterManagerTests
    {
        /// <summary>
        /// Serves as the unit collection, the source repository and the output adapter at once, so
        /// whatever the manager stores can be read back from Documents.
        /// </summary>
        private sealed class Units : IUnitCollection, ISourceDocumentRepository, IOutputAdapter
        {
            public readonly Dictionary<string, SourceDocument> Documents = new Dictionary<string, SourceDocument>();

            /// <summary>
            /// Only a stored file id yields a compilation unit; any other id gives null.
            /// </summary>
            public ICompilationUnit GetCompilationUnit(string sourceFileId) =>
                Documents.ContainsKey(sourceFileId) ? new Unit(sourceFileId) : null;

            public SourceDocument LoadByFileId(string fileId) => Documents.TryGetValue(fileId, out var document) ? document : null;
            public void Store(SourceDocument document) => Documents[document.FileId] = document;

            /// <summary>
            /// Notifications from the manager are accepted and dropped, because the tests check
            /// stored state rather than calls.
            /// </summary>
            public void NotifyOnUndoRedoChanged(string unitUniqueId, bool canUndo, bool canRedo) { }
            public void RequestNavigationToFunction(string targetSourceUniqueId, ApplicationLayer.BoundaryObjects.NavigationData navigationData) { }
            public void RequestNavigationToFunctionBlock(string targetSourceUniqueId, ApplicationLayer.BoundaryObjects.NavigationData navigationData) { }
            public void NotifyOnFunctionChanged(CompilationUnitData unitData) { }
            public void NotifyOnFunctionBlockChanged(CompilationUnitData unitData) { }
            public void NotifyOnSourceCodeChanged(string sourceCode, string sourceFileId) { }
        }

        /// <summary>
        /// A unit with an empty syntax tree and no errors; each read builds a new tree and a new
        /// empty error array.
        /// </summary>
        private sealed class Unit : ICompilationUnit
        {
            public Unit(string sourceFileId) => SourceFileId = sourceFileId;
            public string SourceFileId { get; }
            public AbstractSyntaxTree AST => new AbstractSyntaxTree(Enumerable.Empty<SyntaxNode>());
            public IReadOnlyCollection<ProgramError> Errors => new ProgramError[0];
        }

        private static EditorPresenterManager Create(Units units)
        {
            var presenters = new EditorPresenterCollection();
            var factory = new EditorPresenterFactory(units, new EditorScaleStore(), units);
            var viewModels = new SimulationVariableViewModelFactory(new UpdateSimulationVariableService(), new TimeValueConverter(), new DateTimeValueConverter());
            // The same fake fills the repository, collection and output roles, and the navigator
            // shares the presenter collection and the factory with the manager.
            return new EditorPresenterManager(units, factory, units, viewModels, presenters,
                new EditorModeSourceCodeNavigator(presenters, units, factory), null, WeakReferenceMessenger.Default);
        }

        /// <summary>
        /// Offsets count characters from the start of the whole document, across line breaks.
        /// </summary>
        private static TextSegment Segment(int start, int length) => new TextSegment { StartOffset = start, Length = length };

        [Fact]
        public void EditSourceCode_ReplacesEverySelectionInTheEditorAndTheStoredSource()
        {
            var units = new Units();
            units.Store(new SourceDocument("unit", "x := x + 1;\ny := x;"));
            var manager = Create(units);

            // In "x := x + 1;\ny := x;", offsets 0, 5 and 17 are the three x's, all positions in
            // the unedited text. The expected result shows each one replaced, even though the
            // first replacement already makes the text four characters longer.
            manager.EditSourceCode(new[] { new TextSelectionsInFile("unit", new[] { Segment(0, 1), Segment(5, 1), Segment(17, 1) }) }, "count");

            const string renamed = "count := count + 1;\ny := count;";
            Assert.Equal(renamed, units.Documents["unit"].Code);
            Assert.Equal("y := count;", manager.GetTextByLineNumber(2, "unit"));
        }

        /// <summary>
        /// Makes the mode switch do nothing, so only the manager's own handling of the round trip
        /// is exercised.
        /// </summary>
        private sealed class NoSwitch : ISwitchEditorToSimulationModeService
        {
            public void SwitchToSimulationMode(string sourceFileId) { }
        }

        [Fact]
        public void SimulationModeEnteredAndLeft_LeavesTheEditedTextAsItWas()
        {
            var units = new Units();
            units.Store(new SourceDocument("unit", "x := 1;"));
            var manager = Create(units);
            // Offset 5 in "x := 1;" is the digit, so the edit gives "x := 2;".
            manager.EditSourceCode(new[] { new TextSelectionsInFile("unit", new[] { Segment(5, 1) }) }, "2");

            manager.SwitchToSimulationMode(new NoSwitch());
            manager.SwitchToEditorMode();

            Assert.Equal("x := 2;", manager.GetTextByLineNumber(1, "unit"));
        }

        [Fact]
        public void TryNavigateTo_OpensTheEditorOnceAndFailsForAnUnknownFile()
        {
            var units = new Units();
            units.Store(new SourceDocument("unit", "x := 1;"));
            var manager = Create(units);

            // The stored "unit" opens; "other" has no stored document, so navigation to it reports
            // false.
            Assert.True(manager.TryNavigateTo(new NavigationData(1, 1, 1, 2), "unit"));
            Assert.False(manager.TryNavigateTo(new NavigationData(1, 1, 1, 2), "other"));

            var viewModel = manager.GetEditorPresenter("unit").EditorViewModel;
            Assert.Equal((1, 2), (viewModel.TextSelection.End.Line, viewModel.TextSelection.End.Column));
            // Exactly one editor is open afterwards, so the failed navigation opened nothing.
            Assert.Equal(new[] { "unit" }, manager.GetOpenEditorCompilationUnitIds());
        }
    }
}
