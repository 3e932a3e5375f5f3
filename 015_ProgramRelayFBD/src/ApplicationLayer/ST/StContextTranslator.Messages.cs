/*
 * Maps messages and events from the STContext.Messages side into this project's domain objects and
 * boundary request objects, and maps a few domain objects back into source documents and
 * compilation unit usages. The whole-function and whole-function-block conversions call the
 * element converters for inputs, outputs, variables and array ranges, which in turn call the
 * DataType converter. An unsupported data type anywhere in a signature therefore ends in
 * NotSupportedException. Variable default values arrive as raw bytes and are decoded with
 * BitConverter according to the declared DataType. The class holds no state, and each method
 * builds new objects from its argument.
 */
using Jalmenex.ProgrammableRelay;

using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;

using STContext.Messages;
using STContext.Messages.Events;
using FunctionUsage = ProgramRelayFBD.DomainLayer.ST.FunctionUsage;

namespace ProgramRelayFBD.ApplicationLayer.ST;


public static class StContextTranslator
{
    /// <summary>
    /// A bare function message carries no source text, so the source is passed as string.Empty.
    /// Inputs are handed over as a lazy Select sequence, so input conversion, including any
    /// NotSupportedException for a data type, runs only when the consumer enumerates it.
    /// </summary>
    public static FunctionData From( STContext.Messages.Function f )
    {
        var functionData = new FunctionData( f.Id,
                                             f.Inputs.Select( From ),
                                             From( f.Output ),
                                             f.Name,
                                             string.Empty,
                                             f.MetaData.Password );

        return functionData;
    }

    /// <summary>
    /// Only the component's source code and name are carried into the source document.
    /// </summary>
    public static SourceDocument To( StandardComponentData b )
    {
        return new SourceDocument( b.SourceCode, b.Name );
    }

    /// <summary>
    /// The invocation changes are forwarded untouched and the password string is passed as is. The
    /// documentation becomes domain metadata through the private FromDocumentation overload, which
    /// pairs variable names with descriptions by index.
    /// </summary>
    public static ChangeFunctionRequest From( FunctionChangedEvent ev )
    {
        var result = new ChangeFunctionRequest( ev.Function.Id,
                                                ev.Function.Name,
                                                ev.Function.MetaData.Password,
                                                ev.Function.Inputs.Select( From ),
                                                From( ev.Function.Output ),
                                                ev.InvocationChanges,
                                                FromDocumentation( ev.Function.MetaData ) );

        return result;
    }

    /// <summary>
    /// Each collection is materialized with ToArray, so a NotSupportedException from an unsupported
    /// element type surfaces during this call. The positional order here is variables, inputs,
    /// outputs, and the source code comes from the event.
    /// </summary>
    public static FunctionBlockData From( FunctionBlockCreatedEvent ev )
    {
        var result = new FunctionBlockData( ev.FunctionBlock.Id,
                                            ev.FunctionBlock.Name,
                                            ev.SourceCode,
                                            ev.FunctionBlock.Variables.Select( From ).ToArray(),
                                            ev.FunctionBlock.Inputs.Select( From ).ToArray(),
                                            ev.FunctionBlock.Outputs.Select( FromFunctionBlockOutput ).ToArray(),
                                            ev.FunctionBlock.MetaData.Password );

        return result;
    }

    /// <summary>
    /// The system block's created event supplies no source text, so the source is passed as
    /// string.Empty. Otherwise the mapping matches the user function block conversion above.
    /// </summary>
    public static FunctionBlockData From( SystemFunctionBlockCreatedEvent ev )
    {
        var result = new FunctionBlockData( ev.FunctionBlock.Id,
                                            ev.FunctionBlock.Name,
                                            string.Empty,
                                            ev.FunctionBlock.Variables.Select( From ).ToArray(),
                                            ev.FunctionBlock.Inputs.Select( From ).ToArray(),
                                            ev.FunctionBlock.Outputs.Select( FromFunctionBlockOutput ).ToArray(),
                                            ev.FunctionBlock.MetaData.Password );

        return result;
    }

    /// <summary>
    /// The boundary metadata receives only a flag telling whether a non-empty password is set,
    /// never the password string itself; both null and empty give false.
    /// </summary>
    internal static ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects.FunctionBlockMetaData From( FunctionBlockDocumentation d )
    {
        return new ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects.FunctionBlockMetaData( d.FunctionBlockUniqueId,
                                                                                              d.Description,
                                                                                              d.Author,
                                                                                              d.GroupName,
                                                                                              d.VariableNames,
                                                                                              d.VariableDescriptions,
                                                                                              !string.IsNullOrEmpty( d.Password ) );
    }

    /// <summary>
    /// Same mapping as the function block variant plus the output description, with the password
    /// again reduced to a has-password flag.
    /// </summary>
    internal static ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects.FunctionMetaData From( FunctionDocumentation d )
    {
        return new ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects.FunctionMetaData( d.FunctionUniqueId,
                                                                                         d.Description,
                                                                                         d.Author,
                                                                                         d.GroupName,
                                                                                         d.OutputDescription,
                                                                                         d.VariableNames,
                                                                                         d.VariableDescriptions,
                                                                                         !string.IsNullOrEmpty( d.Password ) );
    }

    /// <summary>
    /// Unlike From(Function), this forwards the event's source code and materializes the inputs
    /// with ToArray.
    /// </summary>
    internal static FunctionData From( FunctionCreatedEvent ev )
    {
        var result = new FunctionData( ev.Function.Id,
                                       ev.Function.Inputs.Select( From ).ToArray(),
                                       From( ev.Function.Output ),
                                       ev.Function.Name,
                                       ev.SourceCode,
                                       ev.Function.MetaData.Password );

        return result;
    }

    /// <summary>
    /// The positional order here is inputs, outputs, variables, which differs from
    /// FunctionBlockData, so keep it aligned with ChangeFunctionBlockRequest when editing. The
    /// password string is passed separately because FromDocumentation does not carry it.
    /// </summary>
    public static ChangeFunctionBlockRequest From( FunctionBlockChangedEvent ev )
    {
        var result = new ChangeFunctionBlockRequest( ev.FunctionBlock.Id,
                                                     ev.FunctionBlock.Name,
                                                     ev.FunctionBlock.Inputs.Select( From ).ToArray(),
                                                     ev.FunctionBlock.Outputs.Select( FromFunctionBlockOutput ).ToArray(),
                                                     ev.FunctionBlock.Variables.Select( From ).ToArray(),
                                                     ev.InvocationsChanges,
                                                     FromDocumentation( ev.FunctionBlock.MetaData ),
                                                     ev.FunctionBlock.MetaData.Password );

        return result;
    }

    /// <summary>
    /// Copies source file id, PCode, net index and used stack depth field by field.
    /// </summary>
    public static ProgramRelayFBD.DomainLayer.ST.CompiledProgramNetwork From( STContext.Messages.CompiledProgramNetwork network )
    {
        return new ProgramRelayFBD.DomainLayer.ST.CompiledProgramNetwork( network.SourceFileId, network.PCode, network.ProgramNetIndex, network.UsedStackDepth );
    }

    /// <summary>
    /// The array subtype is tested first so that array inputs keep their ranges. A null input
    /// matches no arm, so the switch expression throws SwitchExpressionException.
    /// </summary>
    public static ProgramRelayFBD.DomainLayer.ST.Input From( STContext.Messages.Input input ) =>
            input switch
            {
                    InputAsArray a  => ProgramRelayFBD.DomainLayer.ST.Input.AsArray( a.ArrayRanges.Select( From ), input.Name, From( input.Type ) ),
                    not null        => new ProgramRelayFBD.DomainLayer.ST.Input( input.Name, From( input.Type ) )
            };

    /// <summary>
    /// Same array-first pattern as the input conversion, with VariableIndex carried through in both
    /// the array and the scalar case.
    /// </summary>
    public static ProgramRelayFBD.DomainLayer.ST.FunctionBlockInput From( STContext.Messages.FunctionBlockInput input ) =>
            input switch
            {
                    FunctionBlockInputAsArray a => ProgramRelayFBD.DomainLayer.ST.FunctionBlockInput.AsArray( a.ArrayRanges.Select( From ), input.Name, From( input.Type ), input.VariableIndex ),
                    not null                    => new ProgramRelayFBD.DomainLayer.ST.FunctionBlockInput( input.Name, From( input.Type ), input.VariableIndex )
            };

    /// <summary>
    /// The domain output receives no name, only the type and, for arrays, the ranges. A VOID type
    /// goes through the type converter without throwing.
    /// </summary>
    public static ProgramRelayFBD.DomainLayer.ST.FunctionOutput From( STContext.Messages.Output output ) =>
            output switch
            {
                    OutputAsArray a => ProgramRelayFBD.DomainLayer.ST.FunctionOutput.AsArray( a.ArrayRanges.Select( From ), From( output.Type ) ),
                    not null        => new ProgramRelayFBD.DomainLayer.ST.FunctionOutput( From( output.Type ) )
            };

    /// <summary>
    /// Function and function block usages are built from the same CompilationUnitUsage type, so
    /// these methods take different names: C# cannot overload on return type alone. Here UnitUId
    /// becomes the function's id.
    /// </summary>
    public static FunctionUsage FromFunction( CompilationUnitUsage usage )
    {
        return new FunctionUsage( usage.UnitUId,
                                  usage.LineNumber,
                                  usage.LinePosition,
                                  usage.Text,
                                  usage.Length );
    }

    /// <summary>
    /// Counterpart of FromFunction, with UnitUId becoming the function block's id.
    /// </summary>
    public static FunctionBlockUsage FromFunctionBlock( CompilationUnitUsage usage )
    {
        return new FunctionBlockUsage( usage.UnitUId,
                                       usage.LineNumber,
                                       usage.LinePosition,
                                       usage.Text,
                                       usage.Length );
    }

    /// <summary>
    /// Uses only source code and name; ToUserSourceDocument adds the unique id.
    /// </summary>
    public static SourceDocument ToSourceDocument( ProgramRelayFBD.DomainLayer.ST.Function function )
    {
        return new SourceDocument( function.SourceCode, function.Name );
    }

    /// <summary>
    /// Extension form, so callers can write function.ToUserSourceDocument(). It reuses
    /// ToSourceDocument and attaches UniqueId.
    /// </summary>
    public static UserSourceDocument ToUserSourceDocument( this ProgramRelayFBD.DomainLayer.ST.Function function )
    {
        return new UserSourceDocument( ToSourceDocument( function ), function.UniqueId );
    }

    /// <summary>
    /// Inverse of FromFunction: the same five fields are copied back, so a round trip keeps id,
    /// line, position, text and length.
    /// </summary>
    public static CompilationUnitUsage To( FunctionUsage usage )
    {
        return new CompilationUnitUsage( usage.FunctionUId,
                                         usage.LineNumber,
                                         usage.LinePosition,
                                         usage.Text,
                                         usage.Length );
    }

    /// <summary>
    /// Inverse of FromFunctionBlock, copying FunctionBlockUId back into the unit id.
    /// </summary>
    public static CompilationUnitUsage To( FunctionBlockUsage usage )
    {
        return new CompilationUnitUsage( usage.FunctionBlockUId,
                                         usage.LineNumber,
                                         usage.LinePosition,
                                         usage.Text,
                                         usage.Length );
    }

    /// <summary>
    /// Function block counterpart of the function source document conversions.
    /// </summary>
    public static SourceDocument ToSourceDocument( ProgramRelayFBD.DomainLayer.ST.FunctionBlock fb )
    {
        return new SourceDocument( fb.SourceCode, fb.Name );
    }

    public static UserSourceDocument ToUserSourceDocument( this ProgramRelayFBD.DomainLayer.ST.FunctionBlock fb )
    {
        return new UserSourceDocument( ToSourceDocument( fb ), fb.UniqueId );
    }

    /// <summary>
    /// BYTE, UINT and WORD all collapse to VariableType.UInt, so the domain side cannot tell them
    /// apart, and their defaults are decoded identically. VOID does not throw but yields
    /// VariableType cast from -1. Any other DataType throws NotSupportedException.
    /// </summary>
    private static VariableType From( DataType dataType ) =>
            dataType switch
            {
                    DataType.BOOL     => VariableType.Bool,
                    DataType.BYTE
                            or DataType.UINT
                            or DataType.WORD => VariableType.UInt,
                    DataType.REAL     => VariableType.Float,
                    DataType.VOID     => (VariableType)( -1 ),
                    _                 => throw new NotSupportedException()
            };

    private static ProgramRelayFBD.DomainLayer.ST.ArrayRange From( STContext.Messages.ArrayRange r )
    {
        return new ProgramRelayFBD.DomainLayer.ST.ArrayRange( r.StartIndex, r.EndIndex );
    }

    /// <summary>
    /// Function block outputs follow the array-first pattern too, keeping their name and
    /// VariableIndex.
    /// </summary>
    private static ProgramRelayFBD.DomainLayer.ST.FunctionBlockOutput FromFunctionBlockOutput( STContext.Messages.FunctionBlockOutput output ) =>
            output switch
            {
                    FunctionBlockOutputAsArray a => ProgramRelayFBD.DomainLayer.ST.FunctionBlockOutput.AsArray( a.ArrayRanges.Select( From ), output.Name, From( output.Type ), output.VariableIndex ),
                    not null                     => new ProgramRelayFBD.DomainLayer.ST.FunctionBlockOutput( output.Name, From( output.Type ), output.VariableIndex )
            };

    /// <summary>
    /// Function block instance variables keep only their name and template name, with no type or
    /// default. Array variables and every other variable receive StorageType.Retain whatever the
    /// message says. Their default bytes go to the array decoder or the scalar decoder according to
    /// the variable kind.
    /// </summary>
    private static ProgramRelayFBD.DomainLayer.ST.Variable From( STContext.Messages.Variable variable ) =>
            variable switch
            {
                    VaraibleAsFunctionBlockInstance a => new VariableAsFbInstance( a.Name, a.FunctionBlockTemplateName ),
                    VariableAsArray b                 => FunctionalBlockVariable.AsArray( b.ArrayRanges.Select( From ),
                                                                                          b.Name,
                                                                                          From( b.Type ),
                                                                                          StorageType.Retain,
                                                                                          FromDefaultValueAsArray( variable.DefaultValue,
                                                                                                                   b.Type ) ),
                    _                                 => new FunctionalBlockVariable( variable.Name,
                                                                                      From( variable.Type ),
                                                                                      StorageType.Retain,
                                                                                      FromDefaultValue( variable.DefaultValue, variable.Type ) )
            };

    /// <summary>
    /// A null byte array means there is no default and yields null. BOOL reads one byte and is true
    /// when that byte is non-zero. BYTE, UINT and WORD read four bytes in machine byte order, so
    /// the array needs at least four bytes. REAL reads four bytes as a float. Example: bytes 2A 00
    /// 00 00 on a little-endian machine give 42.
    /// </summary>
    private static object? FromDefaultValue( byte[] value, DataType type )
    {
        if ( value is null )
            return null;

        object result = type switch
                        {
                                DataType.BOOL     => BitConverter.ToBoolean( value, 0 ),
                                DataType.BYTE
                                        or DataType.UINT
                                        or DataType.WORD => BitConverter.ToUInt32( value, 0 ),
                                DataType.REAL     => BitConverter.ToSingle( value, 0 ),
                                _                 => throw new NotSupportedException()
                        };

        return result;
    }

    private static byte[]? ToDefaultValue( object? value, VariableType type )
    {
        if ( value is null )
            return null;

        byte[]? result = type switch
                         {
                                 VariableType.Bool  => BitConverter.GetBytes( Convert.ToBoolean( value ) ? 1 : 0 ),
                                 VariableType.Float => BitConverter.GetBytes( Convert.ToSingle( value ) ),
                                 VariableType.UInt  => BitConverter.GetBytes( Convert.ToUInt32( value ) ),
                                 _                  => throw new NotSupportedException()
                         };

        return result;
    }

    /// <summary>
    /// Array defaults are packed four bytes per element. BOOL takes a width of four bytes here
    /// against one in the scalar decoder, and an element is true when its four-byte chunk is
    /// non-zero. Example: 01 00 00 00 00 00 00 00 gives { true, false }. A length that is not a
    /// multiple of four leaves a short final chunk, which BitConverter rejects with
    /// ArgumentException.
    /// </summary>
    private static object? FromDefaultValueAsArray( byte[] value, DataType type )
    {
        if ( value is null )
            return null;

        object result = type switch
                        {
                                DataType.BOOL     => value.Chunk( 4 ).Select( item => BitConverter.ToUInt32( item, 0 ) != 0 ).ToArray(),
                                DataType.BYTE
                                        or DataType.UINT
                                        or DataType.WORD => value.Chunk( 4 ).Select( item => BitConverter.ToUInt32( item, 0 ) ).ToArray(),
                                DataType.REAL     => value.Chunk( 4 ).Select( item => BitConverter.ToSingle( item, 0 ) ).ToArray(),
                                _                 => throw new NotSupportedException()
                        };

        return result;
    }

    /// <summary>
    /// Each variable name is paired with the description at the same index and a null third value,
    /// so VariableDescriptions needs at least as many entries as VariableNames. Select is deferred,
    /// so an index error appears only when the sequence is enumerated.
    /// </summary>
    private static ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionMetaData FromDocumentation( STContext.Messages.FunctionDocumentation d )
    {
        return new ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionMetaData( d.FunctionUniqueId,
                                                                             new MetaData( d.Description,
                                                                                           d.Author,
                                                                                           d.GroupName,
                                                                                           d.VariableNames.Select( ( item, i ) => new VariableMetaData( item,
                                                                                                                                                        d.VariableDescriptions[ i ],
                                                                                                                                                        null ) ) ),
                                                                             d.OutputDescription );
    }

    /// <summary>
    /// Function block version of the pairing above, without an output description.
    /// </summary>
    private static ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionBlockMetaData FromDocumentation( STContext.Messages.FunctionBlockDocumentation d )
    {
        return new ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionBlockMetaData( d.FunctionBlockUniqueId,
                                                                                  new MetaData( d.Description,
                                                                                                d.Author,
                                                                                                d.GroupName,
                                                                                                d.VariableNames.Select( ( item, i ) => new VariableMetaData( item,
                                                                                                                                                             d.VariableDescriptions[ i ],
                                                                                                                                                             null ) ) ) );
    }
}
