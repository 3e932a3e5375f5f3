/*
 * Represents one documentation line as a statement that owns child statements. It copies them at
 * construction and rejects lengths below three.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StParser.Statements
{
  public class DocumentationLineStatement : BaseStatement
  {
    private readonly IReadOnlyCollection<IStatement> _children;

    internal DocumentationLineStatement(int offset, int length, int line, int column, ICodeElement generalErrorPosition, 
      IEnumerable<IStatement> children) : base(offset, length, line, column, generalErrorPosition)
    {
      EnforceLengthInvariant(length);
      // The children are copied into an array, so later changes to the caller's sequence don't
      // affect this node.
      _children = children.ToArray();
    }

    internal DocumentationLineStatement(ICodeElement codeElement, ICodeElement generalErrorPosition, 
      IEnumerable<IStatement> children) : this(
      codeElement.Offset, codeElement.Length, codeElement.Line, codeElement.Column, generalErrorPosition, 
      children) { }

    /// <summary>
    /// Filters the children down to documentation statements and builds a new array on every
    /// access.
    /// </summary>
    public IReadOnlyCollection<DocumentationStatement> DocumentationStatements => _children.OfType<DocumentationStatement>().ToArray();
    
    public override IEnumerable<ISyntaxNode> Children => _children;

    private static void EnforceLengthInvariant(int length)
    {
      if (length < 3) throw new InvalidOperationException();
    }
  }
}
