/*
 * Parses structured-text sources into syntax trees and checks the resulting nodes, their source
 * positions and the reported errors. Sources are lexed first and, in most tests, comment tokens
 * are filtered out before parsing. The cases cover functions with documentation, a function block
 * using every statement kind, a program parsed asynchronously, and error recovery with exact error
 * positions. They also cover section rules, literal conversion to milliseconds or seconds since
 * 2000, and folding of negative numbers into literals.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using StParser;
using StParser.Assignment;
using StParser.Expressions;
using StParser.Parsers;
using StParser.Statements;
using Xunit;

namespace StParser.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// The parser reads no comment tokens; its callers leave them out.
        /// </summary>
        private static ParseSyntaxTree Parse(string source) =>
            new Parser().Parse(new Lexer().Analyze(source).Where(t => t.Type != TokenType.Comment).ToList(), source);

        /// <summary>
        /// Fails the test unless the statement is an assignment, then gives back its right-hand
        /// side.
        /// </summary>
        private static IExpression ValueOf(IStatement statement) => Assert.IsType<AssignmentStatement>(statement).Expression;

        /// <summary>
        /// Holds a documentation line above the header and an ordinary comment inside the body; the
        /// comment is removed by Parse and must not affect the body.
        /// </summary>
        private const string FunctionSource =
@"/// <summary>Adds with a weight</summary>
FUNCTION add : REAL;
VAR_INPUT
  a, b : REAL;
END_VAR
VAR
  w : REAL := 1.5;
END_VAR
  // weighted sum
  add := a + b * w;
END_FUNCTION";

        [Fact]
        public void Parse_Function_GivesSignatureSectionsBodyAndDocumentation()
        {
            var tree = Parse(FunctionSource);

            Assert.Empty(tree.Errors);
            // The tree keeps a reference to the very source string it was given.
            Assert.Same(FunctionSource, tree.SourceCode);
            var function = Assert.IsType<FunctionStatement>(Assert.Single(tree.RootStatements));
            Assert.Equal("add", function.Name);
            Assert.Equal("REAL", function.Type.Type);
            Assert.Equal((2, 1), (function.Line, function.Column));
            Assert.Equal(FunctionSource.Length - FunctionSource.IndexOf("FUNCTION", StringComparison.Ordinal), function.Length);

            var inputs = Assert.Single(function.InputVariables.Declarations);
            Assert.Equal(new[] { "a", "b" }, inputs.Variables.Select(v => v.Name));
            var local = Assert.Single(function.LocalVariables.Declarations);
            Assert.Equal(1.5f, Assert.IsType<FloatExpression>(local.DefaultValue).Value);

            var sum = Assert.IsType<AdditionExpression>(ValueOf(Assert.Single(function.Body)));
            Assert.Equal("a", Assert.IsType<VariableExpression>(sum.Left).Name);
            var product = Assert.IsType<MultiplicationExpression>(sum.Right);
            // Multiplication binds tighter than addition, so a + b * w parses as a + (b * w).
            Assert.Equal(("b", "w"), (((VariableExpression)product.Left).Name, ((VariableExpression)product.Right).Name));
            Assert.Equal((10, 10, "a + b * w".Length), (sum.Line, sum.Column, sum.Length));

            // The function holds one documentation block, which holds one entry whose name is the
            // tag and whose value is the text between the tags.
            var doc = Assert.Single(Assert.Single(function.DocumentationStatements).DocumentationStatements);
            Assert.Equal(("summary", "Adds with a weight"), (doc.Name, doc.Value));
        }

        /// <summary>
        /// Exercises a call with named inputs and an output arrow, a two-dimensional array with an
        /// initializer, and bit access. It also uses IF/ELSIF/ELSE, CASE with a list label, FOR
        /// with a step, WHILE and REPEAT.
        /// </summary>
        private const string FunctionBlockSource =
@"FUNCTION_BLOCK counter
VAR_INPUT
  enable : BOOL;
END_VAR
VAR_OUTPUT
  count : UDINT;
END_VAR
VAR
  timer : TON;
  values : ARRAY[0..9, 1..2] OF UDINT := [1, 2, 3];
  i : UDINT;
  done : BOOL;
END_VAR
  timer(IN := enable, PT := T#1h30m, Q => done);
  IF done AND NOT values[0, 1].1 THEN
    count := count + 1;
  ELSIF count > 10 THEN
    count := 0;
  ELSE
    count.3 := TRUE;
  END_IF;
  CASE count OF
    1, 2: i := 1;
    3: i := 2;
  ELSE
    i := 0;
  END_CASE;
  FOR i := 0 TO 9 BY 2 DO
    values[i, 1] := timer.ET;
  END_FOR;
  WHILE i > 0 DO
    i := i - 1;
  END_WHILE;
  REPEAT
    i := i + 1;
  UNTIL i >= 5
  END_REPEAT;
END_FUNCTION_BLOCK";

        [Fact]
        public void Parse_FunctionBlock_GivesTheTreeTheStatementsDescribe()
        {
            var tree = Parse(FunctionBlockSource);

            Assert.Empty(tree.Errors);
            var block = Assert.IsType<FunctionBlockStatement>(Assert.Single(tree.RootStatements));
            Assert.Equal("counter", block.Name);
            Assert.Equal(DeclarationType.Input, block.InputVariables.Type);
            Assert.Equal("enable", Assert.Single(Assert.Single(block.InputVariables.Declarations).Variables).Name);
            Assert.Equal("count", Assert.Single(Assert.Single(block.OutputVariables.Declarations).Variables).Name);
            // The four local declarations are timer, values, i and done, in source order.
            Assert.Equal(4, block.LocalVariables.Declarations.Count);

            var array = Assert.IsType<ArrayDeclarationStatement>(block.LocalVariables.Declarations.ElementAt(1));
            Assert.Equal("UDINT", array.TypeStatement.Type);
            Assert.Equal(new[] { (0, 9), (1, 2) }, array.Ranges.Select(r => (r.Start, r.End)));
            // Three initial values for a 10 by 2 array of 20 elements parse without error.
            Assert.Equal(new uint[] { 1, 2, 3 },
                Assert.IsType<ArrayDefaultValueExpression>(array.DefaultValue).DefaultExpressions.Cast<IntegerExpression>().Select(e => e.Value));

            // Empty statements are filtered out so only the six real statements are compared in
            // source order.
            var body = block.Body.Where(s => s is not EmptyStatement).ToArray();
            Assert.Equal(new[] { typeof(IdentifierInvocationStatement), typeof(IfStatement), typeof(CaseOfStatement), typeof(ForStatement), typeof(WhileStatement), typeof(RepeatStatement) },
                body.Select(s => s.GetType()));

            var call = (IdentifierInvocationStatement)body[0];
            Assert.Equal("timer", call.Identifier);
            // Each named input is modeled as a write to a member of the called block, such as
            // timer.IN.
            Assert.All(call.InputArguments, a => Assert.Equal("timer", ((IdentifierVariableAccessByDotAssignmentTarget)a.Target).IdentifierNameBeforeDot));
            Assert.Equal(new[] { "IN", "PT" }, call.InputArguments.Select(a => a.Target.Identifier));
            // T#1h30m is 3,600,000 plus 30 × 60,000 milliseconds, which gives 5,400,000.
            Assert.Equal(5400000u, Assert.IsType<TimeValueExpression>(call.InputArguments.Last().Expression).Value);
            var output = Assert.Single(call.OutputArguments);
            Assert.Equal("done", Assert.IsType<VariableAssignmentTarget>(output.Target).Identifier);
            var read = Assert.IsType<IdentifierVariableAccessByDotExpression>(output.Expression);
            // The arrow reverses direction: done is the target and the value read is timer.Q.
            Assert.Equal(("timer", "Q"), (read.IdentifierNameBeforeDot, read.VariableName));

            var @if = (IfStatement)body[1];
            var and = Assert.IsType<AndExpression>(@if.Condition);
            // NOT applies to the bit access values[0, 1].1, which then becomes the right operand
            // of AND.
            var bit = Assert.IsType<BitAccessExpression>(Assert.IsType<NotExpression>(and.Right).Expression);
            Assert.Equal(1u, bit.Bit.Value);
            Assert.Equal("values", Assert.IsType<ArrayIndexInvocationExpression>(bit.Expression).Name);
            Assert.Equal(2, ((ArrayIndexInvocationExpression)bit.Expression).InvocationExpressions.Count);
            Assert.IsType<GreaterThanExpression>(Assert.Single(@if.ElseIfStatements).Condition);
            var bitWrite = Assert.IsType<AssignmentStatement>(Assert.Single(@if.ElseStatement.Body));
            // count.3 on the left of := becomes a bit assignment target for bit 3.
            Assert.Equal(3u, Assert.IsType<BitAssignmentTarget>(bitWrite.Target).Bit.Value);
            Assert.True(Assert.IsType<BooleanExpression>(bitWrite.Expression).Value);

            var @case = (CaseOfStatement)body[2];
            // A label list such as 1, 2 forms one case holding both values rather than two cases.
            Assert.Equal(new[] { new uint[] { 1, 2 }, new uint[] { 3 } },
                @case.Cases.Select(c => c.Expressions.Cast<IntegerExpression>().Select(e => e.Value).ToArray()));
            Assert.Equal(0u, ((IntegerExpression)ValueOf(Assert.Single(@case.ElseStatement.Body))).Value);

            var @for = (ForStatement)body[3];
            Assert.Equal("i", @for.Initializer.Target.Identifier);
            Assert.Equal((9u, 2u), (((IntegerExpression)@for.To).Value, ((IntegerExpression)@for.By).Value));
            var element = Assert.IsType<AssignmentStatement>(Assert.Single(@for.Body));
            Assert.Equal(2, Assert.IsType<ArrayAssignmentTarget>(element.Target).IndexExpressions.Count);
            Assert.Equal("ET", Assert.IsType<IdentifierVariableAccessByDotExpression>(element.Expression).VariableName);

            Assert.IsType<GreaterThanExpression>(((WhileStatement)body[4]).Condition);
            Assert.IsType<GreaterOrEqualsThanExpression>(((RepeatStatement)body[5]).Condition);
        }

        [Fact]
        public async Task ParseAsync_Program_HoldsItsSectionsAndStatements()
        {
            const string source = "PROGRAM main\nVAR\n  x : UDINT;\nEND_VAR\n  x := x + 1;\nEND.";
            var tokens = new Lexer().Analyze(source).ToList();

            // The token list is not filtered here; the source holds no comments, so nothing needs
            // removing.
            var tree = await new Parser().ParseAsync(tokens, source, CancellationToken.None);

            Assert.Empty(tree.Errors);
            var program = Assert.IsType<ProgramStatement>(Assert.Single(tree.RootStatements));
            Assert.Equal("main", program.Name);
            // The program starts at offset 0 and END. closes the source, so its length equals the
            // source length.
            Assert.Equal(source.Length, program.Length);
            // In a program the VAR section is kept inside Body as its first statement.
            Assert.Equal(DeclarationType.Local, Assert.IsType<VariableStatement>(program.Body.First()).Type);
            Assert.IsType<AdditionExpression>(ValueOf(program.Body.Last()));
        }

        [Fact]
        public void Parse_BrokenStatement_IsReportedWhereItBreaksAndTheRestIsParsed()
        {
            const string source = "FUNCTION_BLOCK fb\nVAR_INPUT a : UDINT; END_VAR\nVAR_OUTPUT b : UDINT; END_VAR\n  b := * 2;\n  ) b := a;\n  b := a;\nEND_FUNCTION_BLOCK";

            var tree = Parse(source);

            Assert.Equal(new[] { (source.IndexOf('*'), 4, 8, 1), (source.IndexOf(')'), 5, 3, 1) },
                tree.Errors.Select(e => (e.Offset, e.Line, e.Column, e.Length)));
            var block = Assert.IsType<FunctionBlockStatement>(Assert.Single(tree.RootStatements));
            // Only two statements survive the three body lines; the first keeps an
            // InvalidExpression in place of its value, and parsing resumes so that the last
            // assignment still reads a.
            Assert.Equal(2, block.Body.Count);
            Assert.IsType<InvalidExpression>(ValueOf(block.Body.First()));
            Assert.Equal("a", Assert.IsType<VariableExpression>(ValueOf(block.Body.Last())).Name);
        }

        [Fact]
        public void Parse_MissingSemicolon_IsReportedJustAfterThePreviousToken()
        {
            var tree = Parse("PROGRAM p\n  x := 10\n  y := 2;\nEND.");

            var error = Assert.Single(tree.Errors);
            Assert.Equal((19, 2, 10, 1), (error.Offset, error.Line, error.Column, error.Length));
            Assert.Equal(2, ((ProgramStatement)tree.RootStatements.Single()).Body.Count);
        }

        [Theory]
        [InlineData("values[1;")]
        [InlineData("fb.values[1;")]
        [InlineData("fb(q => values[1);")]
        public void Parse_UnclosedIndex_SaysTheClosingBracketIsExpected(string statement)
        {
            var tree = Parse($"PROGRAM p\n  {statement}\nEND.");

            // The same message rule is checked for a plain index, an index after a dot, and an
            // index inside an output argument.
            Assert.Contains(tree.Errors, e => e.Message.EndsWith(" ]", StringComparison.Ordinal));
            Assert.DoesNotContain(tree.Errors, e => e.Message.EndsWith(" [", StringComparison.Ordinal));
        }

        [Fact]
        public void Parse_BitOfABlockOutput_ReadsTheWholeChain()
        {
            var tree = Parse("PROGRAM p\nVAR\n  t : TON;\nEND_VAR\n  y := t.Q.3;\nEND.");

            Assert.Empty(tree.Errors);
            var bit = Assert.IsType<BitAccessExpression>(ValueOf(((ProgramStatement)tree.RootStatements.Single()).Body.Last()));
            // t.Q.3 parses as bit 3 of the member access t.Q rather than stopping after t.Q.
            Assert.Equal(("t", "Q", 3u), (((IdentifierVariableAccessByDotExpression)bit.Expression).IdentifierNameBeforeDot, ((IdentifierVariableAccessByDotExpression)bit.Expression).VariableName, bit.Bit.Value));
        }

        [Fact]
        public void Parse_CaseCutOffAtTheEnd_IsReported()
        {
            var tree = Parse("PROGRAM p\n  CASE x OF\n  1: y := 1;\n");

            Assert.Contains(tree.Errors, e => e.Message.EndsWith(" end_case", StringComparison.Ordinal));
        }

        [Fact]
        public void Parse_FunctionBlockSections_MissingOrRepeated_AreReported()
        {
            // There are two VAR_INPUT sections and no VAR_OUTPUT section.
            var tree = Parse("FUNCTION_BLOCK fb\nVAR_INPUT a : UDINT; END_VAR\nVAR_INPUT c : UDINT; END_VAR\nEND_FUNCTION_BLOCK");

            // The messages are sorted before comparing so the check does not depend on the order
            // they were reported in.
            Assert.Equal(new[] { "ProgramError_InputVariablesSetMultipleTime", "ProgramError_OutputVariablesNotSet" },
                tree.Errors.Select(e => e.Message).OrderBy(m => m));
            // The first input section is kept and the repeated one is not, so only a remains.
            Assert.Equal("a", ((FunctionBlockStatement)tree.RootStatements.Single()).InputVariables.Declarations.Single().Variables.Single().Name);
        }

        [Fact]
        public void Parse_FunctionWithOutputSection_IsReported()
        {
            var tree = Parse("FUNCTION f : UDINT;\nVAR_INPUT a : UDINT; END_VAR\nVAR_OUTPUT b : UDINT; END_VAR\n  f := a;\nEND_FUNCTION");

            var error = Assert.Single(tree.Errors);
            Assert.Equal(("ProgramError_FunctionCanNotContainOutVariable", 3), (error.Message, error.Line));
        }

        [Theory]
        [InlineData("T#2d5h", 2u * 86400000 + 5 * 3600000)]
        [InlineData("t#1m30s250ms", 90250u)]
        [InlineData("DT#2000-01-01-0:01:05", 65u)]
        [InlineData("dt#2020-02-29-23:59:59", 636335999u)]
        public void Parse_TimeAndDateTimeLiterals_GiveMillisecondsAndSecondsSince2000(string literal, uint expected)
        {
            var value = ValueOf(Parse($"PROGRAM p\n  x := {literal};\nEND.").RootStatements.OfType<ProgramStatement>().Single().Body.Single());

            Assert.Equal(expected, value is TimeValueExpression time ? time.Value : ((DateTimeValueExpression)value).Value);
        }

        /// <summary>
        /// The cases are a time literal with no number, a one-digit month, month 13, a year before
        /// 2000, and 2^32, which is one more than the largest uint.
        /// </summary>
        [Theory]
        [InlineData("T#ms", "ProgramError_MsValueNotDefined")]
        [InlineData("DT#2020-1-02-3:04:05", "ProgramError_WrongDateTimeValueFormat")]
        [InlineData("DT#2020-13-02-3:04:05", "ProgramError_DateTimeOutOfRange")]
        [InlineData("DT#1999-12-31-23:59:59", "ProgramError_DateTimeOutOfRange")]
        [InlineData("4294967296", "ProgramError_UnknownToken 4294967296")]
        public void Parse_LiteralOutOfItsRules_IsReportedAndLeavesAnInvalidExpression(string literal, string message)
        {
            var tree = Parse($"PROGRAM p\n  x := {literal};\nEND.");

            Assert.Equal(message, Assert.Single(tree.Errors).Message);
            Assert.IsType<InvalidExpression>(ValueOf(((ProgramStatement)tree.RootStatements.Single()).Body.Single()));
        }

        [Fact]
        public void Parse_DateTimeOutOfRange_IsReportedAtTheLiteral()
        {
            var error = Assert.Single(Parse("PROGRAM p\n  x := DT#2020-13-02-3:04:05;\nEND.").Errors);

            // The prefix "PROGRAM p\n  x := " is 17 characters, so the literal starts at offset
            // 17, column 8, and the error covers all 21 characters of the literal.
            Assert.Equal((17, 2, 8, 21), (error.Offset, error.Line, error.Column, error.Length));
        }

        [Fact]
        public void Parse_NegatedNumbersAndRealsFoldIntoFloatLiterals()
        {
            // The expression parses as (-2 + 1.5e-3) - (-y), because subtraction and addition
            // group from the left.
            var tree = Parse("PROGRAM p\n  x := -2 + 1.5e-3 - -y;\nEND.");

            var difference = Assert.IsType<SubtractionExpression>(ValueOf(((ProgramStatement)tree.RootStatements.Single()).Body.Single()));
            var sum = Assert.IsType<AdditionExpression>(difference.Left);
            // A minus before a number folds into a single float literal, even for the integer 2.
            Assert.Equal(-2f, Assert.IsType<FloatExpression>(sum.Left).Value);
            Assert.Equal(0.0015f, Assert.IsType<FloatExpression>(sum.Right).Value);
            // A minus before a variable cannot fold and stays a negation node.
            Assert.IsType<NegationExpression>(difference.Right);
        }
    }
}
