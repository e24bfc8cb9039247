/*
 * Empty class with only a parameterless constructor, holding no data or behaviour.
 */
namespace ValdeFen
{
    public class TgUser32DataType
    {
        public TgUser32DataType() { }
    }
}
