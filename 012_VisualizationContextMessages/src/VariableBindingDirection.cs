namespace VisualizationContext.Messages
{
    /// <summary>
    /// Direction in which a value goes between a variable and the element property bound to it:
    /// Input from the variable to the element, Output from the element to the variable.
    /// </summary>
    public enum VariableBindingDirection
    {
        Input,
        Output,
        TwoWay
    }
}
