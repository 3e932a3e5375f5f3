/*
 * Holds a parsed declaration, which is its declared variables, their type statement, an optional
 * default value and attached documentation lines, and exposes them as syntax-tree children in a
 * fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StParser.Expressions;

namespace StParser.Statements
{
  public class DeclarationStatement : BaseStatement
  {
    internal DeclarationStatement(int offset, int length, int line, int column,
      ICodeElement generalErrorPosition,
      IEnumerable<VariableInDeclarationStatement> variables, TypeStatement typeStatement,
      IReadOnlyCollection<DocumentationLineStatement> documentationStatements,
      IExpression defaultValue = null) : base(offset, length, line, column, generalErrorPosition){
      Variables = variables;
      TypeStatement = typeStatement;
      DocumentationStatements = documentationStatements;
      DefaultValue = defaultValue;
    }

    public IEnumerable<VariableInDeclarationStatement> Variables { get; }
    public TypeStatement TypeStatement { get; }
    public IExpression DefaultValue { get; }
    public IReadOnlyCollection<DocumentationLineStatement> DocumentationStatements { get; }

    /// <summary>
    /// Children come in the order variables, type, default value (only when present), then
    /// documentation lines. Skipping a null default keeps null nodes out of the sequence.
    /// </summary>
    public override IEnumerable<ISyntaxNode> Children => DefaultValue == null ? 
      Variables.OfType<ISyntaxNode>().Append(TypeStatement).Concat(DocumentationStatements) : 
      Variables.Cast<ISyntaxNode>().Append(TypeStatement).Append(DefaultValue).Concat(DocumentationStatements);
  }
}
