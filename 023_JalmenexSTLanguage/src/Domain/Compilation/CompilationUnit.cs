/*
 * Turns one source file into a syntax tree, an environment for each root statement, a list of
 * errors and the signatures the file declares. The constructor lexes and parses, then walks each
 * root: a function yields a Function signature, and a function block yields a template. Each
 * root's ProgramEnvironment is kept for GetEnvironment. Analize types every node from the leaves
 * up before it runs the repository's analyzers in tree order, because those analyzers rely on
 * node.Type. FindUsages later searches the same tree by name.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.Analyzers;
using Jalmenex.STLanguage.Domain.Documentation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using Jalmenex.STLanguage.Domain.SyntaxTree.Symbols;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;
using StParser.Expressions;
using StParser.Parsers;
using StParser.Statements;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// Parses one source file and analyses each function and function block in it: first the
    /// types of all expressions, then every analyzer on every node. Parse errors come first in
    /// Errors, then the analyzers' errors in tree order.
    /// </summary>
    public class CompilationUnit : ICompilationUnit
    {
        /// <summary>
        /// Keyed by root node; GetEnvironment with a node not stored here makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<SyntaxNode, ProgramEnvironment> _environments = new Dictionary<SyntaxNode, ProgramEnvironment>();

        public CompilationUnit(
            string sourceFileId,
            string sourceCode,
            IEnumerable<FunctionBlockTemplate> functionBlockTemplates,
            IEnumerable<IFunction> functions,
            IExpressionAnalizerRepository analizerRepository)
        {
            SourceFileId = sourceFileId;

            // The parser reads no comments.
            var tokens = new Lexer().Analyze(sourceCode).Where(token => token.Type != TokenType.Comment).ToList();
            // Parse errors do not stop the work: whatever tree was built is still analysed, and
            // those errors go first in Errors.
            var parseTree = new Parser().Parse(tokens, sourceCode);
            AST = new AbstractSyntaxTree(parseTree.RootStatements.Select(statement => new SyntaxNode(statement)));

            // Materialised once, because it is passed to every environment and searched again for
            // each variable in CreateTemplate.
            var templates = functionBlockTemplates.ToList();
            // The given functions are appended after the predefined ones, and every root sees
            // both.
            var allFunctions = PredefinedFunctionsManager.PredefinedFunctions.Concat(functions).ToArray();
            var errors = parseTree.Errors.Select(error => new ProgramError(error, error.Message, sourceFileId)).ToList();
            // Only the functions declared in this file; a function block goes to
            // FunctionBlockTemplate instead.
            var declaredFunctions = new List<Function>();

            foreach (var root in AST.RootNodes)
            {
                IEnumerable<IVariable> variables;
                switch (root.InnerNode)
                {
                    case FunctionStatement function:
                        variables = GetVariables(function);
                        // Callers see the Public inputs as parameters and the locals separately;
                        // the result variable is Private, so the Public filter leaves it out.
                        declaredFunctions.Add(new Function(function.Name, TypeOf(function.Type),
                            variables.OfType<Variable>().Where(item => item.Scope == VariableScope.Public),
                            variables.OfType<LocalVariable>(), false, FunctionDocumentation.AsEmpty()));
                        break;
                    case FunctionBlockStatement functionBlock:
                        // Each function block statement sets this property, so if a file holds
                        // more than one, the last one is kept.
                        FunctionBlockTemplate = CreateTemplate(functionBlock, templates);
                        variables = FunctionBlockTemplate.Variables;
                        break;
                    default:
                        // Other root statements get an environment with no variables, but they
                        // still see all templates and functions.
                        variables = Enumerable.Empty<IVariable>();
                        break;
                }

                // Each root has its own environment, so the variables of one root are not visible
                // from another.
                var environment = new ProgramEnvironment(sourceFileId, variables, templates, allFunctions);
                _environments[root] = environment;
                errors.AddRange(Analize(root, environment, analizerRepository));
            }

            // Errors come in this order: parse errors, then for each root its type errors followed
            // by its analyzers' errors.
            Errors = errors;
            Functions = declaredFunctions;
        }

        public string SourceFileId { get; }
        public AbstractSyntaxTree AST { get; }
        public IReadOnlyCollection<ProgramError> Errors { get; }

        /// <summary>
        /// The template of the function block the file declares; null for a function.
        /// </summary>
        public FunctionBlockTemplate FunctionBlockTemplate { get; private set; }

        /// <summary>
        /// The functions the file declares, as their callers see them.
        /// </summary>
        public IReadOnlyCollection<Function> Functions { get; }

        /// <summary>
        /// The names seen from inside one of the file's root statements.
        /// </summary>
        public ProgramEnvironment GetEnvironment(SyntaxNode root) => _environments[root];

        /// <summary>
        /// The places where the file calls the function, or declares an instance of the function
        /// block, of the name.
        /// </summary>
        public IEnumerable<ISymbol> FindUsages(string name)
        {
            // Walks every node of every root and matches either a call or a declared type by name,
            // ignoring case; for example, "Ton" matches both a call to TON and a declaration of
            // type TON.
            return AST.RootNodes
                .SelectMany(root => root.DescendantsAndSelf())
                .Select(node => node.InnerNode)
                .Where(node => node is FunctionInvocationExpression invocation && IsSameName(invocation.Name, name)
                               || node is TypeStatement type && IsSameName(type.Type, name))
                .Select(node => new Symbol(SourceFileId, node))
                .ToArray();

            static bool IsSameName(string left, string right) => string.Equals(left, right, System.StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<ProgramError> Analize(SyntaxNode root, ProgramEnvironment environment, IExpressionAnalizerRepository analizerRepository)
        {
            // Materialised because the list is walked twice: reversed for typing and in tree order
            // for the other analyzers.
            var nodes = root.DescendantsAndSelf().ToList();
            var typeAnalizer = new ExpressionTypeAnalizer();

            // In reverse order every node comes after all nodes below it.
            var errors = Enumerable.Reverse(nodes)
                .SelectMany(node => typeAnalizer.Analize(node, environment))
                .ToList();

            // Listed once, so the repository is not queried for each node.
            var analizers = analizerRepository.GetAllAnalizers().ToList();
            // The errors follow tree order, and within a node they follow the repository's order
            // of analyzers.
            errors.AddRange(nodes.SelectMany(node => analizers.SelectMany(analizer => analizer.Analize(node, environment))));
            return errors;
        }

        /// <summary>
        /// The inputs, the locals, and the function's own name, which takes the returned value.
        /// </summary>
        private static IEnumerable<IVariable> GetVariables(FunctionStatement function)
        {
            var inputs = Declarations(function.InputVariables)
                .Select(item => new Variable(item.Name, item.Type, VariableScope.Public, item.DefaultValue));
            var locals = Declarations(function.LocalVariables)
                .Select(item => new LocalVariable(item.Name, item.Type, item.DefaultValue));
            // Private, so it is not a parameter; its type comes from the declared return type,
            // with the array ranges included.
            var result = new Variable(function.Name, TypeOf(function.Type), VariableScope.Private, null);
            return inputs.Concat(locals).Append(result).ToArray();
        }

        /// <summary>
        /// Indexes follow the declaration order: inputs, locals, outputs. A variable whose type
        /// names a known function block holds an instance of it.
        /// </summary>
        private FunctionBlockTemplate CreateTemplate(FunctionBlockStatement functionBlock, IReadOnlyCollection<FunctionBlockTemplate> templates)
        {
            // Locals are the only Private section, so both inputs and outputs can be reached from
            // outside an instance.
            var sections = new[]
            {
                (Declarations(functionBlock.InputVariables), VariableScope.Public),
                (Declarations(functionBlock.LocalVariables), VariableScope.Private),
                (Declarations(functionBlock.OutputVariables), VariableScope.Public)
            };

            // The index runs across all three sections: two inputs, one local and one output get
            // 0, 1, 2 and 3. A variable whose type names a template, ignoring case, becomes an
            // instance and keeps no default value.
            var variables = sections
                .SelectMany(section => section.Item1.Select(item => (Declaration: item, Scope: section.Item2)))
                .Select((item, index) => templates.Any(template => template.Name.Equals(item.Declaration.Type.Name, System.StringComparison.OrdinalIgnoreCase))
                    ? (Variable)new VariableAsFunctionBlockInstance(item.Declaration.Name, item.Declaration.Type, item.Scope, index)
                    : new FunctionBlockTemplateVariable(item.Declaration.Name, item.Declaration.Type, item.Scope, index, item.Declaration.DefaultValue))
                .ToArray();

            // The inputs are the first inputCount variables, but only those that do not hold a
            // function block instance are listed as InputVariables.
            var inputCount = sections[0].Item1.Count;
            return new FunctionBlockTemplate(
                SourceFileId,
                functionBlock.Name,
                variables.Take(inputCount).OfType<FunctionBlockTemplateVariable>(),
                variables);
        }

        private static IReadOnlyCollection<(string Name, StType Type, StParser.Expressions.IExpression DefaultValue)> Declarations(VariableStatement section)
        {
            // A missing section yields an empty array instead of null, so callers can use Count
            // and SelectMany without checks.
            if (section == null)
                return new (string, StType, StParser.Expressions.IExpression)[0];

            // One declaration can name several variables, and each gets the declaration's type and
            // default value; for example, "a, b : INT := 5" gives two entries that both default to
            // 5.
            return section.Declarations
                .SelectMany(declaration => declaration.Variables.Select(variable => (variable.Name, TypeOf(declaration), declaration.DefaultValue)))
                .ToArray();
        }

        private static StType TypeOf(DeclarationStatement declaration)
        {
            // An array declaration wraps the element type with its ranges; any other declaration
            // gives the plain type.
            var elementType = StType.Create(declaration.TypeStatement.Type);
            return declaration is ArrayDeclarationStatement array ? new ArrayType(elementType, array.Ranges) : elementType;
        }

        private static StType TypeOf(TypeStatement type)
        {
            // Same rule as the declaration overload, applied to a function's return type.
            var elementType = StType.Create(type.Type);
            return type is ArrayTypeStatement array ? new ArrayType(elementType, array.Ranges) : elementType;
        }
    }
}
