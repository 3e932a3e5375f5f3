/*
 * Builds analyzers for a drawing document. The abstract base keeps the document it is constructed
 * with and exposes it internally. Each subclass's CreateAnalyzer returns an AnalyzerSchemeDefault
 * over that document, with a new ExclusiveRule bound to the main form. The visual-scheme variant
 * does not pass the generator through directly: it passes the GeneratorLogic held by a
 * GeneratorSeries200.
 */
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
  public abstract class AnalyzerBaseFactory
  {
    protected readonly NDrawingDocument _document;

    internal NDrawingDocument Document
    {
      get { return _document; }
    }

    internal abstract AnalyzerBase CreateAnalyzer(Generator generator);

    protected AnalyzerBaseFactory(NDrawingDocument document)
    {
      _document = document;
    }
  }

  internal sealed class AnalyzerDefaultSchemeFactory : AnalyzerBaseFactory
  {
    private readonly IFormView mainForm;

    public AnalyzerDefaultSchemeFactory(NDrawingDocument document, IFormView mainForm)
      : base(document)
    {
      this.mainForm = mainForm;
    }
    internal override AnalyzerBase CreateAnalyzer(Generator generator)
    {
      return new AnalyzerSchemeDefault(_document, generator, new ExclusiveRule(mainForm));
    }
  }

  internal sealed class AnalyzerVisualSchemeFactory : AnalyzerBaseFactory
  {
    readonly IFormView mainForm;

    internal AnalyzerVisualSchemeFactory(NDrawingDocument document, IFormView mainForm)
      : base(document)
    {
      this.mainForm = mainForm;
    }

    internal override AnalyzerBase CreateAnalyzer(Generator generator)
    {
      // The cast throws InvalidCastException for any generator that is not a GeneratorSeries200,
      // so this factory may only be given that generator type.
      var seriesGenerator = (GeneratorSeries200)generator;
      var defGen = seriesGenerator.GeneratorLogic;
      return new AnalyzerSchemeDefault(_document, defGen, new ExclusiveRule(mainForm));
    }
  }
}
