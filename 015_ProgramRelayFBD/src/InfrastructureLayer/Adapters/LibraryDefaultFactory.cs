/*
 * Builds the library tabs of the diagram editor for the device of the current drawing. The tabs
 * come in this order: a fixed tab of logic, arithmetic, compare and bit functions; a fixed tab of
 * triggers, timers and counters; a macro group made by MacroLibraryGroupFactory; two ST tabs, only
 * when the device supports ST; and last the device-specific elements from the device description.
 * The fixed documents and the device-specific group documents share _stableComponentsDocuments,
 * keyed by group name. BuilderExclusiveElements reads that dictionary to skip elements already
 * present, so it must run after the fixed tabs exist. Every document stored in that dictionary
 * cancels all node removals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Specifications;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Components.Library;
using ProgramRelayFBD.Properties;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// An instance keeps its group documents between calls. Because of that, a second
    /// InitializeLibrary replaces the fixed-group entries, while device-specific groups already in
    /// the dictionary are reused.
    /// </summary>
    internal sealed class LibraryDefaultFactory : ILibraryFactory
    {
        /// <summary>
        /// Имя библиотеки блоков логических элеменнтов.
        /// </summary>
        private const string NAME_GROUP_FUNCTION = "Function";

        /// <summary>
        /// Имя библиотеки функциональных блоков.
        /// </summary>
        internal const string NAME_GROUP_FUNCTIONBLOCK = "FunctionBlock";

        /// <summary>
        /// Псевдоним библиотеки макросов.
        /// </summary>
        internal const string NameGroupMacroes = "Macroes";

        /// <summary>
        /// Псевдоним библиотеки ST-функций.
        /// </summary>
        internal const string NameGroupStFunctions = "fxST";

        /// <summary>
        /// Псевдоним библиотеки ST-функциональных блоков.
        /// </summary>
        internal const string NameGroupStFunctionBlocks = "fbST";

        /// <summary>
        /// Пространство имен.
        /// </summary>
        internal const string NamespaceName = "ProgramRelayFBD.";

        /// <summary>
        /// Контроллер библиотеки.
        /// </summary>
        private readonly LibraryPresenter _libraryController;

        /// <summary>
        /// Документы константных библиотек.
        /// </summary>
        private readonly Dictionary<string, NLibraryDocument> _stableComponentsDocuments;

        /// <summary>
        /// Фабрика групп макросов библиотеки.
        /// </summary>
        private readonly MacroLibraryGroupFactory _macroLibraryGroupFactory;

        /// <summary>
        /// Сервис вкладки библиотеки.
        /// </summary>
        private readonly AddLibraryComponentTabService _addLibraryComponentTab;

        /// <summary>
        /// Специфицикатор поддержки элементов целевым устройством.
        /// </summary>
        private readonly ElementSupportedSpecification _supportedSpecification;

        /// <summary>
        /// Создает экземпляр класса LibraryDefaultFactory.
        /// </summary>
        /// <param name="libraryController">Контроллер библиотеки.</param>
        public LibraryDefaultFactory(
            LibraryPresenter libraryController,
            MacroLibraryGroupFactory macroLibraryGroupFactory)
        {
            _libraryController = libraryController;
            _stableComponentsDocuments = new();
            _macroLibraryGroupFactory = macroLibraryGroupFactory;
            // The tab service is bound to the controller's library browser, so every tab made here
            // appears in that browser.
            _addLibraryComponentTab = new(libraryController.LibraryBrowser);
            // Built from the target device's element list given by the controller. It filters
            // elements only when the drawing's device is "macro".
            _supportedSpecification = new ElementSupportedSpecification(
                _libraryController.GetTargetDeviceDescription().listElements);
        }

        /// <summary>
        /// Инициализация библиотеки функциональных блоков.
        /// </summary>
        /// <param name="documentContainer">Интерфейс служебных функций документа библиотеки.</param>
        /// <param name="typeLibraryDocument">Тип библиотеки.</param>
        public void InitializeLibrary(
            IDocumentContainerWithLibraryComponents documentContainer,
            Type typeLibraryDocument)
        {
            // The container's Document must be a DrawingDocument, or this cast throws
            // InvalidCastException.
            var drawing = (DrawingDocument)documentContainer.Document;
            CreateFunctionLibrary(_libraryController, drawing, typeLibraryDocument);
            CreateFunctionBlockLibrary(_libraryController, drawing, typeLibraryDocument);
            CreateMacroesLibrary(drawing, typeLibraryDocument);
            // The ST tabs are added only when StSupportedSpecification accepts the drawing's
            // device description.
            if (StSupportedSpecification.Instance.IsSatisfied(drawing.DeviceDescription))
            {
                AddStFunctionTabToLibrary(drawing);
                AddStFunctionBlockTabToLibrary(drawing);
            }
            // Runs last so its duplicate check can see the fixed groups registered above. Passing
            // default(TypeDocument), the enum's zero value, limits it to list entries of that
            // document type.
            BuilderExclusiveElements(drawing, typeLibraryDocument, default(TypeDocument));
        }

        /// <summary>
        /// Построение уникальных элементов библиотеки.
        /// </summary>
        /// <param name="drawing">Документ текущей схемы.</param>
        /// <param name="typeLibraryDocument">Тип библиотеки.</param>
        /// <param name="typeDocument">Тип доступной документации.</param>
        private void BuilderExclusiveElements(
            DrawingDocument drawing,
            Type typeLibraryDocument,
            TypeDocument typeDocument)
        {
            foreach (var itemElements in drawing.DeviceDescription.listElements)
            {
                if (itemElements.TypeDocument != typeDocument)
                {
                    continue;
                }
                // Searches all stored documents, looking at Element children of NMaster nodes, and
                // matches on both TypeFB and the runtime class name. Example: an entry with TypeFB
                // FB.AND and NameType "ElementLogic" is skipped if the AND element above sits as
                // such a child. Documents created earlier in this loop are included, so a repeated
                // entry is added only once.
                var item = _stableComponentsDocuments.Values.SelectMany(item => item.Nodes.OfType<NMaster>()).SelectMany(item => item.Nodes.OfType<Element>())
                    .Where(child => child != null && child.TypeFB == itemElements.TypeFB && child.GetType().Name == itemElements.NameType);
                if (item.Any())
                {
                    continue;
                }
                // For a "macro" device, matched ignoring case, entries the target device does not
                // support are dropped.
                if (string.Equals(
                        drawing.DeviceDescription.Dev,
                        "macro",
                        StringComparison.OrdinalIgnoreCase)
                    && !_supportedSpecification.IsSatisfied(itemElements))
                {
                    continue;
                }
                var nameGroup = itemElements.NameGroup;
                // Group documents are created on first use, keyed by NameGroup with the
                // dictionary's default case-sensitive comparison. A NameGroup of "Function" or
                // "FunctionBlock" adds to the fixed tabs built earlier instead of making a new
                // one.
                if (!_stableComponentsDocuments.TryGetValue(nameGroup, out NLibraryDocument baseDocument))
                {
                    // typeLibraryDocument must have a parameterless constructor and derive from
                    // LibraryDocumentBase.
                    baseDocument = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
                    baseDocument.Info.Title = nameGroup;
                    baseDocument.EventSinkService.NodeRemoving += (args) => { args.Cancel = true; };
                    _stableComponentsDocuments[nameGroup] = baseDocument;
                    // Device-specific tabs get no icons. The tab is created before the element is
                    // built, so it stays even if building the element fails below.
                    _addLibraryComponentTab.AddTabFromDocument(baseDocument, nameGroup, null, null);
                }
                try
                {
                    // Without an assembly qualifier, Type.GetType looks only in the calling
                    // assembly and the core library. For example, NameType "ElementTimerTON"
                    // resolves to "ProgramRelayFBD.ElementTimerTON".
                    var elementType = Type.GetType(NamespaceName + itemElements.NameType);
                    if (elementType == null)
                    {
                        // Turned into a message box by the catch below, and the loop then goes on
                        // to the next entry.
                        throw new ArgumentException(
                            String.Format(Resources.String525, itemElements.NameType));
                    }
                    // The element class needs a constructor taking (Title, TypeFB). If it has
                    // none, Activator throws MissingMethodException, which is caught below. An
                    // InvalidCastException from a type that is not an Element is not caught and
                    // leaves the method.
                    Element element = (Element)Activator.CreateInstance(
                        elementType,
                        itemElements.Title,
                        itemElements.TypeFB);
                    element.Initialize(null);
                    DrawingDocument.AddElementToLibrary(baseDocument, element, element.Title, drawing);
                }
                catch (MissingMethodException error)
                {
                    // Each failure is reported on its own and does not stop the remaining entries.
                    MessageBoxEx.Show(error.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                }
                catch (ArgumentException error)
                {
                    MessageBoxEx.Show(error.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error);
                }
            }
        }

        /// <summary>
        /// Инициализация группы функциональных блоков
        /// в разделе "Стандарт" библиотеки.
        /// </summary>
        /// <param name="drawing">Документ схемы элеменнтов.</param>
        /// <param name="typeLibraryDocument">Тип библиотеки.</param>
        private void CreateFunctionLibrary(
            ILibraryController library,
            DrawingDocument drawing,
            Type typeLibraryDocument)
        {
            // typeLibraryDocument must derive from LibraryDocumentBase. The tab title comes from
            // resources.
            LibraryDocumentBase document = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
            document.Info.Title = Resources.String3;
            // Adding the elements is bracketed by BeginInit and EndInit.
            document.BeginInit();
            // The four logic elements reuse one variable. Each is initialized before it is added
            // and takes its caption from a resource string rather than from its own Title.
            var element = new ElementLogic("AND", new NPointF(0, 0), false, 2, 1, 1, FB.AND);
            element.Initialize(null);
            DrawingDocument.AddElementToLibrary(document, element, Resources.String10, drawing);
            element = new ElementLogic("OR", new NPointF(0, 0), false, 2, 1, 0, FB.OR);
            element.Initialize(null);
            DrawingDocument.AddElementToLibrary(document, element, Resources.String11, drawing);
            element = new ElementLogic("NOT", new NPointF(0, 0), true, 1, 1, 0, FB.NOT);
            element.Initialize(null);
            DrawingDocument.AddElementToLibrary(document, element, Resources.String12, drawing);
            element = new ElementLogic("XOR", new NPointF(0, 0), false, 2, 1, 0, FB.XOR);
            element.Initialize(null);
            DrawingDocument.AddElementToLibrary(document, element, Resources.String13, drawing);
            // The remaining functions are added with their own Title as caption.
            foreach (var item in new Element[]
            {
                new ElementAriphmetic("ADD", FB.ADD0),
                new ElementAriphmetic("SUB", FB.SUB0),
                new ElementAriphmetic("MUL", FB.MUL0),
                new ElementAriphmetic("DIV", FB.DIV0),
                new ElementAriphmetic("MOD", FB.MOD),
                new ElementCompare("EQ", FB.EQ),
                new ElementCompare("GT", FB.GT),
                new ElementSEL("SEL"),
                new ElementSHIFT("SHL", FB.SHL),
                new ElementSHIFT("SHR", FB.SHR),
                new ElementEXTRACT("EXTRACT"),
                new ElementPUTBIT("PUTBIT"),
                new ElementDECODE32("DC32", FB.DC32),
                new ElementDECODE32("CD32", FB.CD32),
            })
            {
                item.Initialize(null);
                DrawingDocument.AddElementToLibrary(document, item, item.Title, drawing);
            }
            document.EndInit();
            // The removal handler is attached after EndInit. Cancelling every removal keeps users
            // from deleting the built-in functions from the tab.
            document.EventSinkService.NodeRemoving += (args) => { args.Cancel = true; };
            // BuilderExclusiveElements depends on this key for its duplicate check and for merging
            // device entries that name the same group.
            _stableComponentsDocuments[NAME_GROUP_FUNCTION] = document;
            // The icon is read from the manifest resources of the drawing's assembly as
            // "ProgramRelayFBD.Resources.fxOne.ico". The large bitmap keeps the icon's own size;
            // the 16×16 copy is the small image. Both icons are disposed once their bitmaps exist.
            using (Stream stream = drawing.GetType().Assembly.GetManifestResourceStream(
                NamespaceName + "Resources.fxOne.ico"))
            {
                using var icon = new Icon(stream);
                using var icon16 = new Icon(icon, 16, 16);
                _addLibraryComponentTab.AddTabFromDocument(
                    document,
                    NAME_GROUP_FUNCTION,
                    icon.ToBitmap(),
                    icon16.ToBitmap());
            }
        }

        /// <summary>
        /// Инициализация группы функциональных блоков
        /// в разделе "Функциональные блоки" библиотеки.
        /// </summary>
        /// <param name="drawing">Документ схемы элеменнтов.</param>
        /// <param name="typeLibraryDocument">Тип библиотеки.</param>
        private void CreateFunctionBlockLibrary(
            ILibraryController library,
            DrawingDocument drawing,
            Type typeLibraryDocument)
        {
            var document = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
            document.Info.Title = Resources.FunctionBlock;
            document.BeginInit();
            // Each block gets its settings from FunctionalBlocksDirector.From for its own element
            // type.
            var elements = new Element[]
            {
                new ElementTriggerRS(
                    "RS",
                    FunctionalBlocksDirector.From<ElementTriggerRS>()),
                new ElementTriggerSR(
                    "SR",
                    FunctionalBlocksDirector.From<ElementTriggerSR>()),
                new ElementRTRIG(
                    "RTRIG",
                    FunctionalBlocksDirector.From<ElementRTRIG>()),
                new ElementFTRIG(
                    "FTRIG",
                    FunctionalBlocksDirector.From<ElementFTRIG>()),
                new ElementDTRIG(
                    "DTRIG",
                    FunctionalBlocksDirector.From<ElementDTRIG>()),
                new ElementTimerTP(
                    "TP",
                    FunctionalBlocksDirector.From<ElementTimerTP>()),
                new ElementTimerTON(
                    "TON",
                    FunctionalBlocksDirector.From<ElementTimerTON>()),
                new ElementTimerTOF(
                    "TOF",
                    FunctionalBlocksDirector.From<ElementTimerTOF>()),
                new ElementBLINK(
                    "BLINK",
                    FunctionalBlocksDirector.From<ElementBLINK>()),
                new ElementCounterCT(
                    "CT",
                    FunctionalBlocksDirector.From<ElementCounterCT>()),
                new ElementCounterCTN(
                    "CTN",
                    FunctionalBlocksDirector.From<ElementCounterCTN>()),
                new ElementCounterCTU(
                    "CTU",
                    FunctionalBlocksDirector.From<ElementCounterCTU>())
            };
            foreach (var element in elements)
            {
                element.Initialize(null);
                DrawingDocument.AddElementToLibrary(document, element, element.Title, drawing);
            }
            document.EndInit();
            document.EventSinkService.NodeRemoving += (args) => { args.Cancel = true; };
            // Stored under "FunctionBlock" so that device entries with this group name add to this
            // tab, and so that its blocks count as present in the duplicate check.
            _stableComponentsDocuments[NAME_GROUP_FUNCTIONBLOCK] = document;
            // Same icon handling as the function tab, using "Resources.fx.ico".
            using (Stream stream = drawing.GetType().Assembly.GetManifestResourceStream(
                NamespaceName + "Resources.fx.ico"))
            {
                using var icon = new Icon(stream);
                using var icon16 = new Icon(icon, 16, 16);
                _addLibraryComponentTab.AddTabFromDocument(
                    document,
                    NAME_GROUP_FUNCTIONBLOCK,
                    icon.ToBitmap(),
                    icon16.ToBitmap());
            }
        }

        /// <summary>
        /// The macro group is not put into _stableComponentsDocuments, so BuilderExclusiveElements
        /// neither sees macros nor adds to this group.
        /// </summary>
        private void CreateMacroesLibrary(
            DrawingDocument drawing,
            Type typeLibraryDocument)
        {
            // A removal goes through only when the controller removes the macro from its
            // collection. If RemoveMacroFromCollection returns false, the removal is cancelled.
            _macroLibraryGroupFactory.OpenLibraryGroup(
                drawing,
                _libraryController.LibraryBrowser,
                typeLibraryDocument,
                (args) => { args.Cancel = !_libraryController.RemoveMacroFromCollection((NMaster)args.Child); });
        }

        private void AddStFunctionTabToLibrary(DrawingDocument drawing)
        {
            // The ST function document is made by the controller and is not kept in
            // _stableComponentsDocuments.
            NLibraryDocument document = _libraryController.CreateStFunctionDocument(drawing);
            using (Stream stream = drawing.GetType().Assembly.GetManifestResourceStream(
                NamespaceName + "Resources.fxST_16.ico"))
            {
                // A missing icon resource throws InvalidOperationException here instead of passing
                // a null stream to Icon.
                using var icon = new Icon(stream ?? throw new InvalidOperationException());
                using var icon16 = new Icon(icon, 16, 16);
                _addLibraryComponentTab.AddTabFromDocument(
                    document,
                    NameGroupStFunctions,
                    icon.ToBitmap(),
                    icon16.ToBitmap());
            }
        }

        private void AddStFunctionBlockTabToLibrary(DrawingDocument drawing)
        {
            // The same steps as the ST function tab, using the controller's ST function block
            // document and the "fbST_16.ico" resource.
            NLibraryDocument document = _libraryController.CreateStFunctionBlockDocument(drawing);
            using (Stream stream = drawing.GetType().Assembly.GetManifestResourceStream(
                NamespaceName + "Resources.fbST_16.ico"))
            {
                using var icon = new Icon(stream ?? throw new InvalidOperationException());
                using var icon16 = new Icon(icon, 16, 16);
                _addLibraryComponentTab.AddTabFromDocument(
                    document,
                    NameGroupStFunctionBlocks,
                    icon.ToBitmap(),
                    icon16.ToBitmap());
            }
        }
    }
}
