/*
 * Opens the macro library group for one drawing document through MacroLibraryGroupFactory. It
 * passes a handler that cancels every node removal it receives, so macros cannot be deleted from
 * that library. SelectedComponent only stores a master that is set from outside, and nothing in
 * this class reads it.
 */
using System;
using System.ComponentModel;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public class MacroSelectionPresenter
    {
        private NMaster _selectedComponent;
        private readonly MacroLibraryGroupFactory _factory;
        private readonly DrawingDocument _document;

        public NMaster SelectedComponent
        {
            get => _selectedComponent;
            set => _selectedComponent = value;
        }

        public MacroSelectionPresenter(MacroLibraryGroupFactory factory, DrawingDocument document)
        {
            _document = document;
            _factory = factory;
        }

        public NLibraryGroup OpenLibraryGroup(Type documentType, NLibraryBrowser browser)
        {
            ChildNodeCancelEventHandler cancelEventHandler = args => args.Cancel = true;
            return _factory.OpenLibraryGroup(_document, browser, documentType, cancelEventHandler);
        }
    }
}
