/*
 * Pin metadata made of one description string, stored as given.
 */
namespace STContext.Messages
{
    public class UnitPinMetaData
    {
        public string Description { get; }
        public UnitPinMetaData(string description)
        {
            this.Description = description;
        }
    }
}
