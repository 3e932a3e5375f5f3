/*
 * Sortable elements: order group, settable order, and order shapes for an execution number.
 */
namespace ProgramRelayFBD
{
    public interface IOrderSorting
    {
        GroupOrder OrderGroup { get; }
        int Order { get; set; }
        ShapeOrderExecution CreateOrderShapes(int executionOrder);

    }
}
