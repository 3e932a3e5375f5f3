namespace ProgramRelayFBD.PresentationLayer.Views.CategoryFilterView
{
    /// <summary>
    /// A tag of the components that the list shows, with the number of them that carry it.
    /// </summary>
    public sealed class Category
    {
        public Category(string name, int count)
        {
            Name = name;
            Count = count;
        }

        public string Name { get; }

        public int Count { get; }
    }
}
