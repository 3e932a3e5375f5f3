using Nevron.Diagram;
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.Factories.ElementBuilders;

/// <summary>
/// Построитель блока чтения сетевой переменной: рамка с именем переменной и выходом справа.
/// </summary>
[Serializable]
internal sealed class NetVariableLoadDirector : VariableLoadBaseDirector
{
    public NetVariableLoadDirector(ElementBuilder elementBuilder) : base(elementBuilder)
    {
    }

    protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size) =>
        _elementBuilder.BuildRectanglePrimitive(new NRectangleF(location.X, location.Y, size.Width, size.Height));
}

/// <summary>
/// Построитель блока записи сетевой переменной: рамка с именем переменной и входом слева.
/// </summary>
[Serializable]
internal sealed class NetVariableStoreDirector : VariableStoreBaseDirector
{
    public NetVariableStoreDirector(ElementBuilder elementBuilder) : base(elementBuilder)
    {
    }

    protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size) =>
        _elementBuilder.BuildRectanglePrimitive(new NRectangleF(location.X, location.Y, size.Width, size.Height));
}

/// <summary>
/// Построитель блока чтения переменной схемы: рамка с именем переменной и выходом справа.
/// </summary>
[Serializable]
internal sealed class VariableLoadDirector : VariableLoadBaseDirector
{
    public VariableLoadDirector(ElementBuilder elementBuilder) : base(elementBuilder)
    {
    }

    protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size) =>
        _elementBuilder.BuildRectanglePrimitive(new NRectangleF(location.X, location.Y, size.Width, size.Height));
}

/// <summary>
/// Построитель блока записи в переменную схемы: рамка с именем переменной и входом слева.
/// </summary>
[Serializable]
internal sealed class VariableStoreDirector : VariableStoreBaseDirector
{
    public VariableStoreDirector(ElementBuilder elementBuilder) : base(elementBuilder)
    {
    }

    protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size) =>
        _elementBuilder.BuildRectanglePrimitive(new NRectangleF(location.X, location.Y, size.Width, size.Height));
}
