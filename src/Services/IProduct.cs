/*
 * One store product, every field read-only text, the price included.
 */
namespace MusicalBells.Services
{
    public interface IProduct
    {
        string Name { get; }
        string Id { get; }
        string Description { get; }
        string Price { get; }
        string Currency { get; }
    }
}
